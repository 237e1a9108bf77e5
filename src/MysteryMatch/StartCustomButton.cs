/*
 * Swaps the idle and clicked visuals on mouse press and release, and invokes the optional OnClick
 * callback on release.
 */
using UnityEngine;
using ToolBox;
using ToolBox.Services;

namespace MysteryMatch {
    public class StartCustomButton : MonoBehaviour {
        public delegate void OnButtonClicked();

        public GameObject IdleState;
        public GameObject ClickedState;
        public OnButtonClicked OnClick;

        private void Start() {
        }

        private void Update() {
        }

        void OnMouseDown() {
            IdleState.SetActive(false);
            ClickedState.SetActive(true);
        }

        void OnMouseEnter() {
        }

        /// <summary>
        /// Unity calls OnMouseUp on release even when the pointer has left the collider, so OnClick
        /// fires in that case too.
        /// </summary>
        void OnMouseUp() {
            IdleState.SetActive(true);
            ClickedState.SetActive(false);

            if (OnClick != null) {
                OnClick();
            }
        }
    }
}
