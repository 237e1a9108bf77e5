/*
 * Holds one level's map record: location and level ids, name, star progress, state type, block
 * slot and medallion settings, with ProgressState values 0 to 3.
 */
using UnityEngine;

//Класс для инициализации уровней на блоках
public class MapLevelInfo
{
    public int LocationId;
    public int LevelId;
    public string LevelName;
    public ProgressState LevelState;
    public LevelStateType StateType;
    public bool Avaliable;

    public int BlockNo;

    public int DefaultMedallionType;
    public int[] AllowedMedallions;

    public enum ProgressState
    {
        ZERO_STAR, ONE_STAR, TWO_STARS, THREE_STARS
    }
}
