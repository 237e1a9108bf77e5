/// <summary>
/// Item kinds. The values are saved in the profile and used in items.json: boosters are 0..6 and
/// index the booster prefabs, tomes and medallions follow, NONE marks an empty slot.
/// </summary>
public enum ItemType
{
    CLAW = 0,
    SILVER_CLAW = 1,
    GOLD_CLAW = 2,
    TORNADO = 3,
    LIGHTNING = 4,
    HORIZONTAL_LIGHTNING = 5,
    VERTICAL_LIGHTNING = 6,

    LOW_FOLIANT = 7,
    MIDDLE_FOLIANT = 8,
    HIGHT_FOLIANT = 9,

    MEDALLION_FIREFLY = 10,
    MEDALLION_LIZARD = 11,
    MEDALLION_BUTTON = 12,
    MEDALLION_RUNE = 13,
    MEDALLION_FOREST = 14,
    MEDALLION_FORCE = 15,

    NONE = 111
}
