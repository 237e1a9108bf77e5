/*
 * Shows floating text messages on screen. Start creates two channels that share a prefab and
 * parent but differ in two numeric settings, and builds a table of text and outline color presets.
 * AddTextMessage picks a channel by FloatChannelType and a preset by FloatMessageType, packs them
 * with the text, time and position into a FloatTextDesc, and hands it to the channel. Both tables
 * exist only after Start, so messages cannot be added before it runs.
 */
using UnityEngine;

namespace ToolBox
{
    public class FloatingTextManager : MonoBehaviour
    {
        public GameObject FloatingTextPrefab;
        public GameObject FloatingTextParent;

        protected FloatTextChannel[] mChannels;
        protected FloatTextColorPreset[] mColorPresets;

        void Start()
        {
            // The array position is the channel id, so (int)FloatChannelType must be 0 or 1.
            mChannels = new FloatTextChannel[] { new FloatTextChannel(this, FloatingTextParent, FloatingTextPrefab, 0.25f, false, 20.0f),
                                                 new FloatTextChannel(this, FloatingTextParent, FloatingTextPrefab, 0.05f, false, 25.0f) };

            // Each preset is a text color followed by an outline color, all fully opaque. Entries
            // are looked up by (int)FloatMessageType, so their order must match that enum. Some
            // entries repeat the same colors, such as FLY_YELLOW and MATCH_YES_YELLOW, yet each
            // needs its own slot to keep the indexes aligned.
            mColorPresets = new FloatTextColorPreset[] { new FloatTextColorPreset(new Color32(0xFF, 0xEB, 0x97, 0xFF), new Color32(0xAD, 0x6E, 0x30, 0xFF)),     //   FLY_YELLOW
                                                         new FloatTextColorPreset(new Color32(0xBF, 0xB6, 0xFD, 0xFF), new Color32(0x3C, 0x30, 0x95, 0xFF)),     //   FLY_BLUE
                                                         new FloatTextColorPreset(new Color32(0xCF, 0x9C, 0xEF, 0xFF), new Color32(0x5B, 0x2B, 0x91, 0xFF)),     //   FLY_PURPLE
                                                         new FloatTextColorPreset(new Color32(0x9C, 0xEF, 0xA2, 0xFF), new Color32(0x30, 0x89, 0x3E, 0xFF)),     //   FLY_GREEN
                                                         new FloatTextColorPreset(new Color32(0xEF, 0x9C, 0xA2, 0xFF), new Color32(0x96, 0x31, 0x36, 0xFF)),     //   FLY_RED
                                                         new FloatTextColorPreset(new Color32(0x9C, 0xE6, 0xEF, 0xFF), new Color32(0x2F, 0x61, 0x95, 0xFF)),     //   FLY_CYAN
                                                         new FloatTextColorPreset(new Color32(0xFF, 0xCB, 0xFF, 0xFF), new Color32(0xAB, 0x48, 0x76, 0xFF)),     //   FIRE_PINK
                                                         new FloatTextColorPreset(new Color32(0xCF, 0xDF, 0xCF, 0xFF), new Color32(0xA7, 0x86, 0xDD, 0xFF)),     //   STAR_PURPLE
                                                         new FloatTextColorPreset(new Color32(0xCF, 0xDF, 0xCF, 0xFF), new Color32(0xF0, 0x9E, 0x7A, 0xFF)),     //   STAR_ORANGE
                                                         new FloatTextColorPreset(new Color32(0xCF, 0xFF, 0xD2, 0xFF), new Color32(0x30, 0x89, 0x3E, 0xFF)),     //   SWEET_GREEN
                                                         new FloatTextColorPreset(new Color32(0xF2, 0x51, 0x2C, 0xFF), new Color32(0x5E, 0x29, 0x1B, 0xFF)),     //   DANGER_RED
                                                         new FloatTextColorPreset(new Color32(0xCF, 0xFF, 0xD2, 0xFF), new Color32(0x30, 0x89, 0x3E, 0xFF)),     //   LUCKY_DARK_GREEN
                                                         new FloatTextColorPreset(new Color32(0xB4, 0xAB, 0xC3, 0xFF), new Color32(0x55, 0x55, 0x55, 0xFF)),     //   LOW_PURPLE
                                                         new FloatTextColorPreset(new Color32(0xC5, 0xD7, 0xDA, 0xFF), new Color32(0x40, 0x40, 0x40, 0xFF)),     //   GREY_LIGHT_BLUE
                                                         new FloatTextColorPreset(new Color32(0x9C, 0xEF, 0xA2, 0xFF), new Color32(0x30, 0x89, 0x3E, 0xFF)),     //   MATCH_YES_GREEN
                                                         new FloatTextColorPreset(new Color32(0xFF, 0xEB, 0x97, 0xFF), new Color32(0xAD, 0x6E, 0x30, 0xFF)),     //   MATCH_YES_YELLOW
                                                         new FloatTextColorPreset(new Color32(0xEF, 0x9C, 0xA2, 0xFF), new Color32(0x96, 0x31, 0x36, 0xFF)) };   //   MATCH_NO_RED
        }

        void Update()
        {

        }

        /// <summary>
        /// totalTime becomes the message's moveTime. x and y default to 0. A channel or message
        /// type past the end of its array throws IndexOutOfRangeException.
        /// </summary>
        public void AddTextMessage(FloatChannelType channelType, string msgText, FloatMessageType msgType, float totalTime, float x = 0.0f, float y = 0.0f)
        {
            mChannels[(int)channelType].AddTextMessage(new FloatTextDesc(msgText, mColorPresets[(int)msgType], totalTime, x, y));
        }
    }
}
