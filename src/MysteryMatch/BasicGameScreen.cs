/*
 * Base component for a screen whose visible part is the content object; showing it registers it as
 * the controller's current screen. A switch either hides this screen and shows the target at once,
 * or runs a coroutine that grows the controller's transition image, hides this screen, waits for
 * the controller's video clips, shows the target, and grows the image further before disabling it.
 * SetGC must be called before Show or SwitchTo, because both dereference the controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolBox;
using DG.Tweening;

namespace MysteryMatch {
    public class BasicGameScreen : MonoBehaviour {
        [HideInInspector]
        protected GameScreensController mGameController;
        public GameObject content;

        public GameScreensController GameController {
            get {
                return mGameController;
            }
        }

        public void SetGC(GameScreensController gc) {
            mGameController = gc;
        }

        protected virtual void OnShow() {
        }

        protected virtual void OnHide() {
        }

        public void Show() {
            content.SetActive(true);
            GameController.CurrentScreen = this;
            OnShow();
        }

        public void Hide() {
            OnHide();
            content.SetActive(false);
        }

        public void SwitchToImmediate(BasicGameScreen gameScreen) {
            Hide();
            gameScreen.Show();
        }

        public void SwitchTo(BasicGameScreen gameScreen) {
            StartCoroutine(ScreenTransitionRoutine(gameScreen));
        }

        protected IEnumerator ScreenTransitionRoutine(BasicGameScreen gameScreen) {
            GameController.TransitionImage.SetActive(true);
            Tween scaleTween = GameController.TransitionImage.transform.DOScale(3.5f, 0.6f);
            yield return scaleTween.WaitForCompletion();

            Hide();
            // Hiding before the clips and showing only after they finish keeps both screens'
            // content inactive while the video runs.
            yield return StartCoroutine(GameController.PlayVideoClipsRoutine());

            gameScreen.Show();

            scaleTween = GameController.TransitionImage.transform.DOScale(150.0f, 0.6f);
            yield return scaleTween.WaitForCompletion();

            GameController.TransitionImage.SetActive(false);
        }

        public bool IsActive() {
            return content.activeSelf;
        }
    }
}
