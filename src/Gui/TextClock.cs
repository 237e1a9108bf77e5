/*
 * Once ClockText is assigned, adds up frame time and, after each full second has passed, writes
 * the local time as 24-hour hours:minutes:seconds into it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gui {
    public class TextClock : MonoBehaviour {
        public Text ClockText;

        protected float mUpdatePeriod = 0f;

        private void Update() {
            if (ClockText == null) {
                return;
            }
            mUpdatePeriod += Time.deltaTime;
            if (mUpdatePeriod < 1.0f) {
                return;
            }
            mUpdatePeriod = 0.0f;

            ClockText.text = System.DateTime.Now.ToString("HH:mm:ss");
        }
    }
}
