/*
 * Drives the bag, the shop, tomes and the preview scenes in one of two ways and checks the printed
 * results. The first way plays command scripts through a HostRun, after SetProfile and SetShopTabs
 * have prepared its profile and data files. The second runs them in this process with
 * CommandRunner, on a scene loaded by PreviewScenes. Printed output is cut into screens by
 * Screens, and each screen is searched for the text blocks that Slot and Lot build. Saved reads
 * values back from the profile the run persisted. In-process runs share the mOutput buffer, which
 * Play clears at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The bag and the shop, tomes and the preview scenes (map, bag, end-of-level and settings
    /// windows): played through the host, or run in this process on the host's scenes where only a
    /// scene would start them.
    /// </summary>
    public class BagJobsTests : EngineTestBase
    {
        /// <summary>
        /// The trailing semicolon lets a test append its own commands straight after this prefix.
        /// </summary>
        private const string OpenMapBag = "wait 1;click StartButton;wait 4;click InventoryButton;wait 0.5;";

        /// <summary>
        /// A profile that has seen the intro, level 1's tutorial, level 2's unless level2Hints, and the
        /// map and shop tips.
        /// </summary>
        private static void SetProfile(HostRun run, int dust, string active = "111,111,111", string counts = "0,0,0",
            string stored = "", string storedCounts = "", bool bag = true, bool level2Hints = false)
        {
            // The profile is built as text, and the string arguments are pasted raw inside JSON
            // arrays, so callers pass comma-separated integers and an empty string gives an empty
            // array. For example, stored "2" with storedCounts "999" gives saveSlotsItems [2] and
            // saveSlotsCounts [999]. When level2Hints is set, the "2,1," pair is left out of
            // tutorialCompleted. The crystal count is always 7.
            string profile = "{\"dustValue\":" + dust + ",\"crystalsValue\":7,\"activeSlotsItems\":[" + active
                + "],\"activeSlotsCounts\":[" + counts + "],\"saveSlotsItems\":[" + stored + "],\"saveSlotsCounts\":[" + storedCounts
                + "],\"tutorialCompleted\":[10001,1,1,1," + (level2Hints ? string.Empty : "2,1,") + "20201,1,20202,1],\"inventoryEnabled\":"
                + (bag ? "true" : "false") + "}";
            // Must come before run.Play, since the game reads the profile only when a run starts.
            run.SaveProfile(profile);
        }

        /// <summary>
        /// A value of the saved profile; an array as "0,3,111".
        /// </summary>
        private static string Saved(HostRun run, string key)
        {
            // The profile sits inside PlayerPrefs.json as a JSON string under
            // Strings.PlayerProfile, so it is parsed twice.
            var prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(run.PersistentDir, "PlayerPrefs.json")));
            var profile = JsonDocument.Parse(prefs.RootElement.GetProperty("Strings").GetProperty("PlayerProfile").GetString());
            JsonElement value = profile.RootElement.GetProperty(key);
            // Array elements are read with GetInt32 and joined with commas, so [0,3,4] gives
            // "0,3,4". Scalars use JsonElement.ToString, so a dustValue of 120 gives "120".
            return value.ValueKind == JsonValueKind.Array ? string.Join(",", value.EnumerateArray().Select(e => e.GetInt32())) : value.ToString();
        }

        /// <summary>
        /// The data files with items.json's shop tabs moved: "13:0" puts item 13 on tab 0.
        /// </summary>
        private static void SetShopTabs(HostRun run, params string[] moves)
        {
            // The read below is unconditional, so the code relies on SetConfig producing the data
            // directory with items.json in it.
            if (!Directory.Exists(run.DataDir))
                run.SetConfig();
            string path = Path.Combine(run.DataDir, "items.json");
            string items = File.ReadAllText(path);
            foreach (string move in moves)
            {
                string[] idTab = move.Split(':');
                // The "," after the id keeps "1" from matching "13". Because "." stops at a line
                // end, an item's id and its shopTab must be on one line, and only a single-digit
                // tab is replaced. "${1}" is written with braces so that a tab digit following the
                // group number is not read as part of a group like "$10". An id with no match
                // leaves the text unchanged and raises no error.
                items = Regex.Replace(items, "(\"itemTypeId\": " + idTab[0] + ",.*\"shopTab\": )\\d", "${1}" + idTab[1]);
            }
            File.WriteAllText(path, items);
        }

        /// <summary>
        /// The printed screens (1 is the first), line ends as "\n".
        /// </summary>
        private static string[] Screens(string output)
        {
            // The leading "\n" lets a header at the very start split off too. Element 0 is
            // whatever came before the first "=== " header, which is why tests index screens from
            // 1.
            return ("\n" + output.Replace("\r", string.Empty)).Split("\n=== ");
        }

        private static string Slot(string name, string item, int count)
        {
            // A filled slot prints as this block, and an empty one as just "[name]\n". Tests
            // concatenate several of these, so each Contains also checks that the slots come in
            // that order and next to each other.
            return "[" + name + "]\nSprite: " + item + "\nCount: " + count + "\nItem: " + item + "\n";
        }

        private static string Lot(string item, string name, int count, int price)
        {
            // The Name line is printed only for a non-empty name; the preview scene's lots are
            // checked with an empty name, so they have none.
            return "Sprite: " + item + "\n" + (name.Length > 0 ? "Name: " + name + "\n" : string.Empty) + "Count: " + count + "\nPrice: " + price + "\n[Buy_" + item + "]";
        }

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so the buffer is shared only by
        /// the Play calls within one test.
        /// </summary>
        private readonly StringWriter mOutput = new StringWriter();

        /// <summary>
        /// Runs the commands in this process; returns what they printed.
        /// </summary>
        private string Play(string commands)
        {
            // Clearing first makes each call return only what its own commands printed.
            mOutput.GetStringBuilder().Clear();
            var runner = new CommandRunner(mOutput);
            // Commands are separated by ';', so a single command cannot contain one.
            foreach (string line in commands.Split(';'))
                runner.Execute(line);
            return mOutput.ToString().Replace("\r", string.Empty);
        }

        private string Preview(string name, string commands)
        {
            // The scene stays loaded after the call, so later Play or Preview calls in the same
            // test act on whatever state is then current.
            PreviewScenes.Load(name);
            return Play(commands);
        }

        [Fact]
        public void TheShopFillsEveryTabFromItemsJsonAndShowsOneTabWithItsHeader()
        {
            using (var run = new HostRun())
            {
                // Screens 1 to 6 are the starting Boosters tab, then the Share, Crystals, Foliant,
                // Items and Runes tabs, in the order the script clicks them.
                SetShopTabs(run, "13:0", "14:2", "15:5");
                SetProfile(run, 1000);
                string[] screens = Screens(run.Play(OpenMapBag + "print;click BagTabShare;print;click BagTabCrystals;print;"
                    + "click BagTabFoliant;print;click BagTabItems;print;click BagTabRunes;print"));

                Assert.Contains("BagTitle: Boosters", screens[1]);
                Assert.Contains(Lot("CLAW", "Claw", 3, 60), screens[1]);
                Assert.Contains(Lot("VERTICAL_LIGHTNING", "Vertical lightning", 3, 90), screens[1]);
                // The Boosters tab shows five storage slots along with its lots.
                Assert.Equal(5, Regex.Matches(screens[1], @"\[BoostersSlot\d\]").Count);
                Assert.Contains("BagTitle: Акции\n", screens[2]);
                Assert.Contains(Lot("MEDALLION_RUNE", "Rune medallion", 1, 400), screens[2]);
                Assert.DoesNotContain("Buy_CLAW", screens[2]);
                Assert.Contains("BagTitle: Crystals\n", screens[3]);
                Assert.Contains(Lot("MEDALLION_FOREST", "Forest medallion", 1, 300), screens[3]);
                Assert.Contains("BagTitle: Фолианты\n", screens[4]);
                Assert.Contains(Lot("HIGHT_FOLIANT", "Great tome", 1, 1000), screens[4]);
                Assert.Contains("BagTitle: Items\n", screens[5]);
                Assert.Contains(Lot("MEDALLION_FIREFLY", "Firefly medallion", 1, 300), screens[5]);
                Assert.Contains("BagTitle: Бонусные руны\n", screens[6]);
                Assert.Contains(Lot("MEDALLION_FORCE", "Force medallion", 1, 500), screens[6]);
                // Only the shown tab's lots.
                Assert.Equal(new[] { 7, 1, 1, 3, 3, 1 }, screens.Skip(1).Select(screen => Regex.Matches(screen, @"\[Buy_").Count));
                // The host must have reported no errors during the whole run.
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void BuyingChargesDustEquipsOrStoresAndIsRefusedWithoutDustOrOnAFullStack()
        {
            using (var run = new HostRun())
            {
                SetShopTabs(run, "13:0", "14:2", "15:5");
                // A full stack (999) of gold claws in storage.
                SetProfile(run, 2000, stored: "2", storedCounts: "999");
                string[] screens = Screens(run.Play(OpenMapBag + "click Buy_CLAW;print;click BuyConfirmButton;"
                    + "click Buy_CLAW;click BuyConfirmButton;click Buy_GOLD_CLAW;click BuyConfirmButton;click Buy_TORNADO;click BuyConfirmButton;"
                    + "click Buy_LIGHTNING;click BuyConfirmButton;click Buy_VERTICAL_LIGHTNING;click BuyConfirmButton;print;"
                    + "click BagTabItems;click Buy_MEDALLION_FIREFLY;click BuyConfirmButton;click Buy_MEDALLION_LIZARD;click BuyConfirmButton;"
                    + "click Buy_MEDALLION_BUTTON;click BuyConfirmButton;click BagTabRunes;click Buy_MEDALLION_FORCE;click BuyConfirmButton;"
                    + "click Buy_MEDALLION_FORCE;click BuyConfirmButton;print;click BagTabItems;print;click BagCloseButton;print"));

                // The first print is taken before confirming, so it shows the purchase window's
                // name, description and cost for CLAW.
                Assert.Contains("Sprite: CLAW\nBuyItemName: Claw\nBuyItemDesc: Claw\nBuyItemCost: 60\n[BuyConfirmButton]", screens[1]);
                // 2000 - 60 - 60 - 150 - 120 - 90: the full stack was not charged.
                Assert.Contains("DustValueText: 1520\n", screens[2]);
                Assert.Contains("BagDust: 1520\n", screens[2]);
                // The second CLAW stacks onto the first (3 + 3 = 6), and TORNADO and LIGHTNING
                // fill the two free equip slots. With the row then full, VERTICAL_LIGHTNING goes
                // to storage, and the refused GOLD_CLAW leaves the stack at 999.
                Assert.Contains(Slot("EquipBooster1", "CLAW", 6) + Slot("EquipBooster2", "TORNADO", 3) + Slot("EquipBooster3", "LIGHTNING", 3), screens[2]);
                Assert.Contains(Slot("BoostersSlot1", "GOLD_CLAW", 999) + Slot("BoostersSlot2", "VERTICAL_LIGHTNING", 3), screens[2]);
                // The rune goes to its equip slot; the second is refused: 120 dust left.
                Assert.Contains(Slot("EquipRune1", "MEDALLION_FORCE", 1), screens[3]);
                Assert.Contains("FloatingText(Clone): Not enough dust", screens[3]);
                Assert.Contains("BagDust: 120\n", screens[3]);
                Assert.Contains(Slot("ItemsSlot1", "MEDALLION_LIZARD", 1) + Slot("ItemsSlot2", "MEDALLION_BUTTON", 1) + "[ItemsSlot3]\n", screens[4]);
                Assert.Contains(Slot("EquipItem", "MEDALLION_FIREFLY", 1), screens[4]);
                Assert.DoesNotContain("BagTitle", screens[5]);
                Assert.Equal("120", Saved(run, "dustValue"));
                // The saved arrays mirror screen 2: three equip entries with counts 6, 3 and 3,
                // and two storage entries with counts 999 and 3.
                Assert.Equal("0,3,4", Saved(run, "activeSlotsItems"));
                Assert.Equal("6,3,3", Saved(run, "activeSlotsCounts"));
                Assert.Equal("2,6", Saved(run, "saveSlotsItems"));
                Assert.Equal("999,3", Saved(run, "saveSlotsCounts"));
                Assert.Equal("10,11,12", Saved(run, "itemsTabItemTypes"));
                // The next start restores the items tab.
                string restored = run.Play(OpenMapBag + "click BagTabItems;print").Replace("\r", string.Empty);
                Assert.Contains(Slot("ItemsSlot1", "MEDALLION_LIZARD", 1) + Slot("ItemsSlot2", "MEDALLION_BUTTON", 1), restored);
                Assert.Contains(Slot("EquipItem", "MEDALLION_FIREFLY", 1), restored);

                // Nine lots on the items tab: the ninth purchase takes a slot past the seven of the row.
                SetShopTabs(run, "7:4", "8:4", "9:4", "13:4", "14:4", "15:4");
                SetProfile(run, 10000);
                // The ids are cast to ItemType, so each enum name must match the suffix of a Buy_
                // button.
                string buys = string.Concat(new[] { 10, 11, 12, 13, 14, 15, 7, 8, 9 }.Select(
                    id => "click Buy_" + (ItemType)id + ";click BuyConfirmButton;"));
                // Quitting with the bag open saves its slots. Back on the tab, the row shows that slot
                // once, and a drag swaps only the two slots it joins.
                screens = Screens(run.Play(OpenMapBag + "click BagTabItems;" + buys + "click BagTabBoosters;click BagTabItems;print;"
                    + "drag ItemsSlot2 ItemsSlot1;print"));
                // Switching to Boosters and back re-reads the row, which must still hold the
                // eighth storage slot and the equipped FIREFLY medallion.
                Assert.Contains(Slot("ItemsSlot8", "HIGHT_FOLIANT", 1) + Slot("EquipItem", "MEDALLION_FIREFLY", 1), screens[1]);
                Assert.Contains(Slot("ItemsSlot1", "MEDALLION_BUTTON", 1) + Slot("ItemsSlot2", "MEDALLION_LIZARD", 1), screens[2]);
                Assert.Contains(Slot("ItemsSlot8", "HIGHT_FOLIANT", 1) + Slot("EquipItem", "MEDALLION_FIREFLY", 1), screens[2]);
                // Compared with "10,11,12" earlier, only the second and third entries have
                // swapped, matching the two slots that the drag joined.
                Assert.Equal("10,12,11,13,14,15,7,8,9", Saved(run, "itemsTabItemTypes"));

                // Level 2's hint moves the stored lightning into the middle slot: the gold claws close
                // up the row, and a booster bought then goes to the free slot and leaves them be.
                SetProfile(run, 1000, "0,3,111", "3,3,0", "4,2", "3,5", level2Hints: true);
                // The second argument starts the run on level 002 rather than the map, so the bag
                // is reached through the board's BagButton.
                screens = Screens(run.Play("wait 6;click Booster2;wait 2;click \"Tile [2:2]\";wait 3;drag \"Tile [1:0]\" \"Tile [2:0]\";wait 4;"
                    + "click BagButton;wait 2;print;click Buy_VERTICAL_LIGHTNING;click BuyConfirmButton;click BagTabItems;click BagTabBoosters;print;"
                    + "click BagCloseButton", "/Levels/002.json"));
                // The profile put LIGHTNING (4) and GOLD_CLAW (2) in storage. After the hint, only
                // the gold claws remain there and they sit in the first slot.
                Assert.Contains(Slot("BoostersSlot1", "GOLD_CLAW", 5) + "[BoostersSlot2]\n", screens[1]);
                Assert.Contains(Slot("EquipBooster2", "LIGHTNING", 2) + "[EquipBooster3]\n", screens[1]);
                Assert.Contains(Slot("BoostersSlot1", "GOLD_CLAW", 5) + "[BoostersSlot2]\n", screens[2]);
                // The booster bought here fills the empty EquipBooster3, and storage is not
                // touched.
                Assert.Contains(Slot("EquipBooster3", "VERTICAL_LIGHTNING", 3), screens[2]);
                // After the hint, the saved storage list holds a single entry.
                Assert.Equal("2", Saved(run, "saveSlotsItems"));
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void DoubleTapAndDragMoveBoostersAndTheSlotsAreSavedAndRestored()
        {
            using (var run = new HostRun())
            {
                // Equip slots start as CLAW 3, TORNADO 3 and an empty third slot; storage holds
                // GOLD_CLAW 5 and VERTICAL_LIGHTNING 4. Dust is 0, so nothing here is bought.
                SetProfile(run, 0, "0,3,111", "3,3,0", "2,6", "5,4");
                string[] screens = Screens(run.Play(OpenMapBag + "click BoostersSlot1;click BoostersSlot1;print;"
                    + "click BoostersSlot1;click BoostersSlot1;print;drag EquipBooster1 EquipBooster3;drag BoostersSlot1 EquipBooster2;"
                    + "drag EquipBooster1 BoostersSlot2;drag BoostersSlot1 BoostersSlot2;drag BoostersSlot1 EquipRune1;drag BoostersSlot2 EquipItem;print;"
                    + "click BagCloseButton"));

                // The double tap equips into the free slot, then shifts the full row.
                Assert.Contains(Slot("BoostersSlot1", "VERTICAL_LIGHTNING", 4) + "[BoostersSlot2]\n", screens[1]);
                // The first double tap moves GOLD_CLAW into the empty EquipBooster3, and
                // VERTICAL_LIGHTNING moves up into BoostersSlot1.
                Assert.Contains(Slot("EquipBooster1", "CLAW", 3) + Slot("EquipBooster2", "TORNADO", 3) + Slot("EquipBooster3", "GOLD_CLAW", 5), screens[1]);
                Assert.Contains(Slot("BoostersSlot1", "GOLD_CLAW", 5) + "[BoostersSlot2]\n", screens[2]);
                // With the row full, the second double tap puts VERTICAL_LIGHTNING first and
                // shifts CLAW and TORNADO right. GOLD_CLAW drops off the end and back into
                // BoostersSlot1.
                Assert.Contains(Slot("EquipBooster1", "VERTICAL_LIGHTNING", 4) + Slot("EquipBooster2", "CLAW", 3) + Slot("EquipBooster3", "TORNADO", 3), screens[2]);
                // Drags: equip with equip, storage with equip, equip into an empty storage slot, storage with storage;
                // the rune and item equip rows show on their own tabs only, out of a booster's reach.
                string moved = Slot("BoostersSlot1", "TORNADO", 3) + Slot("BoostersSlot2", "CLAW", 3) + "[BoostersSlot3]\n";
                string equipped = "[EquipBooster1]\n" + Slot("EquipBooster2", "GOLD_CLAW", 5) + Slot("EquipBooster3", "VERTICAL_LIGHTNING", 4);
                Assert.Contains(moved, screens[3]);
                Assert.Contains(equipped, screens[3]);
                Assert.DoesNotContain("[EquipRune1]", screens[3]);
                // The emptied EquipBooster1 is saved as the same 111 entry, with count 0, that the
                // default profile uses for its slots.
                Assert.Equal("111,2,6", Saved(run, "activeSlotsItems"));
                Assert.Equal("0,5,4", Saved(run, "activeSlotsCounts"));
                Assert.Equal("3,0", Saved(run, "saveSlotsItems"));
                Assert.Equal("3,3", Saved(run, "saveSlotsCounts"));

                // The restored run prints the same blocks as before, so both storage and equip
                // slots came back from the profile.
                string restored = run.Play(OpenMapBag + "print").Replace("\r", string.Empty);
                Assert.Contains(moved, restored);
                Assert.Contains(equipped, restored);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void ACooldownCountsDownInItsSlotAndClearsAtZero()
        {
            // Three boosters fill the equip row, so the fourth, GOLD_CLAW, lands in BoostersSlot1;
            // the cooldown is then set on that slot.
            Preview("OuterToInventoryScript", "click BagTabBoosters;click Buy_CLAW;click BuyConfirmButton;click Buy_TORNADO;click BuyConfirmButton;"
                + "click Buy_LIGHTNING;click BuyConfirmButton;click Buy_GOLD_CLAW;click BuyConfirmButton");
            // Slot index 0 of the BOOSTERS tab is BoostersSlot1. The value 2 prints as "00:02" and
            // drops by one after each "wait 1".
            GameObject.Find("Bag").GetComponent<MysteryInventory>().SetItemCooldown(MysteryInventory.ShopTabType.BOOSTERS, 0, 2);

            // The first print comes half a wait in, so it still shows 00:02. Two more waits bring
            // it to zero, and the CooldownTime line then disappears from the slot.
            string[] screens = Screens(Play("wait 0.5;print;wait 1;print;wait 1;print"));
            Assert.Contains("[BoostersSlot1]\nSprite: GOLD_CLAW\nCount: 1\nCooldownTime: 00:02\nItem: GOLD_CLAW", screens[1]);
            Assert.Contains("[BoostersSlot1]\nSprite: GOLD_CLAW\nCount: 1\nCooldownTime: 00:01\nItem: GOLD_CLAW", screens[2]);
            Assert.Contains(Slot("BoostersSlot1", "GOLD_CLAW", 1), screens[3]);
            Assert.DoesNotContain("CooldownTime", screens[3]);
        }

        [Fact]
        public void TheBagOpensFromTheMapAndTheBoardOnlyWhereAllowedAndClosingRefreshesTheBoosters()
        {
            using (var run = new HostRun())
            {
                // The data files are written first, because the level file is edited further down.
                run.SetConfig();
                // With inventoryEnabled false, the map has no InventoryButton and the board has no
                // boosters, yet the board's BagButton still opens the bag.
                SetProfile(run, 1000, bag: false);
                string[] screens = Screens(run.Play("wait 1;click StartButton;wait 4;print;click PlayButton;wait 8;print;click BagButton;wait 0.5;print;"
                    + "click Buy_CLAW;click BuyConfirmButton;click BagCloseButton;wait 0.5;print"));
                Assert.Contains("LevelTitle: Level 1", screens[1]);
                Assert.DoesNotContain("[InventoryButton]", screens[1]);
                Assert.DoesNotContain("[Booster1]", screens[2]);
                Assert.Contains("BagTitle: Boosters", screens[3]);
                Assert.Contains("[BagButton]", screens[4]);
                Assert.DoesNotContain("BagTitle", screens[4]);
                // Closing the bag refreshes the board, so the CLAW just bought appears as Booster1
                // with its stack of 3.
                Assert.Contains("[Booster1]\nBoosterType: CLAW\nAmount: 3\n", screens[4]);
                Assert.Equal("0,111,111", Saved(run, "activeSlotsItems"));

                // A level without the bag, a profile with it.
                string level = Path.Combine(run.DataDir, "Levels", "001.json");
                // Done as a text replace, so it needs the level file's exact "\"levelName\":
                // \"001\"," spelling; without a match the file is left unchanged.
                File.WriteAllText(level, File.ReadAllText(level).Replace("\"levelName\": \"001\",", "\"levelName\": \"001\", \"inventoryAvailable\": false,"));
                SetProfile(run, 1000);
                // Here the profile allows the bag, so it opens from the map, but the edited level
                // shows no BagButton on the board.
                screens = Screens(run.Play(OpenMapBag + "print;click BagCloseButton;print;click PlayButton;wait 8;print"));
                Assert.Contains("BagTitle: Boosters", screens[1]);
                Assert.Contains("[InventoryButton]", screens[2]);
                Assert.DoesNotContain("BagTitle", screens[2]);
                Assert.Contains("GoalMain1Type: SCORE_YELLOW", screens[3]);
                Assert.DoesNotContain("[BagButton]", screens[3]);
                Assert.Equal(string.Empty, run.Errors);
            }
        }

        [Fact]
        public void TomesRollTheirRewardsFromTheirTablesIntoTheCallbacks()
        {
            var tome = new GameObject("Tome").AddComponent<MysteryFoliant>();
            // One frame is stepped after the component is added, before the callbacks are assigned
            // and any tome is opened.
            FrameLoop.Step(FrameTime);
            var got = new List<string>();
            tome.IsAddDust = n => got.Add("dust " + n);
            tome.IsAddCrystal = n => got.Add("crystals " + n);
            tome.IsAddBooster = t => got.Add("booster " + (int)t);
            tome.IsAddForce = t => got.Add("force " + (int)t);
            // These instances, after Init, supply the tables and ranges that the rolled rewards
            // are checked against.
            var low = new LowFoliant();
            var middle = new MiddleFoliant();
            var high = new HightFoliant();
            low.Init();
            middle.Init();
            high.Init();
            // A table is a list of entries separated by ';', with each id before a '-':
            // "3-50;4-50" gives ["3","4"].
            Func<string, string[]> ids = table => table.Split(';').Select(e => e.Split('-')[0]).ToArray();
            // The minimum is inclusive and the maximum exclusive: with min 5 and max 10, 9 passes
            // and 10 fails.
            Func<string[], int, int, bool> crystals = (r, min, max) => r[0] == "crystals" && int.Parse(r[1]) >= min && int.Parse(r[1]) < max;
            var seen = new HashSet<string>();

            // Rewards are random, so each tome kind is opened 60 times in each of 3 blocks, giving
            // 180 draws per kind for the check that every branch appears.
            for (int block = 0; block < 3; block++)
            {
                tome.SetBlock(block);
                foreach (ItemType type in new[] { ItemType.LOW_FOLIANT, ItemType.MIDDLE_FOLIANT, ItemType.HIGHT_FOLIANT })
                {
                    tome.SetType(type);
                    for (int n = 0; n < 60; n++)
                    {
                        got.Clear();
                        tome.OpenFoliant();
                        // Last the dust, times the block's multiplier; the rest by the tome's kind.
                        string[] dust = got.Last().Split(' ');
                        Assert.Equal("dust", dust[0]);
                        int amount = int.Parse(dust[1]);
                        var rest = got.Take(got.Count - 1).Select(r => r.Split(' ')).ToList();
                        if (type == ItemType.LOW_FOLIANT)
                        {
                            // Assert.InRange includes both ends. The bounds are truncated by the
                            // int cast: a minimum of 100 with a multiplier of 1.5 gives 150.
                            Assert.InRange(amount, (int)(low.DustAmountMin * low.DustMultipliers[block]), (int)(low.DustAmountMax * low.DustMultipliers[block]));
                            Assert.Single(rest);
                            Assert.True(crystals(rest[0], low.CrystalAmountMin, low.CrystalAmountMax)
                                || rest[0][0] == "booster" && ids(low.Boosters[block]).Contains(rest[0][1]), string.Join("|", got));
                        }
                        else if (type == ItemType.MIDDLE_FOLIANT)
                        {
                            Assert.InRange(amount, (int)(middle.DustAmountMin * middle.DustMultipliers[block]), (int)(middle.DustAmountMax * middle.DustMultipliers[block]));
                            Assert.Equal(2, rest.Count);
                            Assert.True(crystals(rest[0], middle.CrystalAmountMin, middle.CrystalAmountMax), string.Join("|", got));
                            Assert.True(crystals(rest[1], middle.Crystal2AddAmountMin, middle.Crystal2AddAmountMax)
                                || rest[1][0] == "booster" && ids(middle.Boosters[block]).Contains(rest[1][1])
                                || rest[1][0] == "force" && ids(middle.Forces[block]).Contains(rest[1][1]), string.Join("|", got));
                        }
                        else
                        {
                            Assert.InRange(amount, (int)(high.DustAmountMin * high.DustMultipliers[block]), (int)(high.DustAmountMax * high.DustMultipliers[block]));
                            Assert.Equal(3, rest.Count);
                            Assert.True(crystals(rest[0], high.CrystalAmountMin, high.CrystalAmountMax), string.Join("|", got));
                            Assert.True(crystals(rest[1], high.Crystal2AddAmountMin, high.Crystal2AddAmountMax)
                                || rest[1][0] == "booster" && ids(high.MidBoosters[block] + ";" + high.StrongBoosters[block]).Contains(rest[1][1]), string.Join("|", got));
                            Assert.True(rest[2][0] == "force" && ids(high.Forces1[block] + ";" + high.Forces2[block]).Contains(rest[2][1]), string.Join("|", got));
                        }
                        // The key keeps the kind and the reward categories in order, for example
                        // "MIDDLE_FOLIANT crystals,force".
                        seen.Add(type + " " + string.Join(",", rest.Select(r => r[0])));
                    }
                }
            }

            // Every branch came up.
            Assert.Equal(new[] { "HIGHT_FOLIANT crystals,booster,force", "HIGHT_FOLIANT crystals,crystals,force", "LOW_FOLIANT booster", "LOW_FOLIANT crystals",
                "MIDDLE_FOLIANT crystals,booster", "MIDDLE_FOLIANT crystals,crystals", "MIDDLE_FOLIANT crystals,force" }, seen.OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void ThePreviewScriptsFillTheirWindows()
        {
            var errors = new List<string>();
            // Collects error and exception log messages while the previews run, so that any scene
            // error fails the test.
            Application.LogCallback onLog = (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    errors.Add(message);
            };
            Application.logMessageReceived += onLog;
            try
            {
                foreach (string name in new[] { "OuterToWin", "OuterToLose" })
                {
                    string screen = Preview(name, "print");
                    // Cuts the "OuterTo" prefix, leaving "Win" or "Lose", which are the prefixes
                    // of the printed title labels.
                    string prefix = name.Substring(7);
                    Assert.Contains(prefix + "Title: Level ", screen);
                    // In these previews no label whose name contains "Left" is printed at all.
                    Assert.DoesNotContain("Left", screen);
                    Assert.Contains("CenterNotDoneMark: not done\nCenterCount: 15/20\nRune: SCORE_YELLOW\n", screen);
                    Assert.Contains("RightNotDoneMark: not done\nRightCount: 20/30\nRune: FIREFLY_BLUE\n", screen);
                }

                string settings = Preview("OuterToSettingsInGame", "print");
                Assert.Contains("SettingsLevelText: Level 23\nLeftDoneMark: done\nCenterDoneMark: done\nRightNotDoneMark: not done\nCenterBackground: done\n", settings);
                Assert.DoesNotContain("SettingsBlockText", settings);

                string[] bag = Screens(Preview("OuterToInventoryScript", "click BagTabBoosters;print;click Buy_CLAW;click BuyConfirmButton;print"));
                foreach (string item in new[] { "CLAW", "SILVER_CLAW", "GOLD_CLAW", "TORNADO", "LIGHTNING", "HORIZONTAL_LIGHTNING", "VERTICAL_LIGHTNING" })
                    Assert.Contains(Lot(item, string.Empty, 1, 10), bag[1]);
                Assert.Contains(Slot("EquipBooster1", "CLAW", 1), bag[2]);

                // The avatar's own location first: no walk, and the map still takes the next one.
                string[] maps = Screens(Preview("OuterScript", "wait 1;print;click Location1;wait 1;click Location3;wait 6;print"));
                string map = maps[1];
                for (int id = 1; id <= 10; id++)
                    Assert.Contains("Location" + id + "Label: Location " + id + " STATE_01\n", map);
                Assert.Contains("AvatarLabel: at Location 1\n", map);
                Assert.Contains("RoundElement1Label: Level 1 OPEN ★☆☆\n", map);
                Assert.Contains("RoundElement3Label: Level 3 OPEN ★★★\n", map);
                Assert.Contains("RoundElement4Label: Level 4 NEW ☆☆☆\n", map);
                Assert.Contains("RoundElement8Label: Level 8 LOCK ☆☆☆\n", map);
                Assert.Contains("LevelTitle: Level 4\n", map);
                // The walk arrives: the ring opens again.
                Assert.Contains("AvatarLabel: at Location 3\n", maps[2]);
                Assert.Contains("[RoundMenuButton]\n", maps[2]);
            }
            finally
            {
                // Unsubscribing in finally stops the handler from outliving the test even when an
                // assertion throws.
                Application.logMessageReceived -= onLog;
            }
            // Checked after the finally block, so the test fails on logged errors only once all
            // the window checks have passed.
            Assert.Empty(errors);
        }
    }
}
