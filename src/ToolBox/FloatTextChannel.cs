/*
 * Shows queued floating-text messages one at a time on a parent object. Adding a message enqueues
 * it and starts a display only when nothing is showing. Each shown message receives this channel,
 * and OnTextDisplayFinished then takes the next message, until the queue is empty and the busy
 * flag clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace ToolBox
{
    public class FloatTextChannel {
        /// <summary>
        /// True from the moment a message is dequeued until OnTextDisplayFinished finds the queue
        /// empty; while it is true, AddTextMessage only enqueues.
        /// </summary>
        private bool mTextDisplayed = false;
        private Queue<FloatTextDesc> mMessagesQueue = new Queue<FloatTextDesc>();

        protected FloatingTextManager mTextManager;
        protected GameObject mFloatingTextPrefab;
        protected GameObject mFloatingTextParent;
        protected float mMessageFinishedTimeSec;
        protected bool mRandomizePos;
        protected float mDeltaY;

        public FloatTextChannel(FloatingTextManager textManager, GameObject floatingTextParent, GameObject floatingTextPrefab, float finishedTime, bool randomizePos, float dY) {
            mTextManager = textManager;
            mFloatingTextParent = floatingTextParent;
            mFloatingTextPrefab = floatingTextPrefab;
            mMessageFinishedTimeSec = finishedTime;
            mRandomizePos = randomizePos;
            mDeltaY = dY;
        }

        public float FinishedTime {
            get {
                return mMessageFinishedTimeSec;
            }
        }

        public float DeltaY {
            get {
                return mDeltaY;
            }
        }

        public void AddTextMessage(FloatTextDesc textDesc) {
            if (mRandomizePos) {
                // Randomized messages land within 0.1 of the centre, in fractions of the rect
                // size. For example, x = 0.55 on a 400-wide rect gives an anchored x of 220.
                textDesc.x = 0.5f + Random.Range(-0.1f, 0.1f);
                textDesc.y = 0.5f + Random.Range(-0.1f, 0.1f);
            }

            mMessagesQueue.Enqueue(textDesc);

            if (mTextDisplayed) {
                return;
            }

            DisplayNextText();
        }

        private void DisplayNextText() {
            if (mMessagesQueue.Count < 1) {
                mTextDisplayed = false;
                return;
            }

            mTextDisplayed = true;
            FloatTextDesc textDesc = mMessagesQueue.Dequeue();

            // The instance comes from ResourceManager.GetObject and is reset to unit scale at the
            // parent's origin before any positioning.
            GameObject floatingTextInstance = ResourceManager.Instance.GetObject(mFloatingTextPrefab);
            floatingTextInstance.transform.SetParent(mFloatingTextParent.transform);
            floatingTextInstance.transform.localScale = Vector3.one;
            floatingTextInstance.transform.localPosition = Vector3.zero;

            // A zero x and y means no explicit position, so the text stays at the parent's origin.
            // Any other pair moves the instance one level up and places it as fractions of that
            // object's rect width and height.
            if (textDesc.x != 0 || textDesc.y != 0) {
                floatingTextInstance.transform.SetParent(mFloatingTextParent.transform.parent.transform);

                RectTransform parentRT = mFloatingTextParent.transform.parent.GetComponent<RectTransform>();
                floatingTextInstance.GetComponent<RectTransform>().anchoredPosition = new Vector3(textDesc.x * parentRT.rect.width, textDesc.y * parentRT.rect.height);
            }

            FloatingTextMessage message = floatingTextInstance.GetComponent<FloatingTextMessage>();
            message.InitAndGo(this, textDesc.msgText, textDesc.msgColor.TextColor, textDesc.msgColor.OutlineColor, textDesc.moveTime);
        }

        /// <summary>
        /// Called when a displayed message ends; shows the next queued message or clears the busy
        /// flag.
        /// </summary>
        public void OnTextDisplayFinished() {
            DisplayNextText();
        }
    }
}
