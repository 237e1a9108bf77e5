/*
 * One medallion choice: picking it puts its icon, opaque white, into the fight window's force
 * image and records its type as the menu's selected medallion.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ForceElement : MonoBehaviour {
	public Image MyIcon;
	[HideInInspector] public Int32 MyMedallionType;

	[HideInInspector] public RoundMenu rMenu;

	public void SetMedallionType() {
		rMenu.InFightW.ForceI.sprite = MyIcon.sprite;
		rMenu.InFightW.ForceI.color = Color.white;
		rMenu.selectedMedalionId = MyMedallionType;
	}
}
