using GameGeneral.Managers;
using MysteryMatch;
using UnityEngine;

/// <summary>
/// Settings panel actions. Each plays the click sound first.
/// </summary>
public class MainSettings : MysterySettings
{	
    public OnSettingButtonClicked OnResetProfileButtonClick;
	public OnSettingButtonClicked OnOpenLevelsButtonClick;

	/// <summary>
	/// The reset-profile and open-all-levels buttons; the screen that owns the popup answers
	/// through the delegates.
	/// </summary>
	public void ResetProfile()
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		if (OnResetProfileButtonClick != null)
			OnResetProfileButtonClick();
	}

	public void OpenLevels()
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		if (OnOpenLevelsButtonClick != null)
			OnOpenLevelsButtonClick();
	}

	/// <summary>
	/// Application.Quit ends the player build. In the Unity editor it has no effect.
	/// </summary>
	public void ExitInGame()
    {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		Application.Quit();
    }

    /// <summary>
    /// FAQ, RateGame and AboutGame only play the click sound.
    /// </summary>
    public void FAQ()
    {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
	}

    public void RateGame()
    {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
	}

    public void AboutGame()
	{
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
	}

    /// <summary>
    /// The language buttons switch the locale; every registered LocaleItem follows.
    /// </summary>
    public void ChangeLanguageToRu()
    {
        AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
        LocaleManager.Instance.SetLocale(MuiLanguage.ML_RUSSIAN);
	}

    public void ChangeLanguageToEn()
    {
		AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
		LocaleManager.Instance.SetLocale(MuiLanguage.ML_ENGLISH);
	}

}
