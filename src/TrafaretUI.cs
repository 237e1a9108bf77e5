/*
 * Tweens the colors of UI images for a trafaret overlay. Shadow images fade to the two colors
 * given through SetColors, so SetColors should run before ShowImages or HideImages. Light images
 * pulse between full and half alpha white in a loop kept alive by the last image's tween. OnEnable
 * prepares those colors and starts the loop at once when IsAnimStatic is set, and OffLightAnim
 * stops it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TrafaretUI : MonoBehaviour
{
    /// <summary>
    /// Seconds per half pulse; with IsAnimStatic each half lasts 1.5 times this, so a full cycle
    /// takes three seconds instead of two.
    /// </summary>
    private const float TIME_FRAME_ANIM = 1f;

    public bool IsAnimStatic;
    public Image[] HardShadows;
    public Image[] SoftShadows;
    public Image[] LightImgs;

    private Color unvisibleColor;
    private Color visibleColor;
    private Color animUnvisibleColor;
    private Color animOffColor;
    private Color animVisibleColor;

    private bool isColorSet;

    /// <summary>
    /// One slot per light image, so LightImgs can hold at most 16 entries.
    /// </summary>
    private Tween[] lightTweens = new Tween[16];

    /// <summary>
    /// Runs on every enable, so a static pulse restarts each time the object is shown.
    /// </summary>
    private void OnEnable()
    {
        SetAnimColors();
        if (IsAnimStatic) AnimateLight();
    }

    public void ShowImages(float tToHide, float tToShow)
    {
        if (HardShadows.Length > 0)
        {
            for (int i = 0; i < HardShadows.Length; i++)
            {
                // Each shadow fades to visibleColor over tToShow seconds with a linear ease.
                ColorTween(false, HardShadows[i], tToHide, tToShow);
            }
        }

        if (SoftShadows.Length > 0)
        {
            for (int i = 0; i < SoftShadows.Length; i++)
            {
                ColorTween(false, SoftShadows[i], tToHide, tToShow);
            }
        }
    }

    public void HideImages(float tToHide, float tToShow)
    {
        if (HardShadows.Length > 0)
        {
            for (int i = 0; i < HardShadows.Length; i++)
            {
                ColorTween(true, HardShadows[i], tToHide, tToShow);
            }
        }

        if (SoftShadows.Length > 0)
        {
            for (int i = 0; i < SoftShadows.Length; i++)
            {
                ColorTween(true, SoftShadows[i], tToHide, tToShow);
            }
        }
    }

    public void AnimateLight()
    {
        if (LightImgs.Length > 0)
        {
            // A pulse already running is stopped, so only one chain of tweens loops.
            OffLightAnim();
            ChangeLightColorToVisible();
        }
    }

    public void OffLightAnim()
    {
        if (LightImgs.Length > 0)
        {
            for (int i = 0; i < lightTweens.Length; i++)
            {
                // Only slots that got a tween are touched, which keeps LightImgs indexed within
                // its length and skips images never animated; those slots are set to fully
                // transparent white.
                if (lightTweens[i] != null)
                {
                    lightTweens[i].Kill();
                    LightImgs[i].color = animOffColor;
                }
            }
        }
    }

    public void SetColors(Color visColor, Color unvisColor)
    {
        unvisibleColor = unvisColor;
        visibleColor = visColor;
    }

    private void ColorTween(bool isHide, Image img, float tToHide, float tToShow)
    {
        if (isHide)
        {
            // Hiding targets unvisibleColor over tToHide, while the show branch uses visibleColor
            // and tToShow.
            img.DOColor(unvisibleColor, tToHide).SetEase(Ease.Linear);
        }
        else
        {
            img.DOColor(visibleColor, tToShow).SetEase(Ease.Linear);
        }
    }

    private void ChangeLightColorToUnvisible()
    {
        for (int i = 0; i < LightImgs.Length; i++)
        {
            if (IsAnimStatic) lightTweens[i] = LightImgs[i].DOColor(animUnvisibleColor, TIME_FRAME_ANIM * 1.5f);
            else lightTweens[i] = LightImgs[i].DOColor(animUnvisibleColor, TIME_FRAME_ANIM);

            lightTweens[i].SetEase(Ease.Linear);

            // The last image's tween carries the loop on.
            if (i == LightImgs.Length - 1)
            {
                lightTweens[i].OnComplete(() => { OnChangeLightColorToUnvisible(); });
            }
        }
    }

    private void ChangeLightColorToVisible()
    {
        for (int i = 0; i < LightImgs.Length; i++)
        {
            if (IsAnimStatic) lightTweens[i] = LightImgs[i].DOColor(animVisibleColor, TIME_FRAME_ANIM * 1.5f);
            else lightTweens[i] = LightImgs[i].DOColor(animVisibleColor, TIME_FRAME_ANIM);

            lightTweens[i].SetEase(Ease.Linear);

            if (i == LightImgs.Length - 1)
            {
                lightTweens[i].OnComplete(() => { OnChangeLightColorToVisible();});
            }
        }
    }

    private void OnChangeLightColorToUnvisible()
    {
        ChangeLightColorToVisible();
    }

    private void OnChangeLightColorToVisible()
    {
        ChangeLightColorToUnvisible();
    }

    private void SetAnimColors()
    {
        // The flag makes the pulse colors get built only once per component, however often it is
        // enabled.
        if (!isColorSet)
        {
            isColorSet = true;
            // The visible, dimmed and off states differ only in alpha: 1, 0.5 and 0.
            animVisibleColor = new Color(1f, 1f, 1f, 1f);
            animUnvisibleColor = new Color(1f, 1f, 1f, .5f);
            animOffColor = new Color(1f, 1f, 1f, 0f);
        }
    }
}
