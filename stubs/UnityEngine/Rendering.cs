// Stand-in for UnityEngine's rendering side: Sprite, Material, Renderer, SpriteRenderer, TextMesh,
// Canvas, Camera, Screen and QualitySettings. Nothing is drawn; the values are kept so the game
// can read back what it set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// rect is settable here: the host gives a sprite its pixel size (100x100 by default).
    /// </summary>
    public class Sprite : Object
    {
        private Rect mRect = new Rect(0, 0, 100, 100);

        public Rect rect
        {
            get { return mRect; }
            set { mRect = value; }
        }
    }

    public class Material : Object
    {
        private Color mColor = Color.white;
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            mColor = source.mColor;
            foreach (var pair in source.mFloats)
                mFloats[pair.Key] = pair.Value;
        }

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public void SetFloat(string name, float value)
        {
            mFloats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return mFloats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    /// <summary>
    /// As in Unity, reading material gives this renderer its own copy of the material it was given
    /// (a new one when none), so changing it leaves other renderers alone.
    /// </summary>
    public class Renderer : Component
    {
        private int mSortingOrder;
        private string mSortingLayerName = "Default";
        private Material mMaterial;
        [NonSerialized] private bool mOwnsMaterial;

        public int sortingOrder
        {
            get { return mSortingOrder; }
            set { mSortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return mSortingLayerName; }
            set { mSortingLayerName = value ?? "Default"; }
        }

        public Material material
        {
            get
            {
                if (!mOwnsMaterial || mMaterial == null)
                {
                    mMaterial = mMaterial == null ? new Material() : new Material(mMaterial);
                    mOwnsMaterial = true;
                }
                return mMaterial;
            }
            set
            {
                mMaterial = value;
                mOwnsMaterial = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite mSprite;
        private Color mColor = Color.white;

        public Sprite sprite
        {
            get { return mSprite; }
            set { mSprite = value; }
        }

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }

    public class TextMesh : Component
    {
        private string mText = string.Empty;

        public string text
        {
            get { return mText; }
            set { mText = value ?? string.Empty; }
        }
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>
    /// aspect follows the Screen size until it is set.
    /// </summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> sCameras = new List<Camera>();

        private float mAspect = -1f;
        private float mOrthographicSize = 5f;

        public Camera()
        {
            sCameras.Add(this);
        }

        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera", else the first active
        /// enabled camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                sCameras.RemoveAll(c => c.mDestroyed);
                Camera fallback = null;
                foreach (Camera c in sCameras)
                {
                    if (c.mGameObject == null || !c.isActiveAndEnabled)
                        continue;
                    if (c.mGameObject.CompareTag("MainCamera"))
                        return c;
                    if (fallback == null)
                        fallback = c;
                }
                return fallback;
            }
        }

        public float aspect
        {
            get { return mAspect > 0 ? mAspect : Screen.width / (float)Screen.height; }
            set { mAspect = value; }
        }

        public float orthographicSize
        {
            get { return mOrthographicSize; }
            set { mOrthographicSize = value; }
        }

        internal static void ResetAll()
        {
            sCameras.Clear();
        }
    }

    /// <summary>
    /// 1920x1080 until SetResolution changes it.
    /// </summary>
    public static class Screen
    {
        private const int DefaultWidth = 1920;
        private const int DefaultHeight = 1080;

        private static int sWidth = DefaultWidth;
        private static int sHeight = DefaultHeight;

        public static int width { get { return sWidth; } }
        public static int height { get { return sHeight; } }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            sWidth = width;
            sHeight = height;
        }

        internal static void ResetAll()
        {
            sWidth = DefaultWidth;
            sHeight = DefaultHeight;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        internal static void ResetAll()
        {
            vSyncCount = 1;
        }
    }
}
