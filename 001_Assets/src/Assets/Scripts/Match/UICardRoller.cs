/*
 * Slides a row of cards so one card sits in view: an index moves between 0 and count minus 1, and
 * each move tweens the row's local x to minus index times CardWidth.
 */
using DG.Tweening;
using UnityEngine;

namespace FootballDrama
{
    /// <summary>A row of cards seen one at a time: rolls left and right.</summary>
    public class UICardRoller : MonoBehaviour
    {
        public float CardWidth = 600f;

        int count;
        int at;

        public void Setup(int cards, bool fromMiddle = true)
        {
            count = cards;
            // Middle start uses integer halving, so 5 cards start on index 2, and 4 cards start on
            // index 2 as well.
            at = fromMiddle ? cards / 2 : 0;
            Roll();
        }

        public void MoveLeft()
        {
            if (at <= 0) return;
            at--;
            Roll();
        }

        public void MoveRight()
        {
            if (at >= count - 1) return;
            at++;
            Roll();
        }

        void Roll()
        {
            var p = transform.localPosition;
            transform.DOLocalMove(new Vector3(-at * CardWidth, p.y, p.z), 0.3f);
            if (FVManager.I().IsHDVersion)
                FindObjectOfType<MatchReportInput>().ChangeCardFocus(at);
        }
    }
}
