/*
 * Hands its outline border image to OuterCanvasesManager when the panel wakes.
 */
using DG.DeInspektor.Attributes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FootballDrama
{
    public class InfoSymbolsPanel : MonoBehaviour
    {
        [SerializeField] [DeEmptyAlert]
        Image OutlinePanelBorder = null;

        void Awake()
        {
            OuterCanvasesManager.OutlinePanelBorderActivate(OutlinePanelBorder.gameObject);
        }
    }
}
