using UnityEngine;

/// <summary>
/// An empty class; it declares no members, so nothing is stored or referenced through it.
/// </summary>
public class TutorialEnums
{
}
