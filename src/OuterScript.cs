/*
 * Drives the MysteryMapPanel on the same object with fixed data. At Start it assigns the three
 * delegates to handlers that allow every move and ignore both callbacks. It then places the avatar
 * in location 1, sets locations 1 to 10 to STATE_01 and fills them with levels. TestChangeStates
 * steps locations 7 and 9 through their visual states.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OuterScript : MonoBehaviour {
	private MysteryMapPanel mysteryMap;
	private AvatarState state;
	private Int32 stateTest = 1;
    
	void Start() {
		mysteryMap = GetComponent<MysteryMapPanel>();
		// Runs first, because ChangeAvatarPosition invokes IsMovementAvaliable.
		SubscribeToDelegates();
		state = new AvatarState();
		state.LocationId = 1;
		mysteryMap.UpdateAvatar(state);
		// MapLocations needs at least ten entries, since the ids are one-based.
		for (Int32 i = 1; i <= 10; i++) {
			mysteryMap.SetLocationState(i, MapLocationInfo.LocationState.STATE_01);
		}
		AddLevelsToLocations();
		mysteryMap.SetNeedStarsToBlock(10, 20, 0);
	}

    public bool IsMovementAvaliable(Int32 fromLocId, Int32 toLocId) {
		return true;
	}

	public void OnAvatarMovementComplete(Int32 locationId) {
	}

	public void OnEnterLevel(Int32 LevelId, Int32 typeId) {
	}

	/// <summary>
	/// Adds eight levels to each of locations 1 to 10, with ids stepping by 11 per location:
	/// location j gets (j-1)*11+1 to (j-1)*11+8, so location 3 gets 23 to 30. Each level is set
	/// LOCK first; levels 1 to 3 then become OPEN with that many stars, and level 4 becomes NEW.
	/// </summary>
	private void AddLevelsToLocations() {
		MapLevelInfo mli = new MapLevelInfo();

		for (Int32 j = 1; j < 11; j++) {
			for (Int32 i = 1; i < 9; i++) {
				mli = new MapLevelInfo();
				mli.LevelId = (j - 1) * 11 + i;

				mli.BlockNo = 0;
				mysteryMap.AddLocationData(j, mli);
				mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.LOCK);
				if (i == 1) {
					mysteryMap.SetLevelStatus(mli.LevelId, 1, LevelStateType.OPEN);
				}
				if (i == 2) {
					mysteryMap.SetLevelStatus(mli.LevelId, 2, LevelStateType.OPEN);
				}
				if (i == 3) {
					mysteryMap.SetLevelStatus(mli.LevelId, 3, LevelStateType.OPEN);
				}
				if (i == 4) {
					mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.NEW);
				}
				if (i == 5) {
					mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.LOCK);
				}
			}
		}
		// Location 9 gets up to eight more levels in block 1, as many as the round menu has places,
		// with ids after its own (97 on).
		for (Int32 i = 0; i < 8 && mysteryMap.MapLocations[8].LocationLevels.Count < mysteryMap.MyRoundMenu.Elements.Length; i++) {
			mli = new MapLevelInfo();
			mli.LevelId = (9 - 1) * 11 + 9 + i;
			mli.BlockNo = 1;
			mysteryMap.AddLocationData(9, mli);

			mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.LOCK);
			if (i == 0) {
				mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.OPEN);
			}
			if (i == 1) {
				mysteryMap.SetLevelStatus(mli.LevelId, 0, LevelStateType.COMPLETE);
			}
		}

	}

	/// <summary>
	/// Plain assignment replaces any handlers set earlier.
	/// </summary>
	private void SubscribeToDelegates() {
		mysteryMap.IsMovementAvaliable = IsMovementAvaliable;
		mysteryMap.OnAvatarMovementComplete = OnAvatarMovementComplete;
		mysteryMap.OnEnterLevel = OnEnterLevel;

    }

	/// <summary>
	/// Moves stateTest by incr and shows that state on locations 7 and 9, clearing their state
	/// images first; state 4 applies only to location 9. With incr of 1 or -1 the counter stays
	/// within 1 to 4, and calls at either end do nothing.
	/// </summary>
	public void TestChangeStates(Int32 incr) {
		if ((stateTest < 4 && incr > 0) || (stateTest > 1 && incr < 0)) {
			stateTest += incr;
			if (stateTest == 1) {
				mysteryMap.TestSetLocationState(7);
				mysteryMap.TestSetLocationState(9);
				mysteryMap.SetLocationState(7, MapLocationInfo.LocationState.STATE_01);
				mysteryMap.SetLocationState(9, MapLocationInfo.LocationState.STATE_01);
			}
			if (stateTest == 2) {
				mysteryMap.TestSetLocationState(7);
				mysteryMap.TestSetLocationState(9);
				mysteryMap.SetLocationState(7, MapLocationInfo.LocationState.STATE_02);
				mysteryMap.SetLocationState(9, MapLocationInfo.LocationState.STATE_02);
			}
			if (stateTest == 3) {
				mysteryMap.TestSetLocationState(7);
				mysteryMap.TestSetLocationState(9);
				mysteryMap.SetLocationState(7, MapLocationInfo.LocationState.STATE_03);
				mysteryMap.SetLocationState(9, MapLocationInfo.LocationState.STATE_03);
			}
			if (stateTest == 4) {
				mysteryMap.TestSetLocationState(9);
				mysteryMap.SetLocationState(9, MapLocationInfo.LocationState.STATE_04);
			}
		}
	}

}
