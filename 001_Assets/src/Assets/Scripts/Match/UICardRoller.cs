using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>A row of cards seen one at a time: rolls left and right.</summary>
    public class UICardRoller : MonoBehaviour
    {
        public float CardWidth = 600f;
        public int At;

        int count;

        public void Setup(int cards, bool fromMiddle = true)
        {
            count = cards;
            At = fromMiddle ? cards / 2 : 0;
            Roll();
        }

        public void MoveLeft()
        {
            if (At <= 0) return;
            At--;
            Roll();
        }

        public void MoveRight()
        {
            if (At >= count - 1) return;
            At++;
            Roll();
        }

        void Roll()
        {
            var p = transform.localPosition;
            transform.DOLocalMove(new Vector3(-At * CardWidth, p.y, p.z), 0.3f);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().ChangeCardFocus(At);
        }
    }
}
