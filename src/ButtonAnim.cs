using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a sprite sequence on an Image, one frame every FrameTime seconds, then raises
/// OnAnimComplete with the type it was started with.
/// </summary>
public class ButtonAnim : MonoBehaviour
{
    public float FrameTime = 0.05f;

    public event Action<int> OnAnimComplete;

    public void ChangeImagesWithTime(int type, Image img, Sprite[] frames)
    {
        StartCoroutine(PlayFrames(type, img, frames));
    }

    protected IEnumerator PlayFrames(int type, Image img, Sprite[] frames)
    {
        if (frames != null)
        {
            foreach (Sprite frame in frames)
            {
                img.sprite = frame;
                yield return new WaitForSeconds(FrameTime);
            }
        }

        if (OnAnimComplete != null)
        {
            OnAnimComplete(type);
        }
    }
}
