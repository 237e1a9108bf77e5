/*
 * Builds a ResourceHolder in memory, with no asset files behind it. Create makes one
 * MysteryItemType per ItemType except NONE, each with a blank sprite named after the type. It then
 * adds one MysteryAudioClip per SfxClipType value in ascending value order, followed by the map
 * music, the board music and the walking loop, and one MysteryMultiLiteral per Literals row. The
 * clip order is what AudioManager relies on: it plays an effect by reading the clip at index
 * (int)sfx, and it finds music and the walking loop by Description. Each call builds fresh
 * instances, so code that must share resources passes one holder around, as the scenes do.
 */
using System;
using System.Collections.Generic;
using GameStaticData;
using MysteryMatch;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The ResourceHolder asset: one item type per ItemType, blank audio clips (the effects in
    /// SfxClipType order, then the music tracks and the walking loop) and the locale literals.
    /// </summary>
    public static class GameResources
    {
        /// <summary>
        /// Every "$" key the game resolves, items.json's names included: key, English, Russian.
        /// </summary>
        public static readonly string[][] Literals =
        {
            new[] { "$Boosters", "Boosters", "Самоцветы" },
            new[] { "$Items", "Items", "Предметы" },
            new[] { "$Crystals", "Crystals", "Кристаллы" },
            new[] { "$Constantly", "Constantly", "Постоянно" },
            new[] { "$DeepToForest", "Deeper into the forest", "Вглубь леса" },
            new[] { "$Dust", "Dust", "Пыль" },
            new[] { "$FinishingMove", "Finishing move", "Завершающий ход" },
            new[] { "$Firefly", "Firefly", "Светлячок" },
            new[] { "$Lizard", "Lizard", "Ящерица" },
            new[] { "$Level", "Level", "Уровень" },
            new[] { "$InventoryPanelBlocked", "The bag is not available now", "Сумка сейчас недоступна" },
            new[] { "$SettingsPanelBlocked", "Settings are not available now", "Настройки сейчас недоступны" },
            new[] { "$LoadingPhrase01", "Lighting the lanterns", "Зажигаем фонари" },
            new[] { "$LoadingPhrase02", "Waking the fireflies", "Будим светлячков" },
            new[] { "$LoadingPhrase03", "Opening the old book", "Открываем старую книгу" },
            new[] { "$LocationUnavailable", "This place is not open yet", "Это место ещё закрыто" },
            new[] { "$StarsNeeded", "Stars needed", "Нужно звёзд" },
            new[] { "$NewLocationAvailable", "A new place is open", "Открыто новое место" },
            new[] { "$NotEnoughDust", "Not enough dust", "Не хватает пыли" },
            new[] { "$MedEffectStillRunning", "The medallion is still working", "Медальон ещё действует" },
            new[] { "$MedallionActivated", "Medallion activated", "Медальон активирован" },
            new[] { "$MedallionBlocked", "The medallion is blocked", "Медальон заблокирован" },
            new[] { "$MedallionCharged", "Medallion charged", "Медальон заряжен" },
            new[] { "$MedallionNotCharged", "The medallion is not charged", "Медальон не заряжен" },
            new[] { "$Claw", "Claw", "Коготь" },
            new[] { "$SilverClaw", "Silver claw", "Серебряный коготь" },
            new[] { "$GoldClaw", "Gold claw", "Золотой коготь" },
            new[] { "$Tornado", "Tornado", "Смерч" },
            new[] { "$Lightning", "Lightning", "Молния" },
            new[] { "$HorizontalLightning", "Horizontal lightning", "Горизонтальная молния" },
            new[] { "$VerticalLightning", "Vertical lightning", "Вертикальная молния" },
            new[] { "$LowFoliant", "Small tome", "Малый фолиант" },
            new[] { "$MiddleFoliant", "Tome", "Фолиант" },
            new[] { "$HighFoliant", "Great tome", "Большой фолиант" },
            new[] { "$MedallionFirefly", "Firefly medallion", "Медальон светлячков" },
            new[] { "$MedallionLizard", "Lizard medallion", "Медальон ящериц" },
            new[] { "$MedallionButton", "Button medallion", "Медальон пуговиц" },
            new[] { "$MedallionRune", "Rune medallion", "Медальон рун" },
            new[] { "$MedallionForest", "Forest medallion", "Лесной медальон" },
            new[] { "$MedallionForce", "Force medallion", "Медальон силы" },
        };

        public static ResourceHolder Create()
        {
            var holder = ScriptableObject.CreateInstance<ResourceHolder>();

            var items = new List<MysteryItemType>();
            foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
            {
                // NONE gets no item, so ItemTypes has one entry fewer than the enum has values. An
                // index into it need not equal an ItemType value; match items by ItemTypeId
                // instead.
                if (type == ItemType.NONE)
                    continue;
                var item = ScriptableObject.CreateInstance<MysteryItemType>();
                item.name = type.ToString();
                item.ItemTypeId = type;
                item.ItemTypeName = type.ToString();
                // The sprite has no texture; only its name carries the type.
                item.InventorySprite = new Sprite { name = type.ToString() };
                items.Add(item);
            }
            holder.ItemTypes = items.ToArray();

            var clips = new List<MysteryAudioClip>();
            // Effects go first, in the ascending value order Enum.GetValues returns, because
            // PlaySoundOnce reads clips[(int)sfx]. A clip inserted before them, or a change of
            // order, would make effects play the wrong clip or none.
            foreach (SfxClipType sfx in Enum.GetValues(typeof(SfxClipType)))
                clips.Add(Clip(sfx.ToString(), 0.5f));
            // Music and the walking loop are looked up by Description, so only their place after
            // the effects matters. The lengths 60 and 1 are in seconds.
            clips.Add(Clip(MusicTrack.MUSIC_MAP.ToString(), 60f));
            clips.Add(Clip(MusicTrack.MUSIC_BOARD.ToString(), 60f));
            clips.Add(Clip(AudioManager.WALKING_LOOP, 1f));
            holder.AudioClips = clips.ToArray();

            var literals = new List<MysteryMultiLiteral>();
            foreach (string[] row in Literals)
            {
                var literal = ScriptableObject.CreateInstance<MysteryMultiLiteral>();
                literal.LiteralName = row[0];
                // Values[0] is the English text and Values[1] the Russian, following the column
                // order of Literals. A row with fewer than three strings throws
                // IndexOutOfRangeException here.
                literal.Values = new[] { row[1], row[2] };
                literals.Add(literal);
            }
            holder.MultiLiterals = literals.ToArray();
            return holder;
        }

        /// <summary>
        /// Wraps a blank AudioClip of the given length in seconds. The description becomes both the
        /// clip's name and the Description that AudioManager.FindClip compares against.
        /// </summary>
        private static MysteryAudioClip Clip(string description, float length)
        {
            var clip = ScriptableObject.CreateInstance<MysteryAudioClip>();
            clip.Description = description;
            clip.ClipFile = new AudioClip { name = description, length = length };
            return clip;
        }
    }
}
