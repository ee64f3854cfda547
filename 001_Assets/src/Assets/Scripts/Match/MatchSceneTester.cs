using TMPro;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>Development overlay of the match scene: what the opponent's AI chose.</summary>
    public class MatchSceneTester : MonoBehaviour
    {
        public static MatchSceneTester I;

        public TextMeshProUGUI AI;

        void Awake()
        {
            I = this;
            AI.text = "";
            AI.gameObject.SetActive(!FVManager.I().Production);
        }
    }
}
