/*
 * Holds the scene references the tooltip controller fills and fades: Continue button, panel
 * images, text blocks and their containers, arrows, avatar, frame lights and skip button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTooltipWindow : MonoBehaviour
{
    public Button ContinueB;

    public Image[] TooltipWImgs;

    public Text TitleT;

    public Text MainT;

    public Text FullMainT;

    public GameObject TitleGO;

    public GameObject MainGO;

    public GameObject FullMainGO;

    public Image Arrow;

    public Image AvatarI;

    public Image ArrowLight;

    public Image[] FrameLight;

    public RectTransform[] MovementArrows;

    public Image SkipBImg;

    public Text SkipBText;
}
