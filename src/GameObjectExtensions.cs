/*
 * Adds HasComponent<T>(), which is true when GetComponent<T>() finds a component of that type.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static bool HasComponent<T>(this GameObject go) where T : Component
    {
        return go.GetComponent<T>() != null;
    }
}
