/*
 * Receives animated values. Each Apply call writes one channel to this object's local transform,
 * to the alpha of ActiveSR's colour, or to the HSV setter. AssignOnce guards only position,
 * rotation and scale; alpha and HSV are written on every call.
 */
using UnityEngine;

/// <summary>
/// Receives the values an AnimSource animates and writes them to this object. With AssignOnce a
/// value is taken only the first time until ResetAssignOnceFlags.
/// </summary>
public class AnimTarget : MonoBehaviour
{
    public string TargetId = string.Empty;

    public bool RecvPosition;
    public bool RecvRotation;
    public bool RecvScale;
    public bool RecvColorAlpha;
    public bool RecvColorHue;
    public bool RecvColorSaturation;
    public bool RecvColorValue;

    public bool AssignOnce;

    public SpriteRenderer ActiveSR;
    public MaterialBlockHSVSetter HSVSetter;

    /// <summary>
    /// These are set on every apply, even while AssignOnce is off. Switching AssignOnce on
    /// afterwards therefore blocks those channels until ResetAssignOnceFlags runs.
    /// </summary>
    protected bool mPositionAssigned;
    protected bool mRotationAssigned;
    protected bool mScaleAssigned;

    public void ApplyPosition(Vector3 position)
    {
        if (AssignOnce && mPositionAssigned)
            return;
        transform.localPosition = position;
        mPositionAssigned = true;
    }

    public void ApplyRotation(Vector3 eulerAngles)
    {
        if (AssignOnce && mRotationAssigned)
            return;
        transform.localEulerAngles = eulerAngles;
        mRotationAssigned = true;
    }

    public void ApplyScale(Vector3 scale)
    {
        if (AssignOnce && mScaleAssigned)
            return;
        transform.localScale = scale;
        mScaleAssigned = true;
    }

    public void ApplyColorAlpha(float alpha)
    {
        // Color is a struct, so the copy is changed and then written back. ActiveSR must be
        // assigned.
        Color c = ActiveSR.color;
        c.a = alpha;
        ActiveSR.color = c;
    }

    public void ApplyColorHue(float hue)
    {
        // The HSV channels need HSVSetter to be assigned.
        HSVSetter.Hue = hue;
    }

    public void ApplyColorSaturation(float saturation)
    {
        HSVSetter.Saturation = saturation;
    }

    public void ApplyColorValue(float value)
    {
        HSVSetter.Value = value;
    }

    public void ResetAssignOnceFlags()
    {
        mPositionAssigned = false;
        mRotationAssigned = false;
        mScaleAssigned = false;
    }
}
