/*
 * Sets up the sprite renderers of one field cell's frame and runs a looping light pulse over its
 * OpenLight sprites. Awake calls Init, which fetches the SpriteRenderer of each assigned object or
 * child into the public arrays, lists and the Opens dictionary. AnimateLight starts by fading four
 * OpenLight renderers to NormalColor. When the last of those tweens ends, it fades them to
 * UnvisibleColor, and that fade's end fades them back, so the loop runs until OffAnimLight kills
 * the tweens. IsLightOn records whether that loop is running.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TrafaretFieldCell : MonoBehaviour
{
    /// <summary>
    /// Seconds for each half of the pulse, so one full bright-and-dim cycle takes two seconds.
    /// </summary>
    private const float TIME_LIGHT_ANIM = 1f;

    public Color NormalColor;
    public Color UnvisibleColor;

    [Space(10)]
    public GameObject[] CornersGo;
    public GameObject[] BordersGo;
    public GameObject[] InnerOutCornersGo;
    public GameObject[] InnerInCornersGo;

    public GameObject[] OpensGo;
    public GameObject OpenGo;
    public GameObject OpenLightGo;

    [HideInInspector]
    public SpriteRenderer[] Corners;
    [HideInInspector]
    public SpriteRenderer[] Borders;
    [HideInInspector]
    public SpriteRenderer[] InnerOutCorners;
    [HideInInspector]
    public SpriteRenderer[] InnerInCorners;
    [HideInInspector]
    public bool IsHide;
    [HideInInspector]
    public bool IsLightOn;
    [HideInInspector]
    public int X;
    [HideInInspector]
    public int Y;
    [HideInInspector]
    public CellType MyCellType;
    [HideInInspector]
    public GameObject MyGO;
    [HideInInspector]
    public SpriteRenderer MySpriteRend;
    [HideInInspector]
    public Dictionary<int, List<SpriteRenderer>> Opens = new Dictionary<int, List<SpriteRenderer>>();
    [HideInInspector]
    public List<SpriteRenderer> Open = new List<SpriteRenderer>();
    [HideInInspector]
    public List<SpriteRenderer> OpenLight = new List<SpriteRenderer>();

    /// <summary>
    /// One tween per light sprite; the loops run to this length, so OpenLight needs at least four
    /// children or indexing throws.
    /// </summary>
    private Tween[] lightTween = new Tween[4];

    private void Awake()
    {
        Init();
    }

    public void AnimateLight()
    {
        // A pulse already running is stopped, so only one chain of tweens loops.
        if (IsLightOn)
        {
            OffAnimLight();
        }
        // Set before starting so a later AnimateLight call sees the running loop and kills it
        // first.
        IsLightOn = true;
        ChangeFrameColorToVisible();
    }

    public void OffAnimLight()
    {
        IsLightOn = false;

        for (int i = 0; i < lightTween.Length; i++)
        {
            lightTween[i].Kill();
            // Snaps each sprite to UnvisibleColor instead of leaving it where the killed fade
            // stopped.
            OpenLight[i].color = UnvisibleColor;
        }
    }
    
    private void Init()
    {
        Corners = new SpriteRenderer[CornersGo.Length];
        Borders = new SpriteRenderer[BordersGo.Length];
        InnerOutCorners = new SpriteRenderer[InnerOutCornersGo.Length];
        InnerInCorners = new SpriteRenderer[InnerInCornersGo.Length];

        MyGO = gameObject;
        MySpriteRend = GetComponent<SpriteRenderer>();

        // Corners.Length bounds all four arrays, so BordersGo and both inner-corner arrays must be
        // at least as long as CornersGo.
        for (int i = 0; i < Corners.Length; i++)
        {
            Corners[i] = CornersGo[i].GetComponent<SpriteRenderer>();
            Borders[i] = BordersGo[i].GetComponent<SpriteRenderer>();
            InnerOutCorners[i] = InnerOutCornersGo[i].GetComponent<SpriteRenderer>();
            InnerInCorners[i] = InnerInCornersGo[i].GetComponent<SpriteRenderer>();
        }

        for (int i = 0; i < OpenGo.transform.childCount; i++)
        {
            Open.Add(OpenGo.transform.GetChild(i).GetComponent<SpriteRenderer>());
        }

        for (int i = 0; i < OpenLightGo.transform.childCount; i++)
        {
            OpenLight.Add(OpenLightGo.transform.GetChild(i).GetComponent<SpriteRenderer>());
        }

        for (int i = 0; i < OpensGo.Length; i++)
        {
            List<SpriteRenderer> openSprites = new List<SpriteRenderer>();

            for (int j = 0; j < OpensGo[i].transform.childCount; j++)
            {
                openSprites.Add(OpensGo[i].transform.GetChild(j).GetComponent<SpriteRenderer>());
            }

            // The key is the object's position in OpensGo, and the list holds its children's
            // renderers in hierarchy order.
            Opens.Add(i, openSprites);
        }
    }

    private void ChangeFrameColorToUnvisible()
    {
        for (int i = 0; i < lightTween.Length; i++)
        {
            lightTween[i] = OpenLight[i].DOColor(UnvisibleColor, TIME_LIGHT_ANIM);
            lightTween[i].SetEase(Ease.Linear);

            // All four tweens share one duration and start together, so the last one's completion
            // marks the end of this half and starts the opposite fade.
            if (i == lightTween.Length - 1)
            {
                lightTween[i].OnComplete(OnChangeFrameColorToUnvisible);
            }
        }
    }

    private void ChangeFrameColorToVisible()
    {
        for (int i = 0; i < lightTween.Length; i++)
        {
            lightTween[i] = OpenLight[i].DOColor(NormalColor, TIME_LIGHT_ANIM);
            lightTween[i].SetEase(Ease.Linear);

            if (i == lightTween.Length - 1)
            {
                lightTween[i].OnComplete(OnChangeFrameColorToVisible);
            }
        }
    }

    private void OnChangeFrameColorToUnvisible()
    {
        ChangeFrameColorToVisible();
    }

    private void OnChangeFrameColorToVisible()
    {
        ChangeFrameColorToUnvisible();
    }
}
