// Stand-in for UnityEngine.UI: graphics (Image, Text), selectables (Button, Scrollbar), ScrollRect,
// CanvasScaler, layout groups and mesh effects (Shadow, Outline). Nothing is drawn or laid out;
// the values are kept so the game can read back what it set. Like Unity's, these are
// MonoBehaviours, with no message methods of their own.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// As in Unity, adding a graphic gives its object a RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color mColor = Color.white;
        private bool mRaycastTarget = true;

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public bool raycastTarget
        {
            get { return mRaycastTarget; }
            set { mRaycastTarget = value; }
        }

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite mSprite;
        private float mFillAmount = 1f;

        public Sprite sprite
        {
            get { return mSprite; }
            set { mSprite = value; }
        }

        public float fillAmount
        {
            get { return mFillAmount; }
            set { mFillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Sizes the rect to the sprite's rect; nothing without a sprite.
        /// </summary>
        public void SetNativeSize()
        {
            if (mSprite == null)
                return;
            RectTransform rt = rectTransform;
            if (rt != null)
                rt.sizeDelta = new Vector2(mSprite.rect.width, mSprite.rect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        private string mText = string.Empty;
        private TextAnchor mAlignment = TextAnchor.UpperLeft;

        public string text
        {
            get { return mText; }
            set { mText = value ?? string.Empty; }
        }

        public TextAnchor alignment
        {
            get { return mAlignment; }
            set { mAlignment = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        private bool mInteractable = true;

        public bool interactable
        {
            get { return mInteractable; }
            set { mInteractable = value; }
        }
    }

    /// <summary>
    /// onClick is never null; the host clicks a button by invoking it.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return mOnClick; }
            set { mOnClick = value; }
        }
    }

    /// <summary>
    /// value is kept within 0..1, as in Unity.
    /// </summary>
    public class Scrollbar : Selectable
    {
        private float mValue;

        public float value
        {
            get { return mValue; }
            set { mValue = Mathf.Clamp01(value); }
        }
    }

    /// <summary>
    /// The normalized positions are the scrollbars' values when the scroll rect has scrollbars.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        private Scrollbar mHorizontalScrollbar;
        private Scrollbar mVerticalScrollbar;
        private float mHorizontalPosition;
        private float mVerticalPosition;

        public Scrollbar horizontalScrollbar
        {
            get { return mHorizontalScrollbar; }
            set { mHorizontalScrollbar = value; }
        }

        public Scrollbar verticalScrollbar
        {
            get { return mVerticalScrollbar; }
            set { mVerticalScrollbar = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return mHorizontalScrollbar != null ? mHorizontalScrollbar.value : mHorizontalPosition; }
            set
            {
                if (mHorizontalScrollbar != null)
                    mHorizontalScrollbar.value = value;
                else
                    mHorizontalPosition = value;
            }
        }

        public float verticalNormalizedPosition
        {
            get { return mVerticalScrollbar != null ? mVerticalScrollbar.value : mVerticalPosition; }
            set
            {
                if (mVerticalScrollbar != null)
                    mVerticalScrollbar.value = value;
                else
                    mVerticalPosition = value;
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        private float mMatchWidthOrHeight;

        public float matchWidthOrHeight
        {
            get { return mMatchWidthOrHeight; }
            set { mMatchWidthOrHeight = value; }
        }
    }

    /// <summary>
    /// padding is never null.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset mPadding = new RectOffset();

        public RectOffset padding
        {
            get { return mPadding; }
            set { mPadding = value ?? new RectOffset(); }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float mSpacing;

        public float spacing
        {
            get { return mSpacing; }
            set { mSpacing = value; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        private Color mEffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return mEffectColor; }
            set { mEffectColor = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
