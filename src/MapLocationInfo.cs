/*
 * Drives the look of one map location by fading groups of sprites in and out and switching their
 * animators on or off. On Awake it finds the MysteryMapPanel on the object tagged Map. It then
 * walks each assigned GameObject and its Above partner and collects every SpriteRenderer and
 * Animator into one list per pair: twelve image lists and twelve animator lists, three modes for
 * each of four states. CurrentLocationState picks which of the four sets any call touches, and
 * CurrentLocationMode records which mode is shown. Callers set the state with ChangeLocationState,
 * then show or hide a mode through ActivateStateMode, DiactivateStateMode, InitStateMode and the
 * Diactivate helpers. Fades are DOTween colour tweens over MysteryMap.ChangeStateDuration, and the
 * IsNotNeedStartDiactivateState flags and IsNotSelectedStayActive exempt some sets from some
 * fades.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MapLocationInfo : MonoBehaviour
{
    /// <summary>
    /// Selects which of the four numbered sets every show, hide and check call acts on.
    /// </summary>
    public LocationState CurrentLocationState;
    /// <summary>
    /// The starting value only records the mode; it does not show or hide any sprite by itself.
    /// </summary>
    public LocationMode CurrentLocationMode = LocationMode.NOT_SELECTED;

    public string LocationName;

    /// <summary>
    /// Passed to MysteryMap.UpdateLocation by ActivateLevels, together with this component.
    /// </summary>
    public int LocationId;

    public float HorScrollBarValue;
    public float VerScrollBarValue;

    public RectTransform StartPoint;

    /// <summary>
    /// When true, DiactivateStateMode, DiactivateNotSelected and DiactivateNotSelectedToMap leave
    /// the NotSelected set alone, and DiactivateStateMode keeps the current mode rather than
    /// falling back to NOT_SELECTED.
    /// </summary>
    public bool IsNotSelectedStayActive = false;

    /// <summary>
    /// Per-state exemptions, numbered like LocationState. When the current state's flag is true,
    /// that state's sets skip the fade-out in DiactivateImageInState, the animator shutdown in
    /// DiactivateAnimsInState and the fade-in when SELECTED is chosen. DiactivateImageInNotSelected
    /// ignores these flags.
    /// </summary>
    public bool IsNotNeedStartDiactivateState_1 = false;
    public bool IsNotNeedStartDiactivateState_2 = false;
    public bool IsNotNeedStartDiactivateState_3 = false;
    public bool IsNotNeedStartDiactivateState_4 = false;

    /// <summary>
    /// Each state has a base object and an Above object per mode. In Awake both trees, with all
    /// their descendants, are merged into one image list and one animator list, and either object
    /// may be left empty.
    /// </summary>
    [Space(10)]
    [Header("Состояние 1")]

    public GameObject State_1_NotSelected;
    public GameObject State_1_Selected;
    public GameObject State_1_Active;

    /// <summary>
    /// Merged with the matching base object; its subtree is collected after the base subtree.
    /// </summary>
    public GameObject State_Above_1_NotSelected;
    public GameObject State_Above_1_Selected;
    public GameObject State_Above_1_Active;

    [Header("Состояние 2")]

    public GameObject State_2_NotSelected;
    public GameObject State_2_Selected;
    public GameObject State_2_Active;

    public GameObject State_Above_2_NotSelected;
    public GameObject State_Above_2_Selected;
    public GameObject State_Above_2_Active;

    [Header("Состояние 3")]

    public GameObject State_3_NotSelected;
    public GameObject State_3_Selected;
    public GameObject State_3_Active;

    public GameObject State_Above_3_NotSelected;
    public GameObject State_Above_3_Selected;
    public GameObject State_Above_3_Active;

    [Header("Состояние 4")]

    public GameObject State_4_NotSelected;
    public GameObject State_4_Selected;
    public GameObject State_4_Active;

    public GameObject State_Above_4_NotSelected;
    public GameObject State_Above_4_Selected;
    public GameObject State_Above_4_Active;

    /// <summary>
    /// Found by tag in Init rather than set in the Inspector; it also supplies ChangeStateDuration
    /// for every fade.
    /// </summary>
    [HideInInspector]
    public MysteryMapPanel MysteryMap;

    /// <summary>
    /// ActivateLevels reads the BlockNo of each entry.
    /// </summary>
    [HideInInspector]
    public List<MapLevelInfo> LocationLevels = new List<MapLevelInfo>();

    #region Images Setting
    /// <summary>
    /// Fades write white RGB along with the alpha, so any tint set on a renderer becomes white once
    /// it is shown or hidden.
    /// </summary>
    private Color UNVISIBLE_COLOR = new Color(1f, 1f, 1f, 0f);
    private Color VISIBLE_COLOR = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// One list per state and mode, replaced in Awake by InitImageLists.
    /// </summary>
    private List<SpriteRenderer> State_1_Images_NotSelected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_1_Images_Selected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_1_Images_Active = new List<SpriteRenderer>();

    private List<SpriteRenderer> State_2_Images_NotSelected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_2_Images_Selected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_2_Images_Active = new List<SpriteRenderer>();

    private List<SpriteRenderer> State_3_Images_NotSelected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_3_Images_Selected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_3_Images_Active = new List<SpriteRenderer>();

    private List<SpriteRenderer> State_4_Images_NotSelected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_4_Images_Selected = new List<SpriteRenderer>();
    private List<SpriteRenderer> State_4_Images_Active = new List<SpriteRenderer>();
    #endregion

    #region Anim Setting
    /// <summary>
    /// Animators found in the same trees as the image lists, built by InitAnimLists; the Diactivate
    /// calls set their enabled flag to false.
    /// </summary>
    private List<Animator> State_1_Anim_NotSelected = new List<Animator>();
    private List<Animator> State_1_Anim_Selected = new List<Animator>();
    private List<Animator> State_1_Anim_Active = new List<Animator>();

    private List<Animator> State_2_Anim_NotSelected = new List<Animator>();
    private List<Animator> State_2_Anim_Selected = new List<Animator>();
    private List<Animator> State_2_Anim_Active = new List<Animator>();

    private List<Animator> State_3_Anim_NotSelected = new List<Animator>();
    private List<Animator> State_3_Anim_Selected = new List<Animator>();
    private List<Animator> State_3_Anim_Active = new List<Animator>();

    private List<Animator> State_4_Anim_NotSelected = new List<Animator>();
    private List<Animator> State_4_Anim_Selected = new List<Animator>();
    private List<Animator> State_4_Anim_Active = new List<Animator>();
    #endregion

    [HideInInspector]
    public bool IsEndLocation = false;

    [HideInInspector]
    public bool IsLocationSelected = false;

    #region Unity Methods
    /// <summary>
    /// Builds the lists in Awake, so they are ready before any Start method calls into this
    /// component.
    /// </summary>
    void Awake()
    {
        Init();
    }
    #endregion

    #region Methods
    /// <summary>
    /// Only stores the state; nothing drawn changes until a mode call runs. A later Diactivate call
    /// then acts on the new state's set, not on the one that was shown.
    /// </summary>
    public void ChangeLocationState(LocationState state)
    {
        CurrentLocationState = state;
    }

    /// <summary>
    /// Shows a mode for the current state. With isAllActive false, it first fades out the
    /// NotSelected set through DiactivateNotSelectedToMap. With checkMode true, it ignores mode and
    /// falls back to NOT_SELECTED, doing nothing if it is already there.
    /// </summary>
    public void ActivateStateMode(LocationMode mode, bool isAllActive, bool checkMode)
    {
        if (!isAllActive)
        {
            DiactivateNotSelectedToMap();
        }

        if (!checkMode)
        {
            CurrentLocationMode = mode;
            // DISABLED has no case, so it is stored with no sprite or animator change. SELECTED
            // goes through ChangeImageInSelected, which honours the per-state exemption flags;
            // NOT_SELECTED and ACTIVE always fade in.
            switch (CurrentLocationMode)
            {
                case LocationMode.NOT_SELECTED:
                    ChangeImageInState(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected, State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
                    break;
                case LocationMode.SELECTED:
                    ChangeImageInSelected(State_1_Images_Selected, State_2_Images_Selected, State_3_Images_Selected, State_4_Images_Selected, State_1_Anim_Selected, State_2_Anim_Selected, State_3_Anim_Selected, State_4_Anim_Selected);
                    break;
                case LocationMode.ACTIVE:
                    ChangeImageInState(State_1_Images_Active, State_2_Images_Active, State_3_Images_Active, State_4_Images_Active, State_1_Anim_Active, State_2_Anim_Active, State_3_Anim_Active, State_4_Anim_Active);
                    break;
            }
        }
        else
        {
            // Example: mode ACTIVE with checkMode true makes the mode NOT_SELECTED and fades the
            // NotSelected set in from alpha 0; the Active set is not faded out here, so its
            // sprites stay as they were.
            if(CurrentLocationMode != LocationMode.NOT_SELECTED)
            {
                CurrentLocationMode = LocationMode.NOT_SELECTED;
                switch (CurrentLocationMode)
                {
                    case LocationMode.NOT_SELECTED:
                        ChangeImageInState(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected, State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Hides the current mode's set for the current state. Then, unless isAllDiactive is true or
    /// IsNotSelectedStayActive is set, it falls back to NOT_SELECTED and fades that set back in.
    /// </summary>
    public void DiactivateStateMode(bool isAllDiactive)
    {
        switch (CurrentLocationMode)
        {
            case LocationMode.NOT_SELECTED:
                // NotSelected is hidden only when isAllDiactive is false and the stay flag is off.
                if (!isAllDiactive && !IsNotSelectedStayActive)
                {
                    DiactivateImageInNotSelected(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected);
                    DiactivateAnimsInState(State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
                }
                break;
            case LocationMode.SELECTED:
                // Images here fade out regardless of the per-state exemption flags, but the
                // animators still honour them.
                DiactivateImageInNotSelected(State_1_Images_Selected, State_2_Images_Selected, State_3_Images_Selected, State_4_Images_Selected);
                DiactivateAnimsInState(State_1_Anim_Selected, State_2_Anim_Selected, State_3_Anim_Selected, State_4_Anim_Selected);
                break;
            case LocationMode.ACTIVE:
                DiactivateImageInNotSelected(State_1_Images_Active, State_2_Images_Active, State_3_Images_Active, State_4_Images_Active);
                DiactivateAnimsInState(State_1_Anim_Active, State_2_Anim_Active, State_3_Anim_Active, State_4_Anim_Active);
                break;
        }

        // Trace with SELECTED, STATE_02 and both flags false: state-2 Selected sprites fade to
        // alpha 0 and their animators stop. ActivateStateMode with isAllActive false then fades
        // state-2 NotSelected out (unless flag 2 is set), resets it to alpha 0 and fades it in.
        if (!IsNotSelectedStayActive && isAllDiactive == false)
        {
            CurrentLocationMode = LocationMode.NOT_SELECTED;
            ActivateStateMode(CurrentLocationMode, false, false);
        }
    }

    /// <summary>
    /// Shows the current state's NotSelected set at full alpha at once, with no tween, and enables
    /// its animators; CurrentLocationMode is not changed.
    /// </summary>
    public void InitStateMode()
    {
        InitActivateState(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected, State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
    }

    /// <summary>
    /// True only when the current state's Active trees hold at least one SpriteRenderer; animators
    /// alone do not count.
    /// </summary>
    public bool IsLocationCanBeActive()
    {
        if(CurrentLocationState == LocationState.STATE_01 && State_1_Images_Active.Count > 0)
        {
            return true;
        }
        else if (CurrentLocationState == LocationState.STATE_02 && State_2_Images_Active.Count > 0)
        {
            return true;
        }
        else if (CurrentLocationState == LocationState.STATE_03 && State_3_Images_Active.Count > 0)
        {
            return true;
        }
        else if (CurrentLocationState == LocationState.STATE_04 && State_4_Images_Active.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fades out the NotSelected set and stops its animators, both honouring the per-state
    /// exemption flags; ActivateStateMode calls this before showing a new mode.
    /// </summary>
    public void DiactivateNotSelectedToMap()
    {
        if (!IsNotSelectedStayActive)
        {
            DiactivateImageInState(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected);
            DiactivateAnimsInState(State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
        }
    }

    /// <summary>
    /// Same as DiactivateNotSelectedToMap, except that the images fade out even when the state's
    /// exemption flag is set; only the animators honour it.
    /// </summary>
    public void DiactivateNotSelected()
    {
        if (!IsNotSelectedStayActive)
        {
            DiactivateImageInNotSelected(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected);
            DiactivateAnimsInState(State_1_Anim_NotSelected, State_2_Anim_NotSelected, State_3_Anim_NotSelected, State_4_Anim_NotSelected);
        }
    }

    /// <summary>
    /// Hides the Selected set for the current state. It honours the exemption flags but not
    /// IsNotSelectedStayActive, and leaves CurrentLocationMode unchanged.
    /// </summary>
    public void DiactivateSelected()
    {
        DiactivateImageInState(State_1_Images_Selected, State_2_Images_Selected, State_3_Images_Selected, State_4_Images_Selected);
        DiactivateAnimsInState(State_1_Anim_Selected, State_2_Anim_Selected, State_3_Anim_Selected, State_4_Anim_Selected);
    }

    /// <summary>
    /// Collects the distinct BlockNo values from 0 to 3 found in LocationLevels, in the order they
    /// first appear. Any other block number is ignored. For example, block numbers 1, 0, 1, 5 give
    /// the list [1, 0]. Then the map panel shows the location's levels in the level list.
    /// </summary>
    public void ActivateLevels()
    {
        List<int> blocks = new List<int>();

        for (int i = 0; i < LocationLevels.Count; i++)
        {
            if(LocationLevels[i].BlockNo == 0)
            {
                if(!blocks.Contains(LocationLevels[i].BlockNo))
                    blocks.Add(LocationLevels[i].BlockNo);
            }

            if (LocationLevels[i].BlockNo == 1)
            {
                if (!blocks.Contains(LocationLevels[i].BlockNo))
                    blocks.Add(LocationLevels[i].BlockNo);
            }

            if (LocationLevels[i].BlockNo == 2)
            {
                if (!blocks.Contains(LocationLevels[i].BlockNo))
                    blocks.Add(LocationLevels[i].BlockNo);
            }

            if (LocationLevels[i].BlockNo == 3)
            {
                if (!blocks.Contains(LocationLevels[i].BlockNo))
                    blocks.Add(LocationLevels[i].BlockNo);
            }
        }

        // MysteryMap is assigned in Awake, so this call needs the component to have woken first.
        MysteryMap.UpdateLocation(LocationId, this);
    }
    #endregion

    #region Privat Methods
    /// <summary>
    /// Used by InitStateMode: picks the lists for the current state and shows them at once; the
    /// other three states' lists are untouched.
    /// </summary>
    private void InitActivateState(List<SpriteRenderer> images_1, List<SpriteRenderer> images_2, List<SpriteRenderer> images_3, List<SpriteRenderer> images_4, List<Animator> anims_1, List<Animator> anims_2, List<Animator> anims_3, List<Animator> anims_4)
    {
        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                ActivateImages(images_1);
                ActivateAnims(anims_1);
                break;
            case LocationState.STATE_02:
                ActivateImages(images_2);
                ActivateAnims(anims_2);
                break;
            case LocationState.STATE_03:
                ActivateImages(images_3);
                ActivateAnims(anims_3);
                break;
            case LocationState.STATE_04:
                ActivateImages(images_4);
                ActivateAnims(anims_4);
                break;
        }
    }

    /// <summary>
    /// Fades in the current state's lists from alpha 0 and enables their animators, with no
    /// exemption check.
    /// </summary>
    private void ChangeImageInState(List<SpriteRenderer> images_1, List<SpriteRenderer> images_2, List<SpriteRenderer> images_3, List<SpriteRenderer> images_4, List<Animator> anims_1, List<Animator> anims_2, List<Animator> anims_3, List<Animator> anims_4)
    {
        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                ChangeImages(images_1);
                ActivateAnims(anims_1);
                break;
            case LocationState.STATE_02:
                ChangeImages(images_2);
                ActivateAnims(anims_2);
                break;
            case LocationState.STATE_03:
                ChangeImages(images_3);
                ActivateAnims(anims_3);
                break;
            case LocationState.STATE_04:
                ChangeImages(images_4);
                ActivateAnims(anims_4);
                break;
        }
    }

    /// <summary>
    /// Same as ChangeImageInState, but when the current state's flag is set it skips both the
    /// fade-in and the animators, leaving that state's Selected set as it was.
    /// </summary>
    private void ChangeImageInSelected(List<SpriteRenderer> images_1, List<SpriteRenderer> images_2, List<SpriteRenderer> images_3, List<SpriteRenderer> images_4, List<Animator> anims_1, List<Animator> anims_2, List<Animator> anims_3, List<Animator> anims_4)
    {
        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                if (!IsNotNeedStartDiactivateState_1)
                {
                    ChangeImages(images_1);
                    ActivateAnims(anims_1);
                }
                break;
            case LocationState.STATE_02:
                if (!IsNotNeedStartDiactivateState_2)
                {
                    ChangeImages(images_2);
                    ActivateAnims(anims_2);
                }
                break;
            case LocationState.STATE_03:
                if (!IsNotNeedStartDiactivateState_3)
                {
                    ChangeImages(images_3);
                    ActivateAnims(anims_3);
                }
                break;
            case LocationState.STATE_04:
                if (!IsNotNeedStartDiactivateState_4)
                {
                    ChangeImages(images_4);
                    ActivateAnims(anims_4);
                }
                break;
        }
    }

    /// <summary>
    /// Fades out only the current state's images, and skips them when that state's flag is set.
    /// </summary>
    private void DiactivateImageInState(List<SpriteRenderer> images_1, List<SpriteRenderer> images_2, List<SpriteRenderer> images_3, List<SpriteRenderer> images_4)
    {
        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                if (!IsNotNeedStartDiactivateState_1)
                {
                    DiactivateImages(images_1);
                }
                break;
            case LocationState.STATE_02:
                if (!IsNotNeedStartDiactivateState_2)
                {
                    DiactivateImages(images_2);
                }
                break;
            case LocationState.STATE_03:
                if (!IsNotNeedStartDiactivateState_3)
                {
                    DiactivateImages(images_3);
                }
                break;
            case LocationState.STATE_04:
                if (!IsNotNeedStartDiactivateState_4)
                {
                    DiactivateImages(images_4);
                }
                break;
        }

    }

    /// <summary>
    /// Stops only the current state's animators, and skips them when that state's flag is set.
    /// </summary>
    private void DiactivateAnimsInState(List<Animator> anims_1, List<Animator> anims_2, List<Animator> anims_3, List<Animator> anims_4)
    {
        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                if (!IsNotNeedStartDiactivateState_1)
                {
                    DiactivateAnims(anims_1);
                }
                break;
            case LocationState.STATE_02:
                if (!IsNotNeedStartDiactivateState_2)
                {
                    DiactivateAnims(anims_2);
                }
                break;
            case LocationState.STATE_03:
                if (!IsNotNeedStartDiactivateState_3)
                {
                    DiactivateAnims(anims_3);
                }
                break;
            case LocationState.STATE_04:
                if (!IsNotNeedStartDiactivateState_4)
                {
                    DiactivateAnims(anims_4);
                }
                break;
        }
    }

    /// <summary>
    /// Called with NotSelected, Selected or Active lists; fades out the current state's images with
    /// no exemption check.
    /// </summary>
    private void DiactivateImageInNotSelected(List<SpriteRenderer> images_1, List<SpriteRenderer> images_2, List<SpriteRenderer> images_3, List<SpriteRenderer> images_4)
    {

        switch (CurrentLocationState)
        {
            case LocationState.STATE_01:
                DiactivateImages(images_1);
                break;
            case LocationState.STATE_02:
                DiactivateImages(images_2);
                break;
            case LocationState.STATE_03:
                DiactivateImages(images_3);
                break;
            case LocationState.STATE_04:
                DiactivateImages(images_4);
                break;
        }
    }

    /// <summary>
    /// Activates each object first so a hidden one can appear, sets alpha to 0, then tweens to full
    /// white over ChangeStateDuration. A sprite that was already visible therefore restarts from
    /// transparent.
    /// </summary>
    private void ChangeImages(List<SpriteRenderer> images)
    {
        if (images.Count > 0)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].gameObject.SetActive(true);
                images[i].color = UNVISIBLE_COLOR;
                images[i].DOColor(VISIBLE_COLOR, MysteryMap.ChangeStateDuration);
            }
        }
    }

    /// <summary>
    /// Instant counterpart of ChangeImages: no tween, so it never reads MysteryMap.
    /// </summary>
    private void ActivateImages(List<SpriteRenderer> images)
    {
        if (images.Count > 0)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].gameObject.SetActive(true);
                images[i].color = VISIBLE_COLOR;
            }
        }
    }

    /// <summary>
    /// Only tweens alpha to 0; the objects stay active, so ChangeImages or ActivateImages can bring
    /// them back.
    /// </summary>
    private void DiactivateImages(List<SpriteRenderer> images)
    {
        if (images.Count > 0)
        {
            for (int i = 0; i < images.Count; i++)
            {
                images[i].DOColor(UNVISIBLE_COLOR, MysteryMap.ChangeStateDuration);
            }
        }
    }

    /// <summary>
    /// Only the Animator's enabled flag changes; its GameObject is not touched.
    /// </summary>
    private void ActivateAnims(List<Animator> anims)
    {
        if(anims.Count > 0)
        {
            for (int i = 0; i < anims.Count; i++)
            {
                anims[i].enabled = true;
            }
        }
    }

    private void DiactivateAnims(List<Animator> anims)
    {
        if (anims.Count > 0)
        {
            for (int i = 0; i < anims.Count; i++)
            {
                anims[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Called once from Init; each AddImagesInList call returns a new list, replacing the field's
    /// initial empty list.
    /// </summary>
    private void InitImageLists()
    {
        State_1_Images_NotSelected = AddImagesInList(State_1_NotSelected, State_Above_1_NotSelected);
        State_1_Images_Selected = AddImagesInList(State_1_Selected, State_Above_1_Selected);
        State_1_Images_Active = AddImagesInList(State_1_Active, State_Above_1_Active);

        State_2_Images_NotSelected = AddImagesInList(State_2_NotSelected, State_Above_2_NotSelected);
        State_2_Images_Selected = AddImagesInList(State_2_Selected, State_Above_2_Selected);
        State_2_Images_Active = AddImagesInList(State_2_Active, State_Above_2_Active);

        State_3_Images_NotSelected = AddImagesInList(State_3_NotSelected, State_Above_3_NotSelected);
        State_3_Images_Selected = AddImagesInList(State_3_Selected, State_Above_3_Selected);
        State_3_Images_Active = AddImagesInList(State_3_Active, State_Above_3_Active);

        State_4_Images_NotSelected = AddImagesInList(State_4_NotSelected, State_Above_4_NotSelected);
        State_4_Images_Selected = AddImagesInList(State_4_Selected, State_Above_4_Selected);
        State_4_Images_Active = AddImagesInList(State_4_Active, State_Above_4_Active);
    }

    private void InitAnimLists()
    {
        State_1_Anim_NotSelected = AddAnimsInList(State_1_NotSelected, State_Above_1_NotSelected);
        State_1_Anim_Selected = AddAnimsInList(State_1_Selected, State_Above_1_Selected);
        State_1_Anim_Active = AddAnimsInList(State_1_Active, State_Above_1_Active);

        State_2_Anim_NotSelected = AddAnimsInList(State_2_NotSelected, State_Above_2_NotSelected);
        State_2_Anim_Selected = AddAnimsInList(State_2_Selected, State_Above_2_Selected);
        State_2_Anim_Active = AddAnimsInList(State_2_Active, State_Above_2_Active);

        State_3_Anim_NotSelected = AddAnimsInList(State_3_NotSelected, State_Above_3_NotSelected);
        State_3_Anim_Selected = AddAnimsInList(State_3_Selected, State_Above_3_Selected);
        State_3_Anim_Active = AddAnimsInList(State_3_Active, State_Above_3_Active);

        State_4_Anim_NotSelected = AddAnimsInList(State_4_NotSelected, State_Above_4_NotSelected);
        State_4_Anim_Selected = AddAnimsInList(State_4_Selected, State_Above_4_Selected);
        State_4_Anim_Active = AddAnimsInList(State_4_Active, State_Above_4_Active);
    }

    /// <summary>
    /// Collects renderers depth-first: the base object, its descendants, then the Above object and
    /// its descendants. Inactive children are included, since GetChild walks them too. Example: a
    /// base with children A and B, Above null, where the base and B have renderers, gives [base,
    /// B]. Two null arguments give an empty list.
    /// </summary>
    private List<SpriteRenderer> AddImagesInList(GameObject goState, GameObject goStateAbove)
    {
        List<SpriteRenderer> images = new List<SpriteRenderer>();
        if (goState != null)
        {
            if (goState.GetComponent<SpriteRenderer>() != null)
            {
                images.Add(goState.GetComponent<SpriteRenderer>());
            }
            if (goState.transform.childCount != 0)
            {
                for (int i = 0; i < goState.transform.childCount; i++)
                {
                    // The recursion passes the child as base and null as Above, so each subtree is
                    // walked once.
                    images.AddRange(AddImagesInList(goState.transform.GetChild(i).gameObject, null));
                }
            }
        }

        if (goStateAbove != null)
        {
            if (goStateAbove.GetComponent<SpriteRenderer>() != null)
            {
                images.Add(goStateAbove.GetComponent<SpriteRenderer>());
            }
            if (goStateAbove.transform.childCount != 0)
            {
                for (int i = 0; i < goStateAbove.transform.childCount; i++)
                {
                    images.AddRange(AddImagesInList(null, goStateAbove.transform.GetChild(i).gameObject));
                }
            }
        }

        return images;
    }

    /// <summary>
    /// Same walk as AddImagesInList, collecting Animators instead.
    /// </summary>
    private List<Animator> AddAnimsInList(GameObject goState, GameObject goStateAbove)
    {
        List<Animator> animators = new List<Animator>();
        if (goState != null)
        {
            if (goState.GetComponent<Animator>() != null)
            {
                animators.Add(goState.GetComponent<Animator>());
            }
            if (goState.transform.childCount != 0)
            {
                for (int i = 0; i < goState.transform.childCount; i++)
                {
                    animators.AddRange(AddAnimsInList(goState.transform.GetChild(i).gameObject, null));
                }
            }
        }

        if (goStateAbove != null)
        {
            if (goStateAbove.GetComponent<Animator>() != null)
            {
                animators.Add(goStateAbove.GetComponent<Animator>());
            }
            if (goStateAbove.transform.childCount != 0)
            {
                for (int i = 0; i < goStateAbove.transform.childCount; i++)
                {
                    animators.AddRange(AddAnimsInList(null, goStateAbove.transform.GetChild(i).gameObject));
                }
            }
        }

        return animators;
    }

    /// <summary>
    /// FindWithTag only finds active objects. If none carries the Map tag, GetComponent is called
    /// on null and Awake throws before the lists are built.
    /// </summary>
    private void Init()
    {
        MysteryMap = GameObject.FindWithTag("Map").GetComponent<MysteryMapPanel>();
        // The lists are built only here, so objects added under the state trees later are not
        // picked up.
        InitImageLists();
        InitAnimLists();
    }

    /// <summary>
    /// Fades out the current state's images for all three modes at once, without touching
    /// animators, CurrentLocationMode or any flag.
    /// </summary>
    public void TestDiactivateAllImagesInState()
    {
        DiactivateImageInNotSelected(State_1_Images_NotSelected, State_2_Images_NotSelected, State_3_Images_NotSelected, State_4_Images_NotSelected);
        DiactivateImageInNotSelected(State_1_Images_Selected, State_2_Images_Selected, State_3_Images_Selected, State_4_Images_Selected);
        DiactivateImageInNotSelected(State_1_Images_Active, State_2_Images_Active, State_3_Images_Active, State_4_Images_Active);
    }
    #endregion

    #region Enums
    /// <summary>
    /// Picks one of the four numbered visual sets: STATE_01 maps to the State_1 fields, and so on.
    /// </summary>
    public enum LocationState
    {
        STATE_01,
        STATE_02,
        STATE_03,
        STATE_04
    }

    /// <summary>
    /// DISABLED has no branch in the mode switches, so setting it changes no visuals.
    /// </summary>
    public enum LocationMode
    {
        DISABLED,
        NOT_SELECTED,
        SELECTED,
        ACTIVE
    }
    #endregion
}
