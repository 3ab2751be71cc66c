/*
 * Runs the three views on a four-slot inventory with a fixed clock and prints what each one shows
 * and sends. Main builds the items, the dungeon list and the scene. It then walks the Mythic+
 * window, the run tracker and the refine-transfer window through scripted clicks, clock moves and
 * run updates. Each action goes through Step, which runs it and then prints the view's labels,
 * grid links, locked inventory cells, and the packets and chat lines added since the previous
 * step. Describe turns packets into readable text by reflection.
 */
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Client.UserModels;
using Library;
using Library.Network;
using Library.SystemModels;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Example
{
    // Does the game client's part for the three views: the scene and the player's data, the clock,
    // the server's run report and the player's clicks, and prints what each view shows and sends.
    internal static class Program
    {
        /// <summary>
        /// Counts of packets and chat lines already printed. Step skips that many, so each step
        /// shows only what it added.
        /// </summary>
        private static int _SentCount, _ChatCount;

        private static void Main()
        {
            ItemInfo stoneKey = new ItemInfo { ItemName = "Stone Key", Effect = ItemEffect.MythicKey };
            ItemInfo flameKey = new ItemInfo { ItemName = "Flame Key", Effect = ItemEffect.MythicKey };

            // Slot 0 holds a potion that is not a key, slot 2 stays empty, and slots 1 and 3 hold
            // keys at levels 4 and 7. The constructor also makes this scene GameScene.Game, which
            // Step reads.
            GameScene scene = new GameScene(4);
            scene.Inventory[0] = new ClientUserItem { Info = new ItemInfo { ItemName = "Sun Potion" } };
            scene.Inventory[1] = new ClientUserItem { Info = stoneKey, Level = 4 };
            scene.Inventory[3] = new ClientUserItem { Info = flameKey, Level = 7 };
            scene.GroupBox.Members.AddRange(new[] { "Ayla", "Borin" });

            // Sealed Crypt is disabled, so the Stone Key should offer Bone Halls (level 20) and
            // then Stone Tomb (level 40), the order by minimum level that the tests expect.
            Globals.MythicDungeonInfoList = new DBCollection<MythicDungeonInfo>();
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 1, Name = "Stone Tomb", Enabled = true, KeyItem = stoneKey, MinimumLevel = 40, TimeLimitMinutes = 30, HealthPerKeyLevel = 8, DamagePerKeyLevel = 5, DefencePerKeyLevel = 3, AffixesEnabled = true, ScaleRewards = true, RewardItemCount = 2, ThreeLevelTimePercent = 60, TwoLevelTimePercent = 80 });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 2, Name = "Bone Halls", Enabled = true, KeyItem = stoneKey, MinimumLevel = 20, TimeLimitMinutes = 25, HealthPerKeyLevel = 6, DamagePerKeyLevel = 4, DefencePerKeyLevel = 2, RewardItemCount = 1, ThreeLevelTimePercent = 50, TwoLevelTimePercent = 75 });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 3, Name = "Sealed Crypt", Enabled = false, KeyItem = stoneKey });
            Globals.MythicDungeonInfoList.Binding.Add(new MythicDungeonInfo { Index = 4, Name = "Flame Pit", Enabled = true, KeyItem = flameKey, MinimumLevel = 50, TimeLimitMinutes = 35, HealthPerKeyLevel = 10, DamagePerKeyLevel = 7, DefencePerKeyLevel = 5, AffixesEnabled = true, BossPatternLevelStep = 3, ScaleRewards = true, RewardItemCount = 3, ThreeLevelTimePercent = 60, TwoLevelTimePercent = 80 });

            // A fixed clock makes deadlines and remaining times print the same on every run; later
            // steps move it forward by hand.
            CEnvir.MythicEnabled = true;
            CEnvir.Now = new DateTime(2026, 12, 11, 20, 0, 0);

            // Both windows start hidden, so showing them later is a real change of Visible and
            // raises the visibility hooks.
            MythicDialog mythicBox = new MythicDialog { Parent = scene, Visible = false };
            MythicTracker tracker = new MythicTracker { Parent = scene };
            NPCRefineTransferDialog refineBox = new NPCRefineTransferDialog { Parent = scene, Visible = false };

            Step("1. Open the Mythic+ window", mythicBox, () => mythicBox.Visible = true);
            // The index picks among buttons with the same label in child order: 1 is the dungeon
            // arrow and 0 is the key arrow, as the step titles and the tests use them.
            Step("1. Click > on the dungeon", mythicBox, () => Click(mythicBox, ">", 1));
            // The tests expect a key switch to restart the dungeon list at its first entry. So the
            // start that follows should name Flame Pit and the key in inventory slot 3.
            Step("1. Click > on the key", mythicBox, () => Click(mythicBox, ">", 0));
            Step("2. Click Start Mythic+", mythicBox, () => Click(mythicBox, "Start Mythic+", 0));

            // Stands for the server's report of a Flame Pit +7 run. The 21- and 28-minute
            // deadlines are 60 and 80 percent of the 35-minute limit, and tier 2 is key level 7
            // divided by Flame Pit's step of 3.
            ClientMythicRunInfo run = new ClientMythicRunInfo
            {
                Active = true, DungeonName = "Flame Pit", KeyLevel = 7, Deadline = CEnvir.Now.AddMinutes(35),
                ThreeLevelDeadline = CEnvir.Now.AddMinutes(21), TwoLevelDeadline = CEnvir.Now.AddMinutes(28),
                EnemyKills = 45, EnemyTotal = 120, BossKills = 1, BossTotal = 2, Deaths = 2, Affixes = "Bolstering, Volcanic",
                BossPatternTier = 2, RewardLevel = 7, RewardClaimTotal = 2
            };
            // Setting MythicRun alone does not update the window; RefreshDisplay makes it read the
            // run, as the abandon test also does.
            Step("3. The server reports the run started", mythicBox, () => { scene.MythicRun = run; mythicBox.RefreshDisplay(); });
            // Start is expected to be disabled during a run, and OnMouseClick does nothing on a
            // disabled control, so nothing should be sent.
            Step("3. Click Start Mythic+ during the run", mythicBox, () => Click(mythicBox, "Start Mythic+", 0));
            Step("3. Click Abandon Run", mythicBox, () => Click(mythicBox, "Abandon Run", 0));

            // Later steps change this same run object in place and call only Process, so they rely
            // on the tracker reading it again.
            Step("4. Tracker: the run is handed on", tracker, () => tracker.SetRun(run));
            // Now 25 minutes in: past the 21-minute deadline but before the 28-minute one, which
            // by the rule the tests check should show +2.
            Step("4. Tracker: 25 minutes in, 2 sub-bosses dead", tracker, () => { CEnvir.Now = CEnvir.Now.AddMinutes(25); run.BossKills = 2; run.EnemyKills = 120; run.FinalBossSpawned = true; run.ObjectivesComplete = true; tracker.Process(); });
            // Now 40 minutes in, past the 35-minute deadline. With Overtime set, the key result
            // should read -1.
            Step("4. Tracker: overtime, final boss dead", tracker, () => { CEnvir.Now = CEnvir.Now.AddMinutes(15); run.Overtime = true; run.FinalBossKilled = true; run.RewardChestAvailable = true; run.RewardClaims = 1; tracker.Process(); });
            Step("4. Tracker: the run ends", tracker, () => { run.Active = false; tracker.SetRun(run); });

            // Showing this window is expected to show the inventory window too, which the printed
            // line reports.
            Step("5. Open the refine transfer window", refineBox, () => refineBox.Visible = true);
            // Only the source is linked, to the Stone Key in slot 1, so the quote should give a
            // chat hint and send nothing.
            Step("5. Quote with the target empty", refineBox, () => { refineBox.SourceGrid.Grid[0].Link = scene.InventoryBox.Grid[1]; Click(refineBox, "Quote", 0); });
            // Only the target is set here. The source link left by the previous step completes the
            // pair, so the quote should send both cells, lock slots 1 and 3 and clear the links.
            Step("5. Quote with inventory slots 1 and 3 linked", refineBox, () => { refineBox.TargetGrid.Grid[0].Link = scene.InventoryBox.Grid[3]; Click(refineBox, "Quote", 0); });
        }

        private static void Click(DXControl view, string text, int index)
        {
            // ElementAt throws when fewer buttons match, so a wrong label or index fails loudly
            // instead of clicking nothing.
            view.Controls.OfType<DXButton>().Where(x => x.Label.Text == text).ElementAt(index).OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        private static void Step(string title, DXControl view, Action action)
        {
            // The action runs first, so the printout shows the state after it.
            action();
            Console.WriteLine($"== {title}: {view.GetType().Name} visible {view.Visible}, inventory window visible {GameScene.Game.InventoryBox.Visible}");

            // Only direct children are printed, so a button's own label, which is the button's
            // child, is skipped.
            foreach (DXLabel label in view.Controls.OfType<DXLabel>())
                Console.WriteLine("   " + label.Text);
            foreach (DXItemGrid grid in view.Controls.OfType<DXItemGrid>())
                Console.WriteLine($"   {grid.GridType} cell linked to slot {grid.Grid[0].Link?.Slot.ToString() ?? "-"}");
            foreach (DXItemCell cell in GameScene.Game.InventoryBox.Grid.Where(x => x.Locked))
                Console.WriteLine($"   inventory slot {cell.Slot} locked");

            foreach (Packet packet in CEnvir.SentPackets.Skip(_SentCount))
                Console.WriteLine("   sent " + Describe(packet));
            foreach (var chat in GameScene.Game.Chat.Skip(_ChatCount))
                Console.WriteLine($"   chat ({chat.Type}): {chat.Message}");
            // Records how far both lists have been printed, so the next step starts after them.
            _SentCount = CEnvir.SentPackets.Count;
            _ChatCount = GameScene.Game.Chat.Count;
        }

        private static string Describe(object value)
        {
            // Packets and cell links print as their type name with every property, recursing so a
            // preview's two CellLinkInfo values expand too. For example, a packet with no
            // properties prints as MythicAbandon { }. Anything else goes through interpolation,
            // where null prints as nothing.
            if (!(value is Packet) && !(value is CellLinkInfo)) return $"{value}";

            return $"{value.GetType().Name} {{ {string.Join(", ", value.GetType().GetProperties().Select(x => $"{x.Name} = {Describe(x.GetValue(value))}"))} }}";
        }
    }
}
