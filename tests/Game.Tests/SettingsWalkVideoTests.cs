using System.Collections.Generic;
using Gui;
using MysteryMatch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class SettingsWalkVideoTests : EngineTestBase
    {
        private static T BuildScene<T>(System.Func<T> build)
        {
            T result = default(T);
            SceneManager.RegisterScene("Test", () => result = build());
            SceneManager.LoadScene("Test");
            FrameLoop.Step(FrameTime);
            return result;
        }

        [Fact]
        public void SettingsTogglesFlipStateAndSpriteAndCallBackOncePerPlayerToggle()
        {
            Sprite muted = new Sprite(), unmuted = new Sprite();
            MysterySettings settings = BuildScene(() =>
            {
                var go = new GameObject("Settings");
                var s = go.AddComponent<MysterySettings>();
                s.MyGO = go;
                s.SoundI = new GameObject("Sound").AddComponent<Image>();
                s.MusicI = new GameObject("Music").AddComponent<Image>();
                s.OnOffSoundS = new[] { muted, unmuted };
                s.OnOffMusicS = new[] { muted, unmuted };
                return s;
            });
            int sfxCalls = 0, musicCalls = 0;
            settings.OnChangeSFXStateClick += () => sfxCalls++;
            settings.OnChangeMusicStateClick += () => musicCalls++;

            settings.ChangeSoundToggle();
            Assert.False(settings.SFXMixerActive);
            Assert.Same(muted, settings.SoundI.sprite);
            Assert.Equal(1, sfxCalls);

            settings.ChangeSoundToggleSilent();
            Assert.True(settings.SFXMixerActive);
            Assert.Same(unmuted, settings.SoundI.sprite);
            Assert.Equal(1, sfxCalls);

            settings.ChangeMusicToggle();
            settings.ChangeMusicToggle();
            Assert.True(settings.MusicMixerActive);
            Assert.Same(unmuted, settings.MusicI.sprite);
            Assert.Equal(2, musicCalls);
            Assert.Equal(1, sfxCalls);

            // The sound state reaches AudioManager the way the screens pass it on.
            AudioManager.Instance().SetSFXMixerState(false);
            Assert.False(AudioManager.Instance().SfxEnabled);
        }

        [Fact]
        public void AvatarWalksTheWaypointsAndReportsEachAndTheEnd()
        {
            GirlMovement girl = BuildScene(() => new GameObject("Girl").AddComponent<GirlMovement>());
            var reached = new List<int>();
            int completed = 0;
            girl.OnWaypointChange += n => reached.Add(n);
            girl.OnMoveComplete += () => completed++;

            girl.Speed = 3f;
            girl.transform.position = new Vector3(-1, 0, 0);
            girl.InitMove(new[] { new Vector3(1, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0) }, GirlMoveType.MOVE_BY_SPEED);
            Wait(0.5f);
            Assert.Empty(reached);

            // 6 units at 3 units a second.
            Wait(1.2f);
            Assert.Equal(new[] { 1, 2 }, reached);
            Wait(0.5f);
            Assert.Equal(new[] { 1, 2, 3 }, reached);
            Assert.Equal(1, completed);
            Assert.True(Vector3.Distance(girl.transform.position, new Vector3(3, 2, 0)) < 0.1f);

            Wait(1.0f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void QueuedClipPlaysThroughAndUnknownClipEndsAtOnce()
        {
            VideoPlayer player = BuildScene(() => new GameObject("Video").AddComponent<VideoPlayer>());
            var clip = new VideoClip { name = "b01", length = 2.0 };
            var launcher = new VideoClipLauncher(1.0f, player, new[] { clip }, AudioManager.Instance().VideoClipSource);
            int ended = 0;
            launcher.OnPlayerEnd += () => ended++;

            launcher.AddClipToQueue("b01");
            launcher.AddClipToQueue("missing");
            launcher.PlayClipsFromQueue();
            Assert.Same(clip, player.clip);
            Assert.True(player.isPlaying);
            Wait(1.5f);
            Assert.Equal(0, ended);
            Wait(0.6f);
            Assert.Equal(1, ended);
            Assert.False(player.enabled);

            launcher.PlayClipsFromQueue();
            Assert.Equal(2, ended);
            Assert.True(launcher.IsQueueEmpty);
        }

        [Fact]
        public void CounterCountsToTheNewValueInSteps()
        {
            Text text = BuildScene(() =>
            {
                var go = new GameObject("Dust", typeof(RectTransform));
                var t = go.AddComponent<Text>();
                go.AddComponent<CounterValueChanger>();
                return t;
            });
            Assert.Equal("0", text.text);

            text.GetComponent<CounterValueChanger>().SetNewValue(600);
            FrameLoop.Step(FrameTime);
            Assert.Equal("10", text.text);
            Wait(1.0f);
            Assert.Equal("310", text.text);
            Wait(1.0f);
            Assert.Equal("600", text.text);

            text.GetComponent<CounterValueChanger>().SetNewValue(590);
            Wait(0.5f);
            Assert.Equal("590", text.text);
        }
    }
}
