/*
 * Checks the Mythic+ window, the run tracker and the refine-transfer window by building a scene,
 * clicking buttons, and reading back direct child labels, recorded packets and chat. xUnit makes a
 * fresh instance for each test, so the constructor rebuilds the scene and the views. The clock,
 * the Mythic+ switch, the dungeon list, the packet list and GameScene.Game are static, so they are
 * reset or replaced there instead. The assembly attribute keeps tests from running at the same
 * time on that shared state.
 */
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The views joined as the game client joins them: created on the game scene, shown and clicked.
    public class ViewTests
    {
        private readonly GameScene _Scene = new GameScene(4);
        private readonly MythicDialog _MythicBox;
        private readonly MythicTracker _Tracker;
        private readonly NPCRefineTransferDialog _RefineBox;
        private readonly ClientMythicRunInfo _Run;

        /// <summary>
        /// The Stone Key has three enabled dungeons: Ash Vault and Bone Halls at level 20 and Stone
        /// Tomb at 40. Sealed Crypt stays disabled because Enabled defaults to false. The Flame Key
        /// has only Flame Pit.
        /// </summary>
        public ViewTests()
        {
            ItemInfo stoneKey = new ItemInfo { ItemName = "Stone Key", Effect = ItemEffect.MythicKey };
            ItemInfo flameKey = new ItemInfo { ItemName = "Flame Key", Effect = ItemEffect.MythicKey };
            _Scene.Inventory[0] = new ClientUserItem { Info = new ItemInfo { ItemName = "Potion" } };
            _Scene.Inventory[1] = new ClientUserItem { Info = stoneKey, Level = 4 };
            _Scene.Inventory[3] = new ClientUserItem { Info = flameKey, Level = 7 };

            Globals.MythicDungeonInfoList = new DBCollection<MythicDungeonInfo>();
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 1, Name = "Stone Tomb", Enabled = true, KeyItem = stoneKey, MinimumLevel = 40 });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 2, Name = "Bone Halls", Enabled = true, KeyItem = stoneKey, MinimumLevel = 20, TimeLimitMinutes = 25 });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 3, Name = "Ash Vault", Enabled = true, KeyItem = stoneKey, MinimumLevel = 20 });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 4, Name = "Sealed Crypt", KeyItem = stoneKey });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 5, Name = "Flame Pit", Enabled = true, KeyItem = flameKey, BossPatternLevelStep = 3 });

            CEnvir.SentPackets.Clear();
            CEnvir.MythicEnabled = true;
            CEnvir.Now = new DateTime(2026, 1, 1);
            // The run's deadlines are 10, 20 and 30 minutes after the fixed start, which the
            // tracker tests count against.
            _Run = new ClientMythicRunInfo { Active = true, DungeonName = "Flame Pit", KeyLevel = 7, Deadline = CEnvir.Now.AddMinutes(30), ThreeLevelDeadline = CEnvir.Now.AddMinutes(10), TwoLevelDeadline = CEnvir.Now.AddMinutes(20), EnemyKills = 30, EnemyTotal = 120, BossKills = 1, BossTotal = 2, Deaths = 3, Affixes = "Volcanic", BossPatternTier = 2, RewardLevel = 7 };

            _MythicBox = new MythicDialog { Parent = _Scene, Visible = false };
            _Tracker = new MythicTracker { Parent = _Scene };
            _RefineBox = new NPCRefineTransferDialog { Parent = _Scene, Visible = false };
            // The window is created hidden and then shown, so the false-to-true change raises the
            // visibility hooks; the stub's setter skips them when the value does not change.
            _MythicBox.Visible = true;
        }

        /// <summary>
        /// Joins direct child labels with newlines in child order, so whole-text comparisons depend
        /// on label order.
        /// </summary>
        private static string Labels(DXControl view) => string.Join("\n", view.Controls.OfType<DXLabel>().Select(x => x.Text));

        private static void Click(DXControl view, string text, int index = 0)
        {
            view.Controls.OfType<DXButton>().Where(x => x.Label.Text == text).ElementAt(index).OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        [Fact]
        public void MythicWindowListsEnabledDungeonsOfTheKeyByLevelThenNameAndArrowsWrap()
        {
            // The key starts at 1/2. The three enabled dungeons are ordered by level and then by
            // name, so Ash Vault comes first.
            Assert.Contains("Stone Key   +4   (1/2)", Labels(_MythicBox));
            Assert.Contains("Dungeon: Ash Vault   (1/3)", Labels(_MythicBox));

            // Index 1 is the dungeon arrow. "<" from 1/3 wraps to 3/3, and two ">" clicks then go
            // 3 to 1 to 2.
            Click(_MythicBox, "<", 1);
            Assert.Contains("Dungeon: Stone Tomb   (3/3)", Labels(_MythicBox));
            Click(_MythicBox, ">", 1);
            Click(_MythicBox, ">", 1);
            Assert.Contains("Dungeon: Bone Halls   (2/3)", Labels(_MythicBox));
            Assert.Contains("Time limit: 25 minutes", Labels(_MythicBox));

            // Index 0 is the key arrow. "<" from 1/2 wraps to 2/2, and Flame Pit shows tier 2
            // because 7 divided by its step of 3 is 2.
            Click(_MythicBox, "<");
            Assert.Contains("Flame Key   +7   (2/2)", Labels(_MythicBox));
            Assert.Contains("Dungeon: Flame Pit   (1/1)", Labels(_MythicBox));
            Assert.Contains("Boss mechanics: Tier 2", Labels(_MythicBox));
            // Wrapping back to the Stone Key restarts its list at Ash Vault rather than at the
            // Bone Halls picked earlier.
            Click(_MythicBox, ">");
            Assert.Contains("Dungeon: Ash Vault   (1/3)", Labels(_MythicBox));
        }

        [Fact]
        public void StartSendsTheSelectedKeySlotAndDungeon()
        {
            Click(_MythicBox, ">", 1);
            Click(_MythicBox, "Start Mythic+");

            MythicStart packet = Assert.IsType<MythicStart>(Assert.Single(CEnvir.SentPackets));
            // KeySlot is the inventory slot of the Stone Key, and DungeonIndex is Bone Halls'
            // Index, not its position 2/3 in the list.
            Assert.Equal(1, packet.KeySlot);
            Assert.Equal(2, packet.DungeonIndex);
        }

        [Theory]
        [InlineData("disabled")]
        [InlineData("no key")]
        [InlineData("run active")]
        public void StartIsRefused(string reason)
        {
            // Each case removes one precondition after the window is already open, and no refresh
            // is called before the click.
            if (reason == "disabled") CEnvir.MythicEnabled = false;
            // Only the potion remains, and it has no MythicKey effect.
            if (reason == "no key") _Scene.Inventory[1] = _Scene.Inventory[3] = null;
            if (reason == "run active") _Scene.MythicRun = _Run;

            Click(_MythicBox, "Start Mythic+");

            Assert.Empty(CEnvir.SentPackets);
            Assert.False(_MythicBox.Controls.OfType<DXButton>().Single(x => x.Label.Text == "Start Mythic+").Enabled);
        }

        [Fact]
        public void AbandonSendsOnlyWhileARunIsActive()
        {
            // No run yet, so abandon must send nothing.
            Click(_MythicBox, "Abandon Run");
            Assert.Empty(CEnvir.SentPackets);

            _Scene.MythicRun = _Run;
            // The refresh makes the window read the run set just above.
            _MythicBox.RefreshDisplay();
            Click(_MythicBox, "Abandon Run");

            Assert.IsType<MythicAbandon>(Assert.Single(CEnvir.SentPackets));
        }

        [Fact]
        public void TrackerShowsTheRunAndHidesWithoutAnActiveOne()
        {
            _Tracker.SetRun(_Run);

            Assert.True(_Tracker.Visible);
            // Worked text: 30 of 120 enemies is 25%. Time shows 30:00 because the clock still
            // equals the start. The upgrade is +3 before the 10-minute deadline. The final boss
            // and the chest read Locked because neither flag is set.
            Assert.Equal("Flame Pit +7\nTime: 30:00\nEnemy forces: 25% (30/120)\nSub-bosses: 1/2    Final boss: Locked\nDeaths: 3\nAffixes: Volcanic   Boss mechanics: Tier 2\nCurrent key upgrade: +3    Reward level: 7\nReward chest: Locked", Labels(_Tracker));

            // Handing on an inactive run must hide the tracker.
            _Run.Active = false;
            _Tracker.SetRun(_Run);
            Assert.False(_Tracker.Visible);
        }

        /// <summary>
        /// At 15 minutes the clock is past 10 but before 20, giving +2 and 15:00 left. At 25 it is
        /// past 20 but before 30, giving +1 and 05:00. With overtime the result is -1 and the time
        /// reads OVERTIME.
        /// </summary>
        [Theory]
        [InlineData(15, false, "Current key upgrade: +2")]
        [InlineData(25, false, "Current key upgrade: +1")]
        [InlineData(35, true, "Overtime key result: -1")]
        public void TrackerKeyUpgradeFollowsTheDeadlines(int minutes, bool overtime, string upgrade)
        {
            _Tracker.SetRun(_Run);
            CEnvir.Now = CEnvir.Now.AddMinutes(minutes);
            _Run.Overtime = overtime;
            _Tracker.Process();

            Assert.Contains(upgrade, Labels(_Tracker));
            Assert.Contains(overtime ? "Time: OVERTIME" : $"Time: {30 - minutes:00}:00", Labels(_Tracker));
        }

        [Fact]
        public void TrackerCountsNoEnemiesAsDoneAndShowsTheChestStages()
        {
            // Zero enemies out of zero must count as 100%, not fail.
            _Run.EnemyKills = _Run.EnemyTotal = 0;
            _Run.ObjectivesComplete = true;
            _Tracker.SetRun(_Run);
            Assert.Contains("Enemy forces: 100% (0/0)", Labels(_Tracker));
            Assert.Contains("Final boss objective active", Labels(_Tracker));

            // The run object is changed in place and re-read by Process, without a second SetRun.
            _Run.RewardChestAvailable = true;
            _Run.RewardClaims = 1;
            _Run.RewardClaimTotal = 2;
            _Tracker.Process();
            Assert.Contains("Reward chest: 1/2 players claimed", Labels(_Tracker));
        }

        [Fact]
        public void RefineQuoteSendsBothLinkedCellsLocksThemAndClearsTheLinks()
        {
            _RefineBox.Visible = true;
            // Showing the refine window is expected to show the inventory window as well.
            Assert.True(_Scene.InventoryBox.Visible);

            _RefineBox.SourceGrid.Grid[0].Link = _Scene.InventoryBox.Grid[1];
            _RefineBox.TargetGrid.Grid[0].Link = _Scene.InventoryBox.Grid[3];
            Click(_RefineBox, "Quote");

            NPCRefineTransferPreview packet = Assert.IsType<NPCRefineTransferPreview>(Assert.Single(CEnvir.SentPackets));
            // Each link should carry count 1, the inventory grid type and the linked slot.
            Assert.Equal((1, GridType.Inventory, 1), (packet.Source.Count, packet.Source.GridType, packet.Source.Slot));
            Assert.Equal((1, GridType.Inventory, 3), (packet.Target.Count, packet.Target.GridType, packet.Target.Slot));
            // Both inventory cells should be locked and both refine links cleared after the quote.
            Assert.True(_Scene.InventoryBox.Grid[1].Locked && _Scene.InventoryBox.Grid[3].Locked);
            Assert.Null(_RefineBox.SourceGrid.Grid[0].Link);
            Assert.Null(_RefineBox.TargetGrid.Grid[0].Link);
        }

        [Fact]
        public void RefineQuoteWithOneCellEmptyGivesTheHintAndSendsNothing()
        {
            _RefineBox.Visible = true;
            // The target stays empty, so the quote should only add one hint to chat.
            _RefineBox.SourceGrid.Grid[0].Link = _Scene.InventoryBox.Grid[1];
            Click(_RefineBox, "Quote");

            Assert.Empty(CEnvir.SentPackets);
            Assert.Equal(MessageType.Hint, Assert.Single(_Scene.Chat).Type);
            Assert.False(_Scene.InventoryBox.Grid[1].Locked);
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(3, 2)]
        public void BossPatternTierIsKeyLevelPerStepOrOffWithoutStep(int step, int tier)
        {
            // Step 0 hits the guard and gives 0; step 3 gives 7 / 3 = 2.
            Assert.Equal(tier, new MythicDungeonInfo { BossPatternLevelStep = step }.GetBossPatternTier(7));
        }
    }
}
