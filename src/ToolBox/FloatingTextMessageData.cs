/*
 * Data holders for floating text: FloatTextDesc bundles the text, color preset, move time and
 * position, and FloatTextColorPreset pairs a text color with an outline color.
 */
using UnityEngine;

namespace ToolBox
{
    public class FloatTextDesc
    {
        public string msgText;
        public FloatTextColorPreset msgColor;
        public float moveTime;
        public float x;
        public float y;

        /// <summary>
        /// moveTime here receives the manager's totalTime argument.
        /// </summary>
        public FloatTextDesc(string msgText, FloatTextColorPreset colorPreset, float moveTime, float x, float y)
        {
            this.msgText = msgText;
            this.msgColor = colorPreset;
            this.moveTime = moveTime;
            this.x = x;
            this.y = y;
        }
    }

    public class FloatTextColorPreset
    {
        public Color TextColor = Color.black;
        public Color OutlineColor = Color.black;

        /// <summary>
        /// The constructor overwrites both black defaults.
        /// </summary>
        public FloatTextColorPreset(Color tc, Color oc)
        {
            TextColor = tc;
            OutlineColor = oc;
        }
    }
}
