/*
 * Settings window that keeps sound and music mute flags and swaps each toggle's sprite to match.
 * The public toggles also play a click sound and raise an optional callback. The Silent variants
 * change only the state and sprite. Subclasses reuse CloseWindow.
 */
using UnityEngine.UI;
using UnityEngine;
using MysteryMatch;

public class MysterySettings : MonoBehaviour {
  public delegate void OnSettingButtonClicked ();

  public GameObject MyGO;

  public Image SoundI;
  public Image MusicI;

  /// <summary>
  /// Index 0 is shown when muted and index 1 when not, so each array needs at least two sprites.
  /// </summary>
  public Sprite[] OnOffSoundS;
  public Sprite[] OnOffMusicS;

  /// <summary>
  /// Both flags start false, so sound and music begin unmuted until a toggle runs.
  /// </summary>
  protected bool IsSoundMute;
  protected bool IsMusicMute;

  /// <summary>
  /// Raised after the flag and sprite have already changed, so a handler can read SFXMixerActive
  /// for the new state.
  /// </summary>
  public OnSettingButtonClicked OnChangeSFXStateClick;
  public OnSettingButtonClicked OnChangeMusicStateClick;

  public bool SFXMixerActive {
    get {
      return !this.IsSoundMute;
    }
  }

  public bool MusicMixerActive {
    get {
      return !this.IsMusicMute;
    }
  }

  public void CloseWindow() {
    this.MyGO.SetActive(false);
    AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
  }

  /// <summary>
  /// Unlike ChangeSoundToggle, this plays no click and raises no callback.
  /// </summary>
  public void ChangeSoundToggleSilent() {
    this.IsSoundMute = !this.IsSoundMute;
    if (this.IsSoundMute) {
      this.SoundI.sprite = this.OnOffSoundS[0];
    }
    else {
      this.SoundI.sprite = this.OnOffSoundS[1];
    }
  }

  public void ChangeSoundToggle() {
    this.IsSoundMute = !this.IsSoundMute;
    if (this.IsSoundMute) {
      this.SoundI.sprite = this.OnOffSoundS[0];
    }
    else {
      this.SoundI.sprite = this.OnOffSoundS[1];
    }
    AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
    if (this.OnChangeSFXStateClick != null) {
      this.OnChangeSFXStateClick();
    }
  }

  public void ChangeMusicToggleSilent() {
    this.IsMusicMute = !this.IsMusicMute;
    if (this.IsMusicMute) {
      this.MusicI.sprite = this.OnOffMusicS[0];
    }
    else {
      this.MusicI.sprite = this.OnOffMusicS[1];
    }
  }

  public void ChangeMusicToggle() {
    this.IsMusicMute = !this.IsMusicMute;
    if (this.IsMusicMute) {
      this.MusicI.sprite = this.OnOffMusicS[0];
    }
    else {
      this.MusicI.sprite = this.OnOffMusicS[1];
    }
    AudioManager.Instance().PlaySoundOnce(SfxClipType.SFX_CLICK);
    if (this.OnChangeMusicStateClick != null) {
      this.OnChangeMusicStateClick();
    }
  }
}
