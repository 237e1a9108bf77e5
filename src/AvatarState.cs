/// <summary>
/// Where the map avatar stands: the 1-based location id.
/// </summary>
public class AvatarState
{
    public int LocationId = 1;
}
