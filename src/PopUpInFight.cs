/*
 * Level briefing window opened from the map: it shows the level and earned stars, resets the
 * medallion choice, and lets the player open the medallion picker or press play. When the play
 * button animation reports type 0, the picker closes and the map's OnEnterLevel receives the
 * current level and the selected medallion id. Allowed medallions are found by matching LevelId
 * among the round menu elements.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MysteryMatch;
using GameGeneral.Managers;

public class PopUpInFight : MonoBehaviour {
	public ForcePopUp ForceWindow;

	public GameObject[] FullStars;
	public SpriteRenderer BlackOutS;
	public Text LevelDescT;
	public Image ForceI;

	[SerializeField] Sprite[] butAnimPlaySprites;

	[SerializeField] RoundMenu rMenu;

	private GameObject myGO;
	private MysteryMapPanel mysteryMap;
	private ButtonAnim butAnim;

	private Int32 currentLevelNo = 0;
	private Int32 currentStarsCount = 0;

	void OnEnable() {
		Init();
    }

	/// <summary>
	/// Unlike the single-argument overload, this one also sets the localized title and the stars.
	/// </summary>
	public void OnWindowOpen(Int32 levelNo, Int32 starsCount) {
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}
		myGO.SetActive(true);

		currentLevelNo = levelNo;
		LevelDescT.text = LocaleManager.Instance.Resolve("$Level") + " " + levelNo;
		currentStarsCount = starsCount;
		ActivateStars();

		// -1 means no medallion is chosen; the force icon stays fully transparent until a
		// ForceElement is picked.
		rMenu.selectedMedalionId = -1;
		ForceI.color = new Color(0,0,0,0);
	}

	/// <summary>
	/// Used by MysteryMapPanel.OpenLevelBriefing; the title and stars keep whatever they showed
	/// before.
	/// </summary>
	public void OnWindowOpen(Int32 levelNo) {
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}
		myGO.SetActive(true);

		currentLevelNo = levelNo;

		rMenu.selectedMedalionId = -1;
		ForceI.color = new Color(0, 0, 0, 0);
	}

	public void OnWindowClose() {
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}
		myGO.SetActive(false);
    }

	/// <summary>
	/// Returns null when no round menu element has the current level id, and ForcePopUp then
	/// creates no entries.
	/// </summary>
	public Int32[] GetCurAllowedMedallions() {
		Int32[] medallions = null;

		for (Int32 i = 0; i < rMenu.Elements.Length; i++) {
			if (rMenu.Elements[i].LevelId == currentLevelNo) {
				medallions = rMenu.Elements[i].AllowedMedallions;

				break;
			}
		}

		return medallions;
	}

	public void Play(Image img) {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		butAnim.ChangeImagesWithTime(0, img, butAnimPlaySprites);
    }

	public void OpenForcePopUp() {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		ActivateShadow();
		ForceWindow.OnWindowOpen();
	}

	/// <summary>
	/// The map is found by its "Map" tag. ButtonAnim is subscribed only on the first run, so
	/// re-enabling adds no second handler.
	/// </summary>
	private void Init() {
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}

		if (mysteryMap == null) {
			mysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
		}
		if (butAnim == null) {
			butAnim = GetComponent<ButtonAnim>();
			butAnim.OnAnimComplete += OnPlayAnimComplete;
		}
	}

	void ActivateStars() {
		for (Int32 i = 0; i < FullStars.Length; i++) {
			FullStars[i].SetActive(false);
		}

		// starsCount must not exceed FullStars.Length; 0 leaves every star hidden.
		for (Int32 i = 0; i < currentStarsCount; i++) {
			FullStars[i].SetActive(true);
		}
	}

	void ActivateShadow() {
		// The menu buttons stay disabled until ForcePopUp's fade-out finishes and re-enables them.
		rMenu.ChangeButtonElements(false);
		BlackOutS.DOColor(new Color(0, 0, 0, 0.03921569f), 0.15f).SetEase(Ease.Linear);
	}

	void OnPlayAnimComplete(Int32 typeB) {
		if (typeB == 0) {
			ForceWindow.CloseWindow();
			// Requires OnEnterLevel to be assigned on the map.
			mysteryMap.OnEnterLevel(currentLevelNo, rMenu.selectedMedalionId);
		}
	}
}
