/*
 * Animates the number in a sibling Text toward a target value. SetNewValue stores the target and
 * clears the step, and each Update moves the shown value by a fixed step until it equals the
 * target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Gui
{
    public class CounterValueChanger : MonoBehaviour
    {
        protected Text mText;
        protected int mCurValue;
        protected int mCurTargetValue;
        protected int mLastStep;

        protected Text TextRef
        {
            get
            {
                // The Text component is looked up once, then cached.
                if (mText == null)
                {
                    mText = GetComponent<Text>();
                }
                return mText;
            }
        }

        void Start()
        {
            TextRef.text = mCurValue.ToString();
        }

        void Update()
        {
            if (mCurValue == mCurTargetValue)
                return;

            // The step is fixed once per target, at 1/60 of the remaining gap and never below 1.
            // Going from 0 to 300 steps 5 per frame and takes 60 frames; a gap of 30 steps 1 per
            // frame.
            mLastStep = mLastStep < 1 ? Math.Max(1, Math.Abs(mCurTargetValue - mCurValue) / 60) : mLastStep;

            if (mCurTargetValue > mCurValue)
            {
                // Min and Max clamp the last step so the value lands exactly on the target rather
                // than overshooting.
                mCurValue = Math.Min(mCurTargetValue, mCurValue + mLastStep);
            }
            else
            {
                mCurValue = Math.Max(mCurTargetValue, mCurValue - mLastStep);
            }

            TextRef.text = mCurValue.ToString();
        }

        public void SetNewValue(int newValue)
        {
            mCurTargetValue = newValue;
            mLastStep = 0;
        }
    }
}
