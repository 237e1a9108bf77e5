using UnityEngine;
using UnityEngine.UI;

namespace MysteryMatch
{
public class StartScreen : BasicGameScreen
{
	public const string BuildTimestampVersion = "0048 [17.10.2018]";
	public Text BuildInfoText;
	public GameObject TitleGirlPanel;

	public StartCustomButton StartButton;


	public void Awake()
	{
		StartButton.OnClick += OnStartButtonClick;
	}


	protected override void OnShow()
	{
		// Shows the build constant; hidden below unless debug controls are on.
		BuildInfoText.text = BuildTimestampVersion;		// release build timestamp ***
		Utils.MyLog.AddLog("Build version started: " + BuildTimestampVersion);

		ScaleAnimatedTitle(TitleGirlPanel);
		AudioManager.Instance().SetMusicTrack(MusicTrack.MUSIC_MAP);

		// hide debug-only elements
		if(GameController.GameConfigData.ShowDebugControls == false && BuildInfoText != null)
		{
			BuildInfoText.gameObject.SetActive(false);
		}
	}

	// animation title scale fix
	protected void ScaleAnimatedTitle(GameObject go)
	{
		// Known ratios match within ±0.01; any other ratio falls through to the rules at the end.
		float aspectRatio = Camera.main.aspect;
		print("ASPECT RATIO ON START: " + aspectRatio);
		// NOTE: 17.10.2018 -- игровой контент на 16:9 (1.77f) должен быть огромным
		if(Mathf.Abs(aspectRatio - 1.77f) < 0.01)
			go.transform.localScale = new Vector3(52, 52, 52) ;

		// NOTE: 17.10.2018 -- игровой контент на 16:10 (1.6f) можно сделать крупнее
		else if(Mathf.Abs(aspectRatio - 1.6f) < 0.01)
			go.transform.localScale = new Vector3(57, 57, 57) ;

		// NOTE: 17.10.2018 -- игровой контент на 4:3 (1.33f) может быть средним
		else if(Mathf.Abs(aspectRatio - 1.33f) < 0.01)
			go.transform.localScale = new Vector3(68, 68, 68) ;

		// NOTE: 17.10.2018 -- игровой контент на 5:4 (1.25f) может быть больше 4:3, но меньше 16:9
		else if(Mathf.Abs(aspectRatio - 1.25f) < 0.01)
			go.transform.localScale = new Vector3(72, 72, 72) ;

		else if(aspectRatio > 1.78)  // wider than 16:9
			go.transform.localScale = new Vector3(42, 42, 42) ;

		else   // for aspect 1.25-1.6 let title show greater than background
		{
			// Linear in aspect: 1.5 gives 52 + 0.27*40 = 62.8.
			float scale = 52 + (1.77f - aspectRatio)*40;
			go.transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	protected override void OnHide()
	{
	}


	public void OnStartButtonClick()
	{
		// Scene switch is requested before the start sound plays.
		GameController.SwitchToMainGameScene();
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_STARTBUTTON);
	}
}
}
