/// <summary>
/// A level's state on the map; LOCK is the default of a level nothing has opened.
/// </summary>
public enum LevelStateType
{
    LOCK = 0,
    OPEN = 1,
    NEW = 2,
    COMPLETE = 3
}
