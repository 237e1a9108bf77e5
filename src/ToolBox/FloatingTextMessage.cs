/*
 * One on-screen floating text. InitAndGo sets the text, its two colors and the move time, then
 * starts a coroutine. The coroutine tweens the object up by the channel's DeltaY and tells the
 * channel when its FinishedTime has passed. It then waits for the move to end, fades the text out
 * over 0.2 seconds and returns the object to ResourceManager.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Utils;

namespace ToolBox
{
    public class FloatingTextMessage : MonoBehaviour
    {
        public Text TextObject;
        public Outline OutlineObject;

        private FloatTextChannel mChannel = null;

        protected float mMoveTime = 1.5f;

        void Start()
        {

        }

        private void Update()
        {

        }

        public void InitAndGo(FloatTextChannel channel, string msgText, Color textColor, Color outlineColor, float moveTime)
        {
            mChannel = channel;
            TextObject.text = msgText;
            TextObject.color = textColor;
            OutlineObject.effectColor = outlineColor;
            mMoveTime = moveTime;
            
            // Unity cannot start a coroutine on an inactive object. An inactive message therefore
            // never flies and is never released here.
            if (gameObject.activeSelf)
            {
                StartCoroutine(FlyCoroutine());
            }
        }


        private IEnumerator FlyCoroutine()
        {
            float deltaY = mChannel.DeltaY;

            Vector3 point = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + deltaY, gameObject.transform.position.z);
            var moveTween = gameObject.transform.DOMove(point, mMoveTime);

            // The channel is notified after FinishedTime, separately from the move tween. With a
            // FinishedTime shorter than mMoveTime, the channel hears back before the move ends.
            yield return new WaitForSeconds(mChannel.FinishedTime);
            if (mChannel != null) { mChannel.OnTextDisplayFinished(); }

            yield return moveTween.WaitForCompletion();
            yield return TextObject.DOFade(0.0f, 0.2f).WaitForCompletion();

            ResourceManager.Instance.ReleaseObject(gameObject);
        }
    }
}
