using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// A bar whose progress image is as wide as the given part of the back image.
    /// </summary>
    public class ResizeProgressBar : MonoBehaviour
    {
        [SerializeField]
        private Image _backImage;

        [SerializeField]
        private Image _progressImage;

        public Image BackImage
        {
            get { return _backImage; }
        }

        public Image ProgressImage
        {
            get { return _progressImage; }
        }

        /// <summary>
        /// Progress from 0 to 1; values outside are clamped.
        /// </summary>
        public void SetProgress(float progress)
        {
            progress = Mathf.Clamp01(progress);
            var backTransform = _backImage.GetComponent<RectTransform>();
            var progressTransform = _progressImage.GetComponent<RectTransform>();
            progressTransform.sizeDelta = new Vector2(backTransform.sizeDelta.x * progress, progressTransform.sizeDelta.y);
        }
    }
}
