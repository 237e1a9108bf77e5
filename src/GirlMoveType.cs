/// <summary>
/// How GirlMovement paces a walk: a fixed time per waypoint or a fixed speed.
/// </summary>
public enum GirlMoveType
{
    MOVE_BY_TIME = 0,
    MOVE_BY_SPEED = 1
}
