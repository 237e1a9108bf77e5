/*
 * Drives the board medallion, a gem that gains charge from combos of its current color, can be
 * spent for a power, and picks a new color between turns. Init reads the level's permitted colors.
 * After that, UpdateColor, ProcessComboColor and ActivateNow move the shared charge and color
 * state, and each change reaches the visuals through RefreshChargeGems, SetGemsColor and
 * RefreshMedDecor. The turn number kept by UpdateLastTurnNumber limits automatic recoloring to
 * once per board turn. The file also holds ColorCountInfo, a color-and-count pair, and
 * RefillTurnParams, which parses one row of per-turn refill settings from a string array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MysteryMatch.MedForces;
using DG.Tweening;
using System.Linq;
using GameGeneral;
using ToolBox;
using Utils;
using static GameGeneral.MedDecorTypes;

namespace MysteryMatch
{
	public class BoardMedallion : MonoBehaviour
	{
		public const int	MAX_CHARGE = 3;	//CENTRAL GEM + 3 STARS = 4

		public GameObject		CentalGem;
		/// <summary>
		/// Star gems shown in index order: RefreshChargeGems activates the first mChargeValue of
		/// them, so charge 2 shows entries 0 and 1.
		/// </summary>
		public GameObject[] ChargeGems;
    public BoardScreen GameBoardScreen;

		/// <summary>
		/// Current color as an int cast of GamePiece.MatchValueType; it also indexes mColorPresets,
		/// so it must stay below that array's seven entries.
		/// </summary>
		protected int mColorIndex;
		/// <summary>
		/// Number of charged stars, kept within 0..MAX_CHARGE by ChargeOneGem and
		/// ForceUpdateChargeValue; while it is above zero, UpdateColor leaves the color alone.
		/// </summary>
		protected int mChargeValue;

		private Tween	mCurrentTween;
		public GameObject CentralGemObj;

    public Text PowerItemInfoText;
    public GameObject SpriteParentRef;

    [Header("Decors Inside")]
    public GameObject[] MedDecors;
    [Header("Decors Aura")]
    public MedAuraDecor[] MedAuras;

    protected bool mVisible;
    /// <summary>
    /// Indexes of the true entries in the level's medallionColors flags, in ascending order; the
    /// pool for random color choice.
    /// </summary>
    protected int[] mPermittedColors;
    protected MedEffectFactory mEffectFactory;
    /// <summary>
    /// A single list reused by GetCurrentEffects; each call clears it, so a list returned earlier
    /// changes on the next call.
    /// </summary>
    protected LinkedList<MedallionEffect> mCurEffects = new LinkedList<MedallionEffect>();
		/// <summary>
		/// Explicit power type; while it is NONE, PowerItemType falls back to mDefaultPowerItemType
		/// taken from the map level info.
		/// </summary>
		protected ItemType mPowerItemType = ItemType.NONE;
    protected ItemType mDefaultPowerItemType = ItemType.NONE;
    protected int mLastTurnNumber;

    /// <summary>
    /// Scratch buffer for GetRandomPermittedColor, cleared at the start of each call.
    /// </summary>
    protected LinkedList<int>  mChooseColorBuf = new LinkedList<int>();

    /// <summary>
    /// Hue, saturation and value per color index, applied to the gem materials by SetGemsColor as
    /// x, y and z.
    /// </summary>
    protected Vector3[] mColorPresets = new Vector3[] { new Vector3(-136, 2.0f, 1.0f), new Vector3(45, 1.0f, 0.9f),
      new Vector3(90, 1.0f, 0.9f), new Vector3(-32, 1.1f, 1), new Vector3(182, 1.2f, 0.95f), new Vector3(0, 1, 1.0f),
      new Vector3(145, 1, 1) };

    public GamePiece.MatchValueType CurrentColor { get { return (GamePiece.MatchValueType)mColorIndex; } }
    public int ChargeValue { get { return mChargeValue; } }
    public bool IsFullyCharged { get { return mChargeValue == MAX_CHARGE; } }
    /// <summary>
    /// Hiding scales the medallion to zero and disables its BoxCollider2D, so a hidden medallion
    /// also stops receiving the OnMouseUp click.
    /// </summary>
    public bool Visible
    {
      get { return mVisible; }
      set { mVisible = value; gameObject.transform.localScale = mVisible ? Vector3.one : Vector3.zero;
        gameObject.GetComponent<BoxCollider2D>().enabled = value;
      }
    }

    protected bool mBlocked;
    protected MaterialBlockHSVSetter[] mGemsHSVSetters;

		/// <summary>
		/// Must run before the color and charge methods, which read mPermittedColors and
		/// mEffectFactory. Example: flags {true, false, true} give permitted colors {0, 2}.
		/// Resetting the turn counter to 0 lets the first UpdateColor on any turn above zero
		/// recolor.
		/// </summary>
		public void Init(MysteryGeneral.LevelData levelData)
		{
      mEffectFactory = new MedEffectFactory(GameBoardScreen.Board);

      var colorsList = new LinkedList<int>();
      for (int i = 0; i < levelData.medallionColors.Length; i++)
      {
        if (levelData.medallionColors[i])
          colorsList.AddLast(i);
      }
      mPermittedColors = colorsList.ToArray();

      // Re-applying the stored type refreshes the debug label and, when the type is NONE, resolves
      // the default type from the current level.
      SetCurrentPowerItemType(mPowerItemType);
      mLastTurnNumber = 0;
      PowerItemInfoText.enabled = GameBoardScreen.Board.GameConfigData.VisualDebugLogEnalbed;

      for (int i = 0; i < MedAuras.Length; i++)
        MedAuras[i].Visible = false;
		}

    public bool IsColorPermitted(GamePiece.MatchValueType value)
    {
      return mPermittedColors.Contains((int)value);
    }

    /// <summary>
    /// Returns true at most once per board turn and records that turn; a repeated call in the same
    /// turn, or a turn number that went backwards, returns false.
    /// </summary>
    protected bool UpdateLastTurnNumber()
    {
      if (mLastTurnNumber >= GameBoardScreen.Board.CurrentTurnNumber)
        return false;

      mLastTurnNumber = GameBoardScreen.Board.CurrentTurnNumber;
      return true;
    }

		/// <summary>
		/// Picks a random color other than the current one, only while uncharged, so a partly
		/// charged medallion keeps its color across turns. The turn guard runs before the charge
		/// check, so a call made while charged still uses up this turn's recolor.
		/// </summary>
		public void UpdateColor()
		{
      if (!UpdateLastTurnNumber())
        return;

      if (mChargeValue > 0)
				return;

      int initLen = mPermittedColors.Length;

      var prevMedColor = (GamePiece.MatchValueType)mColorIndex;

      mColorIndex = (int)GetRandomPermittedColor(true);

      // On turn 0 or 1, a configured start color other than Unknown replaces the random pick.
      if (GameBoardScreen.Board.CurrentTurnNumber <= 1 && GameBoardScreen.Board.MedallionStartColor != (int)GamePiece.MatchValueType.Unknown)
      {
        mColorIndex = GameBoardScreen.Board.MedallionStartColor;
      }

      MyLog.AddLog("Medallion.UpdateColor, prevMedColor: " + prevMedColor + ", newMedColor: " + (GamePiece.MatchValueType)mColorIndex);

      SetGemsColor(mColorIndex);
		}

		public void PunchMedallion(float punchStrength)
		{
			// The running punch is finished before starting another, so punches do not stack
			// offsets.
			if(mCurrentTween != null)
				mCurrentTween.Kill (true);

			mCurrentTween = gameObject.transform.DOPunchPosition(new Vector3(punchStrength, punchStrength, punchStrength), 0.5f);
		}

		/// <summary>
		/// Spends the whole charge: the board applies the power scaled by mChargeValue, the charge
		/// drops to 0 and the block clears. With no charge, only the not-charged message is shown
		/// and state is untouched. The closing UpdateColor recolors only if this turn's recolor has
		/// not been used yet.
		/// </summary>
		public void ActivateNow()
		{
      if (mChargeValue < 1)
      {
        GameBoardScreen.AddFloatText(GameGeneral.Managers.LocaleManager.Instance.Resolve("$MedallionNotCharged"),
            FloatMessageType.FLOAT_MESSAGE_ERROR);
        return;
      }
      GameBoardScreen.Board.ApplyMedallionPower(mChargeValue);

			mChargeValue = 0;
			RefreshChargeGems ();

      GameBoardScreen.AddFloatText(GameGeneral.Managers.LocaleManager.Instance.Resolve("$MedallionActivated"), CurMatchValue.GetMsgTypeFromPieceValue());

      Blocked = false;
      PunchMedallion(2.5f);

      UpdateColor();
    }

    public GamePiece.MatchValueType CurMatchValue { get { return (GamePiece.MatchValueType)mColorIndex; } }

		/// <summary>
		/// A full or blocked medallion ignores combos, and a matching color adds one star. A
		/// player-made combo of another color drops a single star through ResetState; at two stars
		/// it blocks the medallion instead, and combos are then ignored until ActivateNow or
		/// ResetState clears the block. Combos not made by the player never reduce the charge.
		/// </summary>
		public void ProcessComboColor(GamePiece.MatchValueType valueType, bool createdByPlayer)
    {
      if (IsFullyCharged || mBlocked)
        return;

      if (valueType == CurMatchValue)
      {
        ChargeOneGem();
        GameBoardScreen.AddFloatText(GameGeneral.Managers.LocaleManager.Instance.Resolve("$MedallionCharged"), CurMatchValue.GetMsgTypeFromPieceValue());
      }
      else
      {
        // ResetState sets the charge to 0, so the two-star check below cannot also fire on the
        // same combo.
        if (createdByPlayer && mChargeValue == 1)
          ResetState();

        if (createdByPlayer && mChargeValue == 2)
          this.Blocked = true;
      }
    }

    protected void ChargeOneGem()
    {
      // Clamped so the value stays at MAX_CHARGE, though ProcessComboColor already skips full
      // medallions.
      mChargeValue = System.Math.Min(MAX_CHARGE, mChargeValue + 1);
      MyLog.AddLog("MEDALLION: " + CurMatchValue + " charge +1 -> " + mChargeValue);
      RefreshChargeGems();

      if (mChargeValue == 1)
      {
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_MEDAL_CHARGE1);
      }
      else if (mChargeValue > 1)
      {
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_MEDAL_CHARGE2);
      }
    }

    /// <summary>
    /// Gems are activated before coloring because GetComponentsInChildren in SetGemsColor skips
    /// inactive objects, so this order lets newly shown stars pick up the current tint.
    /// </summary>
    public void RefreshChargeGems()
    {
      for (int i = 0; i < ChargeGems.Length; i++)
        ChargeGems[i].SetActive(i <= mChargeValue - 1);

      SetGemsColor(mColorIndex);
      RefreshMedDecor();
    }

    /// <summary>
    /// The charge is zeroed first because UpdateColor returns early while charged.
    /// </summary>
    public void ResetState()
    {
      mChargeValue = 0;
      UpdateColor();
      RefreshChargeGems();

      this.Blocked = false;
    }

		/// <summary>
		/// Setter only: blocking hides the central gem by scaling it to zero, and ProcessComboColor
		/// reads mBlocked to ignore combos.
		/// </summary>
		protected bool Blocked	//GemBlocker is set
		{
			set
			{
        mBlocked = value;
        CentralGemObj.transform.localScale = mBlocked ? Vector3.zero : Vector3.one;
      }
		}

    /// <summary>
    /// Builds the effects for the current PowerItemType at the given charge. Every OutOfQueue
    /// descriptor is taken, but only the first regular one: for [A regular, B out-of-queue, C
    /// regular] the result is A, B. A type with no item force yields an empty list.
    /// </summary>
    public LinkedList<MedallionEffect> GetCurrentEffects(int chargeValue)
    {
      MyLog.AddLog("[DEBUG] GetCurrentEffects() for PowerItemType: " + PowerItemType);

      var itemForce = GameBoardScreen.GameMapScreen.GetItemForcesData().GetItemForce((int)PowerItemType);

      mCurEffects.Clear();

      if (itemForce == null)
        return mCurEffects;

      bool excludeRegular = false;
      foreach (var effDesc in itemForce.GetEffectsList(chargeValue))
      {
        if (effDesc.OutOfQueue || !excludeRegular)
        {
          mCurEffects.AddLast(mEffectFactory.CreateEffect(effDesc.EffectId, effDesc.Strength, effDesc.Mode, effDesc.Option, effDesc.ChooseColor));
          excludeRegular = excludeRegular || !effDesc.OutOfQueue;
        }
      }

      return mCurEffects;
    }

    /// <summary>
    /// Sets the color directly and uses up this turn's recolor, so a later UpdateColor in the same
    /// turn keeps it. Unknown asks the board for a color at coverageIndex and tries coverageIndex+1
    /// when that matches the current color. The charge is left as it is.
    /// </summary>
    public void ForceUpdateColor(GamePiece.MatchValueType value, int coverageIndex)
    {
      UpdateLastTurnNumber();

      if (value == GamePiece.MatchValueType.Unknown)
      {
        var nextColor = GameBoardScreen.Board.GetFirstColorOnBoard(coverageIndex, true);
        if ((int)nextColor == mColorIndex)
          nextColor = GameBoardScreen.Board.GetFirstColorOnBoard(coverageIndex+1, true);
        mColorIndex = (int)nextColor;
      }
      else
      {
        mColorIndex = (int)value;
      }

      SetGemsColor(mColorIndex);
    }

    /// <summary>
    /// Values outside 0..MAX_CHARGE are ignored without any change.
    /// </summary>
    public void ForceUpdateChargeValue(int newValue)
    {
      if (newValue < 0 || newValue > BoardMedallion.MAX_CHARGE)
        return;

      mChargeValue = newValue;
      RefreshChargeGems();
    }

    public ItemType PowerItemType
    {
      get { return mPowerItemType != ItemType.NONE ? mPowerItemType : mDefaultPowerItemType; }
    }

    /// <summary>
    /// With NONE, the default type comes from the current level's map info and is appended in
    /// parentheses; if there is no level info, the previous default stays.
    /// </summary>
    public void SetCurrentPowerItemType(ItemType itemType)
    {
      mPowerItemType = itemType;
      PowerItemInfoText.text = itemType.ToString();
      if (mPowerItemType == ItemType.NONE)
      {
        var mapLevelInfo = GameBoardScreen.GameMapScreen.GetMapStructure().GetMapLevelInfo(GameBoardScreen.CurrentLevelId);
        if (mapLevelInfo != null)
        {
          mDefaultPowerItemType = (ItemType)mapLevelInfo.DefaultMedallionType;
          PowerItemInfoText.text += " (" + mDefaultPowerItemType.ToString() + ")";
        }
      }
    }

    /// <summary>
    /// With permitted {0, 2, 4}, current color 2 and exceptCurrentColor set, the pool is {0, 4},
    /// and Random.Range(0, 2) picks index 0 or 1 because its int upper bound is exclusive. A single
    /// permitted color is kept even if it is current. ElementAt needs at least one permitted color.
    /// </summary>
    public GamePiece.MatchValueType GetRandomPermittedColor(bool exceptCurrentColor)
    {
      mChooseColorBuf.Clear();
      int initLen = mPermittedColors.Length;
      for (int i = 0; i < initLen; i++)
      {
        // Do not include the color which had been changed by last turn
        if (initLen > 1 && exceptCurrentColor && mPermittedColors[i] == mColorIndex)
          continue;
        mChooseColorBuf.AddLast(mPermittedColors[i]);
      }
      initLen = mChooseColorBuf.Count;
      return (GamePiece.MatchValueType)mChooseColorBuf.ElementAt(UnityEngine.Random.Range(0, initLen));
    }

    /// <summary>
    /// Unity calls this when a mouse press is released over the collider; the board screen handles
    /// the click.
    /// </summary>
    void OnMouseUp()
		{
			GameBoardScreen.OnMedallionClick ();
		}

    /// <summary>
    /// Fetches the HSV setters afresh on every call and gives each one the preset for colorIndex.
    /// </summary>
    protected void SetGemsColor(int colorIndex)
    {
      mGemsHSVSetters = SpriteParentRef.GetComponentsInChildren<MaterialBlockHSVSetter>();
      for (int i = 0; i < mGemsHSVSetters.Length; i++)
      {
        mGemsHSVSetters[i].Hue = mColorPresets[colorIndex].x;
        mGemsHSVSetters[i].Saturation = mColorPresets[colorIndex].y;
        mGemsHSVSetters[i].Value = mColorPresets[colorIndex].z;
      }
    }

    /// <summary>
    /// Shows the aura and inside decor configured for the power type at the current charge. Array
    /// slots are matched to enum values by index, so at most one of each is active, and a value
    /// with no matching slot leaves all of them off. Without decor data, both fall back to the
    /// EMPTY types.
    /// </summary>
    protected void RefreshMedDecor()
    {
      var medDecor = GameBoardScreen.GameMapScreen.GetMedDecorsData().GetMedDecor((int)PowerItemType);
      var medAuraType = medDecor != null ? medDecor.GetAuraType(ChargeValue) : MedAuraType.AURA_EMPTY;
      var medDecorType = medDecor != null ? medDecor.GetInsideDecor(ChargeValue) : MedDecorType.DECOR_EMPTY;

      for (int i = 0; i < MedAuras.Length; i++)
        MedAuras[i].Visible = ((int)medAuraType == i);

      for (int i = 0; i < MedDecors.Length; i++)
        MedDecors[i].SetActive((int)medDecorType == i);
    }
	}

  /// <summary>
  /// Pairs a piece color with a count that starts at 0; ToString gives the color name, a colon and
  /// the count.
  /// </summary>
  public class ColorCountInfo
  {
    public GamePiece.MatchValueType PieceColor;
    public int Count;

    public ColorCountInfo(GamePiece.MatchValueType valueType)
    {
      PieceColor = valueType;
    }

    public override string ToString()
    {
      return PieceColor.ToString() + ":" + Count;
    }
  }

  public class RefillTurnParams //Everything else is the same as for level #0 - linear add/subtract, amount differs
  {
    public int TurnNo;
    public float CoefImportantColor;
    public float CoefCommonColor;
    public int AutoMatchPoss;          //0..100
    public int BonusValuePoss;              //0..100
    public int AutoBonusPoss;               //0..100
    public int MinimumPoss;                 //0..100
    public int AutoMatchImportantColorChance; //0..100
    public int AutoMatchCommonColorChance;    //0..100
    public int WinCond01_Percent;    //0..100
    public int WinCond02_Percent;    //0..100
    public int WinCond03_Percent;    //0..100
    public int Medallion_Percent;    //0..100

    public float MaxDink; //0.0..3.0

    /// <summary>
    /// Reads 14 consecutive fields starting at index: turn number, two color coefficients clamped
    /// to 0.1..5, ten percentages clamped to 0..100, then MaxDink clamped to 0..3.
    /// </summary>
    public RefillTurnParams(string[] items, int index)
    {
      TurnNo = items[index].ParseIntSafe();
      // The file order puts common before important, both here and again at offsets 7 and 8, which
      // is not the declaration order.
      CoefCommonColor = GetFloatValueArg(items[index + 1], 0.1f, 5f);
      CoefImportantColor = GetFloatValueArg(items[index + 2], 0.1f, 5f);
      AutoMatchPoss = GetIntValueArg(items[index + 3]);
      BonusValuePoss = GetIntValueArg(items[index + 4]);
      AutoBonusPoss = GetIntValueArg(items[index + 5]);
      MinimumPoss = GetIntValueArg(items[index + 6]);
      AutoMatchCommonColorChance = GetIntValueArg(items[index + 7]);
      AutoMatchImportantColorChance = GetIntValueArg(items[index + 8]);
      WinCond01_Percent = GetIntValueArg(items[index + 9]);
      WinCond02_Percent = GetIntValueArg(items[index + 10]);
      WinCond03_Percent = GetIntValueArg(items[index + 11]);
      Medallion_Percent = GetIntValueArg(items[index + 12]);
      MaxDink = GetFloatValueArg(items[index + 13], 0, 3);
    }

    /// <summary>
    /// Lowercases the text, cuts it at the first 'c' together with everything after it, parses it
    /// and clamps it. Example: "7.5C" becomes "7.5", and under the coefficient limits 7.5 clamps to
    /// 5.
    /// </summary>
    protected float GetFloatValueArg(string s, float minValue = 0, float maxValue = 3.0f)
    {
      s = s.ToLower();
      bool isRandom = false;
      int rndIndex = s.IndexOf('c');
      if (rndIndex > -1)
      {
        s = s.Remove(rndIndex);
        isRandom = true;
      }
      float val = s.ParseFloatSafe();
      val = Mathf.Clamp(val, minValue, maxValue);
      return val;
    }

    /// <summary>
    /// Same trimming as the float variant, with a 0..100 clamp: "150c" parses as 150 and becomes
    /// 100.
    /// </summary>
    protected int GetIntValueArg(string s, int minValue = 0, int maxValue = 100)
    {
      s = s.ToLower();
      bool isRandom = false;
      int rndIndex = s.IndexOf('c');
      if (rndIndex > -1)
      {
        s = s.Remove(rndIndex);
        isRandom = true;
      }
      int val = s.ParseIntSafe();
      val = Mathf.Clamp(val, minValue, maxValue);
      return val;
    }

    /// <summary>
    /// Shallow copy; every field is an int or a float, so the copy shares nothing with its source.
    /// </summary>
    public RefillTurnParams Copy()
    {
      return (RefillTurnParams)MemberwiseClone();
    }

    public override string ToString()
    {
      return "TURN #" + TurnNo + " AutoMatch: " + AutoMatchPoss + ", AutoBonus: " + AutoBonusPoss + ", Bonus: " + BonusValuePoss;
    }
  }
}
