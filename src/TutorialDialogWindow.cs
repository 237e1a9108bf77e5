/*
 * Holds scene references for a tutorial dialog: continue and skip controls, dialog and arrow
 * images, title and body texts with their objects, two avatars, highlight images and movement
 * arrows.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

#pragma warning disable 168
#pragma warning disable 219

public class TutorialDialogWindow : MonoBehaviour
{
	public Button ContinueB;

	public Image[] DialogWImgs;
	public Image Arrow;
	public Text TitleT;
	public Text MainT;
	public Text FullMainT;
	public GameObject TitleGO;
	public GameObject MainGO;
	public GameObject FullMainGO;

	public Image DollI;
	public Image GirlI;
	public Transform GirlT;
	public Transform DollT;
	
	public Image ArrowLight;
	public Image[] FrameLight;
	public RectTransform[] MovementArrows;

	public Image SkipBImg;
	public Text SkipBText;
}
