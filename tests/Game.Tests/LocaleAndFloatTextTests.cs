/*
 * Tests drive two UI services through scenes built in code. One is locale lookup, which rewrites a
 * label holding a literal key whenever the language changes. The other is a floating-text manager,
 * which queues messages per channel and recycles their objects through a pool. Each test registers
 * a scene builder, loads it and steps one frame so the components start, then checks state after
 * further frames or calls.
 */
using GameGeneral.Managers;
using GameStaticData;
using ToolBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene components on the stand-in engine: built in code, activated as a scene load does, run by the frame loop.
    /// </summary>
    public class LocaleAndFloatTextTests : EngineTestBase
    {
        [Fact]
        public void LocaleItemShowsTheLiteralAndFollowsTheLanguage()
        {
            var literal = ScriptableObject.CreateInstance<MysteryMultiLiteral>();
            literal.LiteralName = "$Dust";
            // Values hold one entry per language; the second entry is what the Russian locale
            // shows.
            literal.Values = new[] { "Dust", "Пыль" };
            var englishOnly = ScriptableObject.CreateInstance<MysteryMultiLiteral>();
            englishOnly.LiteralName = "$Level";
            // With a single value there is no Russian entry, so under Russian this key resolves to
            // NULL_LITERAL rather than falling back to the English text.
            englishOnly.Values = new[] { "Level" };
            var holder = ScriptableObject.CreateInstance<ResourceHolder>();
            holder.MultiLiterals = new[] { literal, englishOnly };

            Text label = null;
            SceneManager.RegisterScene("Test", () =>
            {
                // Lookups draw only on the holder's MultiLiterals.
                new GameObject("LocaleManager").AddComponent<LocaleManager>().ResourceHolder = holder;
                var labelGo = new GameObject("Label", typeof(RectTransform));
                label = labelGo.AddComponent<Text>();
                // The label starts out holding the key itself, and LocaleItem replaces it with the
                // resolved value.
                label.text = "$Dust";
                labelGo.AddComponent<LocaleItem>();
            });
            SceneManager.LoadScene("Test");
            // By the end of this single frame the key has already been swapped for its English
            // value.
            FrameLoop.Step(FrameTime);

            Assert.Equal("Dust", label.text);
            LocaleManager.Instance.SetLocale(MuiLanguage.ML_RUSSIAN);
            Assert.Equal("Пыль", label.text);
            Assert.Equal("NULL_LITERAL", LocaleManager.Instance.Resolve("$Level"));
            // A key with no entry at all gives the same marker as a missing translation.
            Assert.Equal("NULL_LITERAL", LocaleManager.Instance.Resolve("$Unknown"));
            LocaleManager.Instance.SetLocale(MuiLanguage.ML_ENGLISH);
            Assert.Equal("Dust", label.text);

            // A destroyed label is left out of the next switch.
            Object.Destroy(label.gameObject);
            // Destroy is deferred until the frame ends, so this step removes the label before the
            // language switch.
            FrameLoop.Step(FrameTime);
            LocaleManager.Instance.SetLocale(MuiLanguage.ML_RUSSIAN);
            // The text keeps its English value because no live item remains to update it.
            Assert.Equal("Dust", label.text);
        }

        [Fact]
        public void FloatingTextsShowOneAfterAnotherAndReturnToThePool()
        {
            FloatingTextManager manager = null;
            GameObject channelParent = null;
            GameObject canvas = null;
            SceneManager.RegisterScene("Test", () =>
            {
                // ResourceManager's transform is where finished texts are parked, as the end of
                // the test checks.
                new GameObject("ResourceManager").AddComponent<ResourceManager>();
                canvas = new GameObject("Canvas", typeof(RectTransform));
                canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 480);
                channelParent = new GameObject("FloatingTexts", typeof(RectTransform));
                channelParent.transform.SetParent(canvas.transform);

                var prefabs = new GameObject("Prefabs");
                // The template sits under an inactive parent, so it never shows or runs itself.
                prefabs.SetActive(false);
                var prefab = new GameObject("FloatingText", typeof(RectTransform));
                prefab.transform.SetParent(prefabs.transform);
                var message = prefab.AddComponent<FloatingTextMessage>();
                message.TextObject = prefab.AddComponent<Text>();
                message.OutlineObject = prefab.AddComponent<Outline>();

                manager = new GameObject("FloatingTextManager").AddComponent<FloatingTextManager>();
                manager.FloatingTextPrefab = prefab;
                manager.FloatingTextParent = channelParent;
            });
            SceneManager.LoadScene("Test");
            FrameLoop.Step(FrameTime);

            manager.AddTextMessage(FloatChannelType.CHANNEL_GENERAL, "first", FloatMessageType.FM_GREEN, 1.0f);
            // While the first text holds the general channel, this one waits, so only one text is
            // under the channel parent.
            manager.AddTextMessage(FloatChannelType.CHANNEL_GENERAL, "second", FloatMessageType.FM_RED, 1.0f, 0.5f, 0.25f);

            Text[] shown = channelParent.GetComponentsInChildren<Text>();
            Assert.Single(shown);
            Text first = shown[0];
            Assert.Equal("first", first.text);
            // FM_GREEN maps to this fixed colour.
            Assert.Equal((Color)new Color32(0x9C, 0xEF, 0xA2, 0xFF), first.color);

            // The channel frees itself after 0.25 s: the second text goes to the canvas at its fraction.
            Wait(0.3f);
            // The second text is the last child added to the canvas.
            Text second = canvas.transform.GetChild(canvas.transform.childCount - 1).GetComponent<Text>();
            Assert.Equal("second", second.text);
            // It starts at (400, 120) and is already flying up.
            Assert.Equal(400f, second.rectTransform.anchoredPosition.x);
            // The start point is the fractions scaled by the 800 × 480 canvas: 0.5 × 800 = 400 and
            // 0.25 × 480 = 120.
            Assert.InRange(second.rectTransform.anchoredPosition.y, 120f, 125f);

            // Move (1 s) and fade (0.2 s) done: the first text is back in the pool, inactive.
            Wait(0.6f);
            // At 0.9 s the first text is still visible, since its 1 s move plus 0.2 s fade last
            // until 1.2 s.
            Assert.True(first.gameObject.activeSelf);
            Wait(0.45f);
            // At 1.35 s both phases are over.
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(ResourceManager.Instance.transform, first.transform.parent);

            manager.AddTextMessage(FloatChannelType.CHANNEL_GENERAL, "third", FloatMessageType.FM_YELLOW, 1.0f);
            // The pooled object is reused rather than a new one being made, so the same Text
            // instance is back under the channel parent.
            Assert.Same(first, channelParent.GetComponentInChildren<Text>());
            Assert.Equal("third", first.text);
        }
    }
}
