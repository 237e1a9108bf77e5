using UnityEngine.UI;

/// <summary>
/// The outline the windows put on their goal texts.
/// </summary>
public class CustomOutline : Outline
{
}
