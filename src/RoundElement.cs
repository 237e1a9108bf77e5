/*
 * Visuals and level data for one round-menu slot; PopUpInFight reads LevelId and AllowedMedallions
 * to find a level's medallions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RoundElement : MonoBehaviour {
	public SpriteRenderer MySR, OverlaySR;
	public Button ElementB;
	public RectTransform MyRectTr;
	public GameObject StarsGO;
	public GameObject[] FullStars;

	[HideInInspector] public bool IsElementActive;
	[HideInInspector] public LevelStateType LevelType;
	[HideInInspector] public Int32 LevelId;
	[HideInInspector] public Int32 StarsCount;
	[HideInInspector] public Int32[] AllowedMedallions;
}
