using UnityEngine;

/// <summary>
/// A countdown in seconds that keeps fractions and stops at zero. StopTimer is true until a time
/// is set; the owner clears or sets it as it runs the countdown.
/// </summary>
public class GameTime
{
    public bool StopTimer = true;

    protected float mSeconds;

    public int Minute { get { return GetTimeInSeconds() / 60; } }

    public int Second { get { return GetTimeInSeconds() % 60; } }

    public void SetTimeInSeconds(int seconds)
    {
        mSeconds = Mathf.Max(0, seconds);
        StopTimer = false;
    }

    /// <summary>
    /// Whole seconds left, counting a started second as whole.
    /// </summary>
    public int GetTimeInSeconds()
    {
        return Mathf.CeilToInt(mSeconds);
    }

    public void SubstractTime(float seconds)
    {
        mSeconds = Mathf.Max(0f, mSeconds - seconds);
    }

    /// <summary>
    /// "MM:SS", or "HH:MM:SS" with showHours.
    /// </summary>
    public string FormattedTime(bool showHours)
    {
        int total = GetTimeInSeconds();
        if (showHours)
        {
            return string.Format("{0:00}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
        }
        return string.Format("{0:00}:{1:00}", total / 60, total % 60);
    }
}
