/*
 * Activates one of the AsppectRatios objects according to the main camera's width-to-height ratio,
 * once in Awake, and then deactivates its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class ChangerFieldTrafaret : MonoBehaviour
{
    public GameObject[] AsppectRatios;

    void Awake()
    {
        // Thresholds are checked from widest down and the first match wins, so an aspect of 1.78
        // activates index 3; array index order does not follow ratio order, and below 1.25 nothing
        // is activated.
        if (Camera.main.aspect >= 2.33f)
            AsppectRatios[7].SetActive(true);
        else if (Camera.main.aspect >= 1.99f)
            AsppectRatios[6].SetActive(true);
        else if (Camera.main.aspect >= 1.7f)
            AsppectRatios[3].SetActive(true);
        else if (Camera.main.aspect >= 1.59f)
            AsppectRatios[4].SetActive(true);
        else if (Camera.main.aspect >= 1.55f)
            AsppectRatios[5].SetActive(true);
        else if (Camera.main.aspect >= 1.49f)
            AsppectRatios[2].SetActive(true);
        else if (Camera.main.aspect >= 1.33f)
            AsppectRatios[1].SetActive(true);
        else if (Camera.main.aspect >= 1.25f)
            AsppectRatios[0].SetActive(true);

        this.gameObject.SetActive(false);
    }
}
