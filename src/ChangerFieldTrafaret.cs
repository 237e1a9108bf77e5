using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class ChangerFieldTrafaret : MonoBehaviour
{
    public GameObject[] AsppectRatios;

    /// <summary>
    /// Thresholds are checked from widest down, so the first match wins; frame indices are not in
    /// threshold order. Aspects below 1.25 enable no frame. The object disables itself afterward,
    /// so this runs once.
    /// </summary>
    void Awake()
    {
        if (Camera.main.aspect >= (float)(2.33))
            AsppectRatios[7].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.99))
            AsppectRatios[6].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.7))
            AsppectRatios[3].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.59))
            AsppectRatios[4].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.55))
            AsppectRatios[5].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.49))
            AsppectRatios[2].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.33))
            AsppectRatios[1].SetActive(true);
        else if (Camera.main.aspect >= (float)(1.25))
            AsppectRatios[0].SetActive(true);

        this.gameObject.SetActive(false);
    }
}
