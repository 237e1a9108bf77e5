using UnityEngine;

/// <summary>
/// Hue, saturation and value for the sprite on this object, kept in its material's "_Hue",
/// "_Saturation" and "_Value" properties.
/// </summary>
public class MaterialBlockHSVSetter : MonoBehaviour
{
    protected float mHue;
    protected float mSaturation = 1f;
    protected float mValue = 1f;

    public float Hue
    {
        get { return mHue; }
        set { mHue = value; Apply("_Hue", value); }
    }

    public float Saturation
    {
        get { return mSaturation; }
        set { mSaturation = value; Apply("_Saturation", value); }
    }

    public float Value
    {
        get { return mValue; }
        set { mValue = value; Apply("_Value", value); }
    }

    protected void Apply(string property, float value)
    {
        Renderer r = GetComponent<Renderer>();
        if (r != null)
        {
            r.material.SetFloat(property, value);
        }
    }
}
