/*
 * Drives the world map: location data, the avatar's walk between locations and the level status
 * shown in the round menu and the optional level list. Outside code fills MapLocations through the
 * public methods, which index locations by id minus one, and supplies the three delegates. A move
 * request that passes IsMovementAvaliable tweens the scroll view to the target's stored scrollbar
 * values. Then OnScrollChange builds a waypoint path from the location transforms' children and
 * hands it to GirlMove. GirlMove's waypoint and completion callbacks choose the walk animation and
 * finally reopen the round menu and report the arrival.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MysteryMatch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MysteryMapPanel : MonoBehaviour {
	#region Публичные переменные
	[HeaderAttribute("Ссылки на объекты")]
	public RectTransform AvatarTransform;
	public MapLocationInfo[] MapLocations;
	public ScrollRect MapScroll;
	public GirlAnimationController GirlAnim;
	public GirlMovement GirlMove;

	[HideInInspector] public bool IsFirstInitBlockLevelsComplete = false;
	/// <summary>
	/// Location id, zero meaning unset, that OnScrollChange takes as the start when the current
	/// location is re-selected while idle, or for a forward target during a walk.
	/// </summary>
	[HideInInspector] public Int32 LastGoingPoint = 0;
	/// <summary>
	/// Location id, zero meaning unset, that OnScrollChange takes as the start for a backward
	/// target during a walk.
	/// </summary>
	[HideInInspector] public Int32 LastLocation = 0;
	/// <summary>
	/// One-based; every MapLocations lookup subtracts one from it.
	/// </summary>
	[HideInInspector] public Int32 CurrentLocationId = 1;


	/// <summary>
	/// Asked with the current and requested location ids before each move; false drops the request.
	/// </summary>
	public delegate Boolean IsMovementAvaliableHandler(Int32 fromLocId, Int32 toLocId);

	public delegate void OnAvatarMovementCompleteHandler(Int32 locationId);

	/// <summary>
	/// Invoked by the fight pop-up with the level and the chosen medallion id, which is -1 when
	/// none was picked.
	/// </summary>
	public delegate void OnEnterLevelHandler(Int32 levelId, Int32 selectedMedallionItemTypeId);

	public GameObject MenuGO;
	public RoundMenu MyRoundMenu;
	/// <summary>
	/// The older level list, if the scene has one.
	/// </summary>
	public LevelUI MyLevelUI;

	public IsMovementAvaliableHandler IsMovementAvaliable;
	public OnAvatarMovementCompleteHandler OnAvatarMovementComplete;
	public OnEnterLevelHandler OnEnterLevel;
	[Space(10), HeaderAttribute("Настройки компонента")]
	public System.Single MoveAvatarSpeed = 50.0f;
	public Single ChangeStateDuration = 2.0f;
	/// <summary>
	/// Duration of both scroll tweens when the view is not already at the target's stored position.
	/// </summary>
	public Single ScrollAnimTime = 0.25f;
	#endregion

	#region Приватные переменные
	/// <summary>
	/// Zero-based index of the last move target, written by ChangeScrollPos.
	/// </summary>
	private Int32 lastSelectedLocId = 0;
	/// <summary>
	/// Set when StartMove starts a walk and cleared by MoveComplete; OnScrollChange checks it to
	/// handle a path from mid-walk.
	/// </summary>
	private Boolean isMoveNotComplete = false;
	/// <summary>
	/// Cleared when a move request is accepted and set again only at the end of MoveComplete, so
	/// requests made during the scroll or walk are dropped.
	/// </summary>
	private Boolean isMoveComplete = true;
	private MysteryMatch.MapController mapController = null;

	private Tween mapScrollTweenHor;
	private Tween mapScrollTweenVer;

	/// <summary>
	/// World positions of the current path. OnScrollChange rebuilds it, and FindDirection and
	/// FindNearestPointToAvatar read it.
	/// </summary>
	private List<Vector3> waypoints = new List<Vector3>();

	#endregion

	#region Монобеха функции
	/// <summary>
	/// Shows the menu object; the MapController is looked up on the parent once and then kept.
	/// </summary>
	void OnEnable() {
		MenuGO.SetActive(true);

		if (mapController == null) {
			mapController = this.transform.parent.GetComponent<MapController>();

		}
	}

	void OnDisable() {
		if (MenuGO != null) {
			MenuGO.SetActive(false);
		}
	}
	#endregion

	#region Публичные функции
	/// <summary>
	/// Shows the location's levels in the level list: each level's button in the block of its
	/// BlockNo, at its place within the location, painted by its state.
	/// </summary>
	public void UpdateLocation(Int32 locationId, MapLocationInfo locInfo) {
		if (MyLevelUI == null)
			return;

		MyLevelUI.DiactivateAllLevels();
		MyLevelUI.DiactivateAllBlocks();
		// The loop index i is the level's position within the location and is passed as its button
		// slot inside the block.
		for (Int32 i = 0; i < locInfo.LocationLevels.Count; i++) {
			MyLevelUI.ActivateBlock(locInfo.LocationLevels[i].BlockNo);
			MyLevelUI.ActivateLevelBInBlock(locInfo.LocationLevels[i].BlockNo, i, locInfo.LocationLevels[i].LevelId);
		}
		MyLevelUI.LoadLevelStatus(locationId, MapLocations);
	}

	/// <summary>
	/// выставляет статус для локации (Гаму сообщает)
	/// </summary>
	public void SetLocationState(Int32 locationId, MapLocationInfo.LocationState state) {
		// locationId is one-based; 0 or a value above MapLocations.Length throws
		// IndexOutOfRangeException.
		MapLocations[locationId - 1].CurrentLocationState = state;
		MapLocations[locationId - 1].InitStateMode();
	}

	/// <summary>
	/// Обновить состояние и остальные данные уровня (Гаму сообщает)
	/// </summary>
	public void UpdateLevelInfo(MapLevelInfo levelInfo) {
		// Only the current location's levels are searched, so a LevelId that is not found there
		// changes nothing. On a match the stored entry's state, availability, name and block are
		// overwritten.
		for (Int32 i = 0; i < MapLocations[CurrentLocationId - 1].LocationLevels.Count; i++) {
			if (MapLocations[CurrentLocationId - 1].LocationLevels[i].LevelId == levelInfo.LevelId) {
				MapLocations[CurrentLocationId - 1].LocationLevels[i].LevelState = levelInfo.LevelState;
				MapLocations[CurrentLocationId - 1].LocationLevels[i].LevelId = levelInfo.LevelId;
				MapLocations[CurrentLocationId - 1].LocationLevels[i].Avaliable = levelInfo.Avaliable;
				MapLocations[CurrentLocationId - 1].LocationLevels[i].LevelName = levelInfo.LevelName;
				MapLocations[CurrentLocationId - 1].LocationLevels[i].BlockNo = levelInfo.BlockNo;
				break;
			}
		}
	}

	/// <summary>
	/// Добавляет уровень в существующую локацию (Гаму сообщает)
	/// </summary>
	public void AddLocationData(Int32 locationId, MapLevelInfo levelInfo) {
		// m refers to the location component itself, so adding to its list changes MapLocations.
		MapLocationInfo m = MapLocations[locationId - 1];

		m.LocationLevels.Add(levelInfo);
		// A nonzero LevelState marks the new level OPEN; zero leaves its StateType as given.
		if (m.LocationLevels[m.LocationLevels.Count - 1].LevelState != 0) {
			m.LocationLevels[m.LocationLevels.Count - 1].StateType = LevelStateType.OPEN;
		}

		// The level's zero-based position in the location is its round menu slot; for example, the
		// third level added goes to slot 2.
		MyRoundMenu.SetLevelId(m.LocationLevels.Count-1, levelInfo.LevelId, levelInfo.AllowedMedallions);
    }

	/// <summary>
	/// Добавляет данные для аватара (Гаму сообщает)
	/// </summary>
	public void UpdateAvatar(AvatarState state) {
		MapScroll.enabled = false;
		// The avatar goes to the location's start point in x and y, with a fixed depth.
		AvatarTransform.position = new Vector3(MapLocations[state.LocationId - 1].StartPoint.position.x,
		                                      MapLocations[state.LocationId - 1].StartPoint.position.y,
		                                      1.20f);
		CurrentLocationId = state.LocationId;

		// The coroutine waits before loading, so the status load finishes after this method
		// returns and after scrolling is re-enabled.
		StartCoroutine(LoadLevelStatusCoroutine());

		MapScroll.enabled = true;
	}
	/// <summary>
	/// меняет позицию аватара. Данные берутся из списка структур (Гаму сообщает)
	/// </summary>
	public void ChangeAvatarPosition(Int32 locationId) {
		// IsMovementAvaliable must be assigned before the first call, because invoking a null
		// delegate throws.
		if (IsMovementAvaliable(CurrentLocationId, locationId) && isMoveComplete == true) {
			// The round menu's close button is disabled for the whole move.
			MyRoundMenu.CloseB.interactable = false;
			isMoveComplete = false;
			ChangeScrollPos(locationId);
		}
	}

	/// <summary>
	/// выставить данные для уровня (Гаму сообщает)
	/// </summary>
	public void SetLevelStatus(Int32 levelNo, Int32 starsCount, LevelStateType newStatus) {
		MyRoundMenu.SetLevelStatus(levelNo, starsCount, newStatus, MapLocations);
		// The whole round menu and level list are reloaded for the current location after each
		// single level change.
		MyRoundMenu.LoadLevelStatus(CurrentLocationId, MapLocations);
		if (MyLevelUI != null) {
			MyLevelUI.SetLevelStatus(levelNo, starsCount, newStatus, MapLocations);
			MyLevelUI.LoadLevelStatus(CurrentLocationId, MapLocations);
		}
	}

	public void SetNeedStarsToBlock(Int32 AvatarStars, Int32 NeedToBlockStars, Int32 blockNo) {
		if (MyLevelUI != null)
			MyLevelUI.SetNeedStarsToBlock(AvatarStars, NeedToBlockStars, blockNo);
	}

	public void SetDescImageToBlock(Sprite DescImage, Int32 blockNo) {
	}
		
	/// <summary>
	/// Открыть окно уровня(Гаму сообщить)
	/// </summary>
	/// <param name="LevelId">Level identifier.</param>
	public void OpenLevelBriefing(int LevelId) {
		MyRoundMenu.InFightW.OnWindowOpen(LevelId);
	}
	#endregion

	#region Приватные функции
	/// <summary>
	/// Начать смену позиции. нужно вручную вызвать смену позиции аватара (!!!)
	/// </summary>
	public void StartChangeScrollPos(Int32 locationId) {
		// Zero-duration tweens jump the view straight to the location's stored normalized
		// positions; the avatar does not move.
		Int32 newLocationIndex = locationId - 1;

		MapScroll.DOHorizontalNormalizedPos(MapLocations[newLocationIndex].HorScrollBarValue, 0);
		MapScroll.DOVerticalNormalizedPos(MapLocations[newLocationIndex].VerScrollBarValue, 0);
	}

	/// <summary>
	/// Тестовая функция чтобы диактивировать картинки состояний
	/// </summary>
	public void TestSetLocationState(Int32 locationId) {
		MapLocations[locationId - 1].TestDiactivateAllImagesInState();
	}

	/// <summary>
	/// Only a path of two or more points starts a walk.
	/// </summary>
	private void StartMove(Vector3[] Waypoints, Color myColor) {
		if (Waypoints.Length > 1) {
			isMoveNotComplete = true;
			// Index 1 makes the avatar face the second waypoint before walking.
			SetCurrentGirlAnim(1);
			GirlMove.Speed = MoveAvatarSpeed;
			GirlMove.InitMove(Waypoints.ToArray(), GirlMoveType.MOVE_BY_SPEED);

			// Handlers are added only while the delegate is empty, so repeated moves don't
			// subscribe them twice.
			if (GirlMove.OnMoveComplete == null) {
				GirlMove.OnMoveComplete += MoveComplete;
			}

			if (GirlMove.OnWaypointChange == null) {
				GirlMove.OnWaypointChange += WaypointChange;
			}

		}
	}

	/// <summary>
	/// Chooses the facing again each time GirlMove reports a new waypoint index.
	/// </summary>
	private void WaypointChange(Int32 waipointIndex) {
		SetCurrentGirlAnim(waipointIndex);
	}
	/// <summary>
	/// Moves the сomplete.
	/// </summary>
	private void MoveComplete() {
		GirlAnim.PlayGirlIdle();
		MyRoundMenu.OpenRoundMenu();
		isMoveNotComplete = false;
		MapScroll.enabled = true;

		if (OnAvatarMovementComplete != null) {
			OnAvatarMovementComplete(CurrentLocationId);
		}
		isMoveComplete = true;
	}

	/// <summary>
	/// Resets every location to not-selected and clears its end flag, before the target of a path
	/// started mid-walk is marked.
	/// </summary>
	private void DiativateAllLocations() {
		for (Int32 i = 0; i < MapLocations.Length; i++) {
			MapLocations[i].DiactivateStateMode(true);
			MapLocations[i].IsEndLocation = false;
			MapLocations[i].ActivateStateMode(MapLocationInfo.LocationMode.NOT_SELECTED, true, true);
		}
	}

	private const Single DIR_SENSITIVITY = 0.6f;
	private const Single DIR_SENS_NEGATIVE = 0.49f;

	/// <summary>
	/// Picks the walk animation from the unit direction to the given waypoint. An x component
	/// beyond ±0.6 chooses right or left; otherwise a y component beyond ±0.6 chooses front for
	/// negative and back for positive. Example: (0.707, 0.707) plays right, and (0.5, -0.866) plays
	/// front. The zero vector from FindDirection leaves the current animation playing.
	/// </summary>
	private void SetCurrentGirlAnim(Int32 waipointIndex) {
		Vector3 dir = FindDirection(waipointIndex);
		if ((dir.x > DIR_SENSITIVITY || dir.x < -DIR_SENSITIVITY)
		    && (dir.y < DIR_SENS_NEGATIVE || dir.y > -DIR_SENS_NEGATIVE)) {
			if (dir.x < 0) {
				GirlAnim.PlayGirlLeft();
			}
			if (dir.x > 0) {
				GirlAnim.PlayGirlRight();
			}
		} else if ((dir.y > DIR_SENSITIVITY || dir.y < -DIR_SENSITIVITY)
		   && (dir.x < DIR_SENS_NEGATIVE || dir.x > -DIR_SENS_NEGATIVE)) {
			if (dir.y < 0) {
				GirlAnim.PlayGirlFront();
			}
			if (dir.y > 0) {
				GirlAnim.PlayGirlBack();
			}
		}
	}

	/// <summary>
	/// Returns the unit vector from the avatar to waypoints[index]. It is zero when the index is
	/// past the end or the avatar stands exactly on that point.
	/// </summary>
	private Vector3 FindDirection(Int32 index) {
		if (index < waypoints.Count) {
			Vector3 dirI = waypoints[index] - AvatarTransform.position;
			Single mag = dirI.magnitude;

			if (mag != 0) {
				return dirI / mag;
			} else {
				return Vector3.zero;
			}
		} else {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Drops every waypoint before the one nearest the avatar, so a path started mid-walk begins
	/// there; ties keep the earlier index. Example: nearest at index 3 removes three points, and
	/// the old waypoints[3] becomes waypoints[0]. An empty list is left as is.
	/// </summary>
	private void FindNearestPointToAvatar() {
		Single minDist = Single.PositiveInfinity;
		Int32 index = 0;
		for (Int32 i = 0; i < waypoints.Count; i++) {
			Single tempDist = Vector3.Distance(waypoints[i], AvatarTransform.position);
			if (tempDist < minDist) {
				minDist = tempDist;
				index = i;
			}
		}

		for (Int32 j = 0; j < index; j++) {
			// Each removal shifts the rest down, so the head is always the next one to drop.
			waypoints.Remove(waypoints[0]);
		}
	}

	private void ChangeScrollPos(Int32 locationId) {
		Int32 newLocationIndex = locationId - 1;

		// Both scrollbars are rounded to two decimals and written back before being compared with
		// the target's stored values.
		MapScroll.horizontalScrollbar.value = (Single)Math.Round(MapScroll.horizontalScrollbar.value, 2);
		MapScroll.verticalScrollbar.value = (Single)Math.Round(MapScroll.verticalScrollbar.value, 2);

		// If either value differs, the view tweens over ScrollAnimTime; if both match, the same
		// tweens run with zero duration.
		if (!Mathf.Approximately(MapScroll.horizontalScrollbar.value, MapLocations[newLocationIndex].HorScrollBarValue)
		    || !Mathf.Approximately(MapScroll.verticalScrollbar.value, MapLocations[newLocationIndex].VerScrollBarValue)) {
			lastSelectedLocId = newLocationIndex;
			MapLocations[newLocationIndex].IsLocationSelected = true;
			mapScrollTweenHor = MapScroll.DOHorizontalNormalizedPos(MapLocations[newLocationIndex].HorScrollBarValue, ScrollAnimTime);
			mapScrollTweenHor.SetEase(Ease.InBack);
			mapScrollTweenVer = MapScroll.DOVerticalNormalizedPos(MapLocations[newLocationIndex].VerScrollBarValue, ScrollAnimTime);
			mapScrollTweenVer.SetEase(Ease.InBack);
			// OnScrollChange is chained only to the vertical tween, which has the same duration as
			// the horizontal one.
			mapScrollTweenVer.OnComplete(() => OnScrollChange(locationId));
		} else {
			lastSelectedLocId = newLocationIndex;
			MapLocations[newLocationIndex].IsLocationSelected = true;
			mapScrollTweenHor = MapScroll.DOHorizontalNormalizedPos(MapLocations[newLocationIndex].HorScrollBarValue, 0.0f);
			mapScrollTweenHor.SetEase(Ease.InBack);
			mapScrollTweenVer = MapScroll.DOVerticalNormalizedPos(MapLocations[newLocationIndex].VerScrollBarValue, 0.0f);
			mapScrollTweenVer.SetEase(Ease.InBack);
			mapScrollTweenVer.OnComplete(() => OnScrollChange(locationId));
		}
	}

	/// <summary>
	/// Builds the walk path from the start location to locationId and starts it. A location's
	/// transform children are its path points in forward order, and child 0 is where a walk into
	/// that location ends.
	/// </summary>
	private void OnScrollChange(Int32 locationId) {
		MyRoundMenu.ClosedRoundMenu();
		waypoints.Clear();
		// Scrolling stays off until MoveComplete re-enables it.
		MapScroll.enabled = false;
		Int32 diff = 0;

		// Re-selecting the current location while idle treats LastGoingPoint, once set, as the start.
		if (locationId == CurrentLocationId && isMoveNotComplete == false && LastGoingPoint != 0) {
			CurrentLocationId = LastGoingPoint;
		}

		diff = locationId - CurrentLocationId;

        // The two checks run in order, so a start taken from LastGoingPoint that makes diff
        // negative can then be replaced by LastLocation.
        if (isMoveNotComplete) {
	        if (diff >= 0 && LastGoingPoint != 0) {
		        CurrentLocationId = LastGoingPoint;
		        diff = locationId - CurrentLocationId;
	        }
	        if (diff < 0 && LastLocation != 0) {
		        CurrentLocationId = LastLocation;
		        diff = locationId - CurrentLocationId;
	        }
        }

		if (isMoveNotComplete) {
			DiativateAllLocations();
		}

		// Zero-based indexes: myInd is the start, targetInd the target and lastInd the location
		// before the start. Example: 3 to 6 gives myInd 2, targetInd 5, lastInd 1.
		Int32 lastInd = CurrentLocationId - 2;
		Int32 targetInd = locationId - 1;
		Int32 myInd = CurrentLocationId - 1;

		// A zero difference builds no path: the move ends where it is.
		if (diff > 0 || diff < 0) {
			if (diff > 0) {
				// Forward: every child of each location from the start up to, but not including,
				// the target, then the target's child 0. Example: 3 to 6 with four children each
				// gives 12 points from indexes 2, 3 and 4, plus one, 13 in all.
				for (Int32 i = myInd; i < targetInd; i++) {
					for (Int32 j = 0; j < MapLocations[i].transform.childCount; j++) {
						waypoints.Add(MapLocations[i].transform.GetChild(j).transform.position);
					}
				}
				waypoints.Add(MapLocations[targetInd].transform.GetChild(0).transform.position);
				if (isMoveNotComplete) {
					FindNearestPointToAvatar();
				}

				// Only the target is shown selected and flagged as the end location.
				MapLocations[targetInd].DiactivateNotSelectedToMap();
				MapLocations[targetInd].ActivateStateMode(MapLocationInfo.LocationMode.SELECTED, false, false);
				MapLocations[targetInd].IsEndLocation = true;
				StartMove(waypoints.ToArray(), Color.green);
			} else if (diff < 0) {

				if (isMoveNotComplete) {
					// During a walk, the start location's own points are first retraced in
					// reverse, since the loop covers only myInd.
					for (Int32 i = myInd; i > lastInd; i--) {
						for (Int32 j = MapLocations[i].transform.childCount; j > 0; j--) {
							waypoints.Add(MapLocations[i].transform.GetChild(j - 1).transform.position);
						}
					}
				}

				// Then the start's child 0, followed by each earlier location down to the target,
				// each from its last child to child 0. Example: 6 to 4 adds location 6's child 0,
				// then location 5's and location 4's children in reverse.
				waypoints.Add(MapLocations[myInd].transform.GetChild(0).transform.position);
				for (Int32 i = lastInd; i >= targetInd; i--) {
					for (Int32 j = MapLocations[i].transform.childCount; j > 0; j--) {
						waypoints.Add(MapLocations[i].transform.GetChild(j - 1).transform.position);
					}
				}
				if (isMoveNotComplete) {
					FindNearestPointToAvatar();
				}
				MapLocations[targetInd].DiactivateNotSelectedToMap();
				MapLocations[targetInd].ActivateStateMode(MapLocationInfo.LocationMode.SELECTED, false, false);
				MapLocations[targetInd].IsEndLocation = true;
				StartMove(waypoints.ToArray(), Color.red);
			}
			// CurrentLocationId becomes the target when the walk starts, not when it ends, so
			// MoveComplete reports the target.
			CurrentLocationId = locationId;
			StartCoroutine(LoadLevelStatusCoroutine());
        } else {
			// MoveComplete runs at once here, reopening the round menu.
			MoveComplete();
		}
	}

	/// <summary>
	/// Waits 0.05 s, then has the MapController refresh level states before the round menu reloads
	/// the current location's levels.
	/// </summary>
	private IEnumerator LoadLevelStatusCoroutine() {
		yield return new WaitForSeconds(0.05f);

		mapController.UpdateMapLevelStates();
		MyRoundMenu.LoadLevelStatus(CurrentLocationId, MapLocations);
	}
	#endregion
}
