namespace MysteryGeneral
{
    /// <summary>
    /// Level goals as the level files number them. 0 is "no goal" under all its names. Colour goals
    /// are 2 plus the gem value, fireflies 9 plus it, lizards 16 plus it, cleared buttons 29 plus it.
    /// </summary>
    public enum WinConditionType
    {
        NONE = 0,
        WIN_NONE = NONE,
        WIN_CONDITION_NONE = NONE,
        DISABLED = NONE,

        SCORE_DUST = 1,
        SCORE_LIMIT = SCORE_DUST,

        SCORE_YELLOW = 2,
        SCORE_BLUE = 3,
        SCORE_VIOLET = 4,
        SCORE_GREEN = 5,
        SCORE_RED = 6,
        SCORE_CYAN = 7,
        SCORE_PINK = 8,
        COLOR_PIECES_BASE = SCORE_YELLOW,
        COLOR_PIECES_CYAN = SCORE_CYAN,

        FIREFLY_YELLOW = 9,
        FIREFLY_BLUE = 10,
        FIREFLY_VIOLET = 11,
        FIREFLY_GREEN = 12,
        FIREFLY_RED = 13,
        FIREFLY_CYAN = 14,
        FIREFLY_PINK = 15,
        FIREFLIES_ON_COLOR_BASE = FIREFLY_YELLOW,
        FIREFLIES_ON_COLOR_CYAN = FIREFLY_CYAN,

        LIZARD_YELLOW = 16,
        LIZARD_BLUE = 17,
        LIZARD_VIOLET = 18,
        LIZARD_GREEN = 19,
        LIZARD_RED = 20,
        LIZARD_CYAN = 21,
        LIZARD_PINK = 22,
        LIZARDS_ON_COLOR_BASE = LIZARD_YELLOW,
        LIZARDS_ON_COLOR_CYAN = LIZARD_CYAN,

        FIREFLIES_TOTAL = 23,
        LIZARDS_TOTAL = 24,
        BUTTONS_TOTAL = 25,
        BUTTONS_REMOVE_PENALTY = 26,
        REMOVE_BLOCKERS = 27,
        CLEAR_PIECES = 28,

        BUTTON_YELLOW = 29,
        BUTTON_BLUE = 30,
        BUTTON_VIOLET = 31,
        BUTTON_GREEN = 32,
        BUTTON_RED = 33,
        BUTTON_CYAN = 34,
        BUTTON_PINK = 35,
        BUTTONS_ON_CLEAR_BASE = BUTTON_YELLOW,
        BUTTONS_ON_CLEAR_CYAN = BUTTON_CYAN,

        FOREST_PASS_TOTAL = 36
    }
}
