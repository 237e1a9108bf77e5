/*
 * While active, fills LoadingImage by 0.02 each frame; at full, after about fifty frames, it
 * triggers the clip launcher's skip and deactivates itself.
 */
using UnityEngine;
using ToolBox;
using UnityEngine.UI;

namespace MysteryMatch {
    public class VideoSkipper : MonoBehaviour {
        public VideoClipLauncher ClipLauncherRef;
        public Image LoadingImage;

        protected float mLoadingValue;

        private void Update() {
            if (!gameObject.activeSelf) {
                return;
            }

            IncreaseLoading();
            LoadingImage.fillAmount = mLoadingValue;

            if (mLoadingValue >= 1.0f) {
                ClipLauncherRef.OnSkipClick();
                gameObject.SetActive(false);
            }
        }

        public void IncreaseLoading() {
            mLoadingValue += 0.02f;
        }

        /// <summary>
        /// Deactivating does not reset the value, so call this before reactivating; otherwise the
        /// skip fires on the next frame.
        /// </summary>
        public void ResetLoading() {
            mLoadingValue = 0.0f;
            LoadingImage.fillAmount = mLoadingValue;
        }
    }
}
