using UnityEngine;

namespace MysteryMatch
{
    /// <summary>
    /// Fits the main camera to the board, whose tiles stand one world unit apart from the origin.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Centres the camera on a width x height board and sizes it to hold every tile with
        /// camScale tiles of room around it.
        /// </summary>
        public void SetupCameraForBoard(int width, int height, float camScale)
        {
            Camera cam = Camera.main;
            cam.transform.position = new Vector3((width - 1) / 2f, (height - 1) / 2f, cam.transform.position.z);
            cam.orthographicSize = Mathf.Max(height, width / cam.aspect) / 2f + camScale;
        }
    }
}
