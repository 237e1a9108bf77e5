/*
 * Builds and shows the medallion picker for the level open in the fight window. Opening destroys
 * the entries from the earlier opening, shows the first child and creates one ForceElement for
 * each medallion id the fight window allows for its current level. Each entry's sprite is looked
 * up by id in the shared resource list. Closing by button plays the close animation first; when it
 * reports type 0, the blackout fades to clear over 0.15 s, and only then are the round menu
 * buttons re-enabled and the child hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MysteryMatch;
using System.Collections.Generic;

public class ForcePopUp : MonoBehaviour {
	public SpriteRenderer BlackOutS;

	[SerializeField] Sprite[] butAnimCloseSprites;
	[SerializeField] RoundMenu rMenu;
	[SerializeField] ResizeContent rContent;
	[SerializeField] GameObject elementPref;

	GameObject myGO;
	ButtonAnim butAnim;

	private Int32[] curAllowedMedallions;
	List<GameObject> contentFills = new List<GameObject>();

	void OnEnable() {
		Init();
	}

	/// <summary>
	/// Runs on each enable. The null check on butAnim means the completion handler is subscribed
	/// only on the first run.
	/// </summary>
	void Init() {

		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}
		if (butAnim == null) {
			butAnim = GetComponent<ButtonAnim>();
			butAnim.OnAnimComplete += OnPlayAnimComplete;
		}
	}

	/// <summary>
	/// Skips the button animation and goes straight to the fade-out.
	/// </summary>
	public void CloseWindow() {
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}

		DiactivateShadow();
	}

	public void OnWindowOpen() {
		DeleteForceGO();
		if (myGO == null) {
			myGO = transform.GetChild(0).gameObject;
		}
		myGO.SetActive(true);

		InitMedalions();
    }

	void DiactivateShadow() {
		Tween myTween = BlackOutS.DOColor(new Color(0, 0, 0, 0), 0.15f);
		myTween.SetEase(Ease.Linear);
		myTween.OnComplete(() => OnCloseComplete());
	}

	void OnCloseComplete() {
		rMenu.ChangeButtonElements(true);
		myGO.SetActive(false);
	}

	public void Close(Image img) {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		butAnim.ChangeImagesWithTime(0, img, butAnimCloseSprites);
	}

	void OnPlayAnimComplete(Int32 typeB) {
		if (typeB == 0) {
			if (myGO == null) {
				myGO = transform.GetChild(0).gameObject;
			}

			DiactivateShadow();
		}
	}

	private void InitMedalions() {
		curAllowedMedallions = rMenu.InFightW.GetCurAllowedMedallions();

		if (curAllowedMedallions != null) {
			for (Int32 i = 0; i < curAllowedMedallions.Length; i++) {
				// Entries are parented under the resizable content, and their names get the loop
				// index appended.
				GameObject obj = Instantiate(elementPref, rContent.transform);
				obj.name = obj.name + "_" + i;
				contentFills.Add(obj);

				// The int id is cast to ItemType; GetItemTypeByType returns null when no resource
				// entry has that id.
				GameStaticData.MysteryItemType item = GetItemTypeByType((ItemType)(curAllowedMedallions[i]));

				ForceElement sr = obj.GetComponent<ForceElement>();
				sr.rMenu = rMenu;
				sr.MyIcon.sprite = item.InventorySprite;
				sr.MyMedallionType = curAllowedMedallions[i];
			}
			// Rects and horizontal size are recalculated once, after every entry has been added.
			rContent.ChangeRects();
			rContent.ResizeHorizontal();
		}
	}

	/// <summary>
	/// Linear search of the resource holder's item types that returns the first entry with a
	/// matching id, or null when none matches.
	/// </summary>
	private GameStaticData.MysteryItemType GetItemTypeByType(ItemType type) {
		GameStaticData.MysteryItemType item = null;
		for (Int32 i = 0; i < Utils.ResourceManager.Instance.ResourceHolder.ItemTypes.Length; i++) {
			if (type == Utils.ResourceManager.Instance.ResourceHolder.ItemTypes[i].ItemTypeId) {
				item = Utils.ResourceManager.Instance.ResourceHolder.ItemTypes[i];
				break;
			}
		}
		return item;
	}

	/// <summary>
	/// Destroys each entry object created so far, then has the content recalculate its rects.
	/// </summary>
	private void DeleteForceGO() {
		for (Int32 i = 0; i < contentFills.Count; i++) {
			Destroy(contentFills[i]);
		}

		rContent.ChangeRects();
	}
}
