/*
 * Holds the serialized UI references for the IChing scene: the panel, its cover and cover title,
 * the title, the image text, and the upper and lower images. The shown code only stores them and
 * adds no behaviour.
 */
namespace FootballDrama
{
    using DG.DeInspektor.Attributes;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using TMPro;
    using Rewired;

    public class IChingSceneManager : MonoBehaviour
    {
        [SerializeField]
        [DeEmptyAlert]
        private RectTransform IChing;

        [SerializeField]
        [DeEmptyAlert]
        private CanvasGroup IChingCover;

        [SerializeField]
        [DeEmptyAlert]
        private TextMeshProUGUI IChingCoverTitle;

        [SerializeField]
        [DeEmptyAlert]
        private TextMeshProUGUI IChingTitle;

        /// <summary>
        /// IChingImage is a TextMeshProUGUI text field, not an Image.
        /// </summary>
        [SerializeField]
        [DeEmptyAlert]
        private TextMeshProUGUI IChingImage;

        [SerializeField]
        [DeEmptyAlert]
        private Image IChingUpper;

        [SerializeField]
        [DeEmptyAlert]
        private Image IChingLower;
    }
}
