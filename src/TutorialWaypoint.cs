/*
 * Serializable wrapper around one array of Transforms named Waypoints.
 */
using UnityEngine;

[System.Serializable]
public class TutorialWaypoint {

    public Transform[] Waypoints;

}
