using UnityEngine;

/// <summary>
/// An empty class; it declares no members, so nothing is stored or referenced through it.
/// </summary>
public class TutorialEnums
{
}

/// <summary>
/// Where a tutorial runs. TUTORIAL_ON_LEVEL is another name of the in-game kind.
/// </summary>
public enum TutorialType
{
    TUTORIAL_IN_GAME = 0,
    TUTORIAL_ON_LEVEL = TUTORIAL_IN_GAME,
    TUTORIAL_IN_MAP = 1,
    TUTORIAL_IN_SHOP = 2
}

/// <summary>
/// What starts a map or shop tutorial.
/// </summary>
public enum TutorialMapShopType
{
    NONE = 0,
    AFTER_LEVEL_COMPLETE = 1,
    AFTER_BLOCK_COMPLETE = 2,
    AFTER_MOVIE_COMPLETE = 3,
    AFTER_INSHOP_COMPLETE = 4
}

/// <summary>
/// The player's action a hint waits for; NONE means the hint waits for none.
/// </summary>
public enum TutorialActionType
{
    NONE = 0,
    GEM_MATCH_MOVE = 1,
    BOOSTER_SELECT_CLAW = 2,
    BOOSTER_SELECT_LIGHTNING = 3,
    BOOSTER_SELECT_LIGHTNING_HORZ = 4,
    BOOSTER_SELECT_LIGHTNING_VERT = 5,
    BOOSTER_SELECT_TORNADO = 6,
    MEDALLION_ACTIVATION = 7,
    OPEN_INVENTORY = 8,
    BOOSTER_APPLY_CLAW = 9,
    BOOSTER_APPLY_LIGHTNING = 10,
    BOOSTER_APPLY_LIGHTNING_HORZ = 11,
    BOOSTER_APPLY_LIGHTNING_VERT = 12,
    BOOSTER_APPLY_TORNADO = 13,
    BONUS_SELECT = 14,
    BONUS_MATCH = 15,
    BONUS_APPLY = 16
}

/// <summary>
/// Stencil kinds; every value but NONE indexes the scene's stencils.
/// </summary>
public enum TrafaretType
{
    FIELD = 0,
    MEDALION = 1,
    BUSTER_UP = 2,
    BUSTER_MIDDLE = 3,
    BUSTER_DOWN = 4,
    NONE = 5
}

/// <summary>
/// Where a tooltip stands; NONE (a dialog) is the default.
/// </summary>
public enum TypeTooltipPosition
{
    NONE = 0,
    LEFT_UP_CORNER = 1,
    MIDDLE_UP = 2,
    RIGHT_UP_CORNER = 3,
    LEFT_MIDDLE = 4,
    CENTER = 5,
    RIGHT_MIDDLE = 6,
    LEFT_DOWN_CORNER = 7,
    MIDDLE_DOWN = 8,
    RIGHT_DOWN_CORNER = 9
}

public enum TextPositionType
{
    LEFT = 0,
    CENTER = 1,
    RIGHT = 2
}

/// <summary>
/// The speaking avatar; the value indexes the avatar sprites.
/// </summary>
public enum TutorialAvatarType
{
    DOLL = 0,
    GIRL = 1
}

public enum DialogToTrafaretType
{
    NONE = 0,
    MEDALLION = 1,
    STAY_IN_BAG = 2
}

/// <summary>
/// Board cells: the letter is the column (X), the digit the row (Y + 1); the value is X * 11 + Y.
/// </summary>
public enum CellType
{
    A1 = 0, A2 = 1, A3 = 2, A4 = 3, A5 = 4, A6 = 5, A7 = 6, A8 = 7, A9 = 8, A10 = 9, A11 = 10,
    B1 = 11, B2 = 12, B3 = 13, B4 = 14, B5 = 15, B6 = 16, B7 = 17, B8 = 18, B9 = 19, B10 = 20, B11 = 21,
    C1 = 22, C2 = 23, C3 = 24, C4 = 25, C5 = 26, C6 = 27, C7 = 28, C8 = 29, C9 = 30, C10 = 31, C11 = 32,
    D1 = 33, D2 = 34, D3 = 35, D4 = 36, D5 = 37, D6 = 38, D7 = 39, D8 = 40, D9 = 41, D10 = 42, D11 = 43,
    E1 = 44, E2 = 45, E3 = 46, E4 = 47, E5 = 48, E6 = 49, E7 = 50, E8 = 51, E9 = 52, E10 = 53, E11 = 54,
    F1 = 55, F2 = 56, F3 = 57, F4 = 58, F5 = 59, F6 = 60, F7 = 61, F8 = 62, F9 = 63, F10 = 64, F11 = 65,
    G1 = 66, G2 = 67, G3 = 68, G4 = 69, G5 = 70, G6 = 71, G7 = 72, G8 = 73, G9 = 74, G10 = 75, G11 = 76,
    H1 = 77, H2 = 78, H3 = 79, H4 = 80, H5 = 81, H6 = 82, H7 = 83, H8 = 84, H9 = 85, H10 = 86, H11 = 87,
    I1 = 88, I2 = 89, I3 = 90, I4 = 91, I5 = 92, I6 = 93, I7 = 94, I8 = 95, I9 = 96, I10 = 97, I11 = 98,
    J1 = 99, J2 = 100, J3 = 101, J4 = 102, J5 = 103, J6 = 104, J7 = 105, J8 = 106, J9 = 107, J10 = 108, J11 = 109,
    K1 = 110, K2 = 111, K3 = 112, K4 = 113, K5 = 114, K6 = 115, K7 = 116, K8 = 117, K9 = 118, K10 = 119, K11 = 120,
    NONE = 121
}
