/*
 * Shows a window for picking a key item from the inventory and a dungeon that accepts it, then
 * asks the server to start or abandon a run. RefreshDisplay rebuilds both lists from the current
 * inventory and the global dungeon list on every call. It clamps the two selection indexes and
 * refills every label and button state. The arrow buttons move an index and call it again; it also
 * runs when the window is shown and before a start request is sent. The selection indexes survive
 * between refreshes, so they always point into lists that have just been rebuilt.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class MythicDialog : DXWindow
    {
        #region Properties
        public override WindowType Type => WindowType.MythicBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;
        #endregion

        #region Controls
        private readonly DXLabel _SystemLabel, _KeyLabel, _DungeonLabel, _TimerLabel, _ScalingLabel, _AffixLabel, _RewardLabel, _UpgradeLabel, _GroupLabel;
        private readonly DXButton _PreviousKeyButton, _NextKeyButton, _PreviousDungeonButton, _NextDungeonButton, _StartButton, _AbandonButton;
        #endregion

        /// <summary>
        /// Inventory slot numbers that hold an item with the MythicKey effect, in ascending slot
        /// order. RefreshDisplay clears and refills this list.
        /// </summary>
        private readonly List<int> _KeySlots = new List<int>();
        /// <summary>
        /// Enabled dungeons whose key item matches the selected key, ordered by minimum level and
        /// then by name. The list is empty when there is no key.
        /// </summary>
        private readonly List<MythicDungeonInfo> _Dungeons = new List<MythicDungeonInfo>();
        /// <summary>
        /// Position in _KeySlots, not an inventory slot number. It is kept across refreshes and
        /// pulled back in range whenever the list shrinks.
        /// </summary>
        private int _SelectedKeyIndex;
        private int _SelectedDungeonIndex;

        public MythicDialog()
        {
            TitleLabel.Text = "Mythic+ Dungeons";
            HasFooter = false;
            SetClientSize(new Size(410, 305));

            _SystemLabel = CreateLabel(12, 8, 385, Color.White);
            _KeyLabel = CreateLabel(47, 38, 315, Color.Gold);
            _DungeonLabel = CreateLabel(47, 73, 315, Color.White);
            _TimerLabel = CreateLabel(12, 106, 385, Color.White);
            _ScalingLabel = CreateLabel(12, 131, 385, Color.White);
            _AffixLabel = CreateLabel(12, 156, 385, Color.Orange);
            _RewardLabel = CreateLabel(12, 181, 385, Color.LightGreen);
            _UpgradeLabel = CreateLabel(12, 206, 385, Color.White);
            _GroupLabel = CreateLabel(12, 231, 385, Color.White);

            _PreviousKeyButton = CreateButton("<", 12, 35, 30);
            _NextKeyButton = CreateButton(">", 367, 35, 30);
            _PreviousDungeonButton = CreateButton("<", 12, 70, 30);
            _NextDungeonButton = CreateButton(">", 367, 70, 30);

            _StartButton = CreateButton("Start Mythic+", 12, 270, 160);
            _AbandonButton = CreateButton("Abandon Run", 237, 270, 160);

            _PreviousKeyButton.MouseClick += (o, e) => SelectKey(-1);
            _NextKeyButton.MouseClick += (o, e) => SelectKey(1);
            _PreviousDungeonButton.MouseClick += (o, e) => SelectDungeon(-1);
            _NextDungeonButton.MouseClick += (o, e) => SelectDungeon(1);

            _StartButton.MouseClick += (o, e) =>
            {
                // Refreshing first rebuilds the lists from the inventory as it is now, so a key
                // moved or used since the last refresh is not sent by its old slot. The guard then
                // repeats the conditions that enable the button.
                RefreshDisplay();
                if (_KeySlots.Count == 0 || _Dungeons.Count == 0 || !CEnvir.MythicEnabled || (GameScene.Game.MythicRun?.Active ?? false)) return;

                // The packet carries the inventory slot of the chosen key and the chosen dungeon's
                // own Index, not the positions in this window's lists.
                CEnvir.Enqueue(new MythicStart
                {
                    KeySlot = _KeySlots[_SelectedKeyIndex],
                    DungeonIndex = _Dungeons[_SelectedDungeonIndex].Index
                });
            };

            _AbandonButton.MouseClick += (o, e) =>
            {
                if (GameScene.Game.MythicRun?.Active ?? false)
                    CEnvir.Enqueue(new MythicAbandon());
            };

            // Rebuilds the lists each time the window becomes visible, because the inventory may
            // have changed while it was hidden.
            VisibleChanged += (o, e) => { if (Visible) RefreshDisplay(); };
            RefreshDisplay();
        }

        public void RefreshDisplay()
        {
            _KeySlots.Clear();
            if (GameScene.Game?.Inventory != null)
            {
                for (int i = 0; i < GameScene.Game.Inventory.Length; i++)
                {
                    ClientUserItem item = GameScene.Game.Inventory[i];
                    if (item?.Info?.Effect == ItemEffect.MythicKey) _KeySlots.Add(i);
                }
            }

            // Clamps the index to the last key. For example, index 2 with two keys left becomes 1.
            // With no keys it becomes 0, and it is never used to read the list because selectedKey
            // stays null.
            if (_SelectedKeyIndex >= _KeySlots.Count) _SelectedKeyIndex = Math.Max(0, _KeySlots.Count - 1);

            ClientMythicRunInfo run = GameScene.Game?.MythicRun;
            bool active = run?.Active ?? false;

            _SystemLabel.Text = CEnvir.MythicEnabled ? "System status: Enabled" : "System status: Disabled by the server";
            _SystemLabel.ForeColour = CEnvir.MythicEnabled ? Color.LimeGreen : Color.IndianRed;

            _Dungeons.Clear();
            ClientUserItem selectedKey = null;
            if (_KeySlots.Count > 0)
            {
                selectedKey = GameScene.Game.Inventory[_KeySlots[_SelectedKeyIndex]];
                // The key's Info is compared to each dungeon's KeyItem with ==. If the global list
                // is null, _Dungeons stays empty and the Start button stays disabled.
                if (Globals.MythicDungeonInfoList != null)
                    _Dungeons.AddRange(Globals.MythicDungeonInfoList.Binding
                        .Where(x => x.Enabled && x.KeyItem == selectedKey.Info)
                        .OrderBy(x => x.MinimumLevel)
                        .ThenBy(x => x.Name));
            }

            // Applies the same clamp to the dungeon index, since a different key or a changed list
            // can leave fewer dungeons than before.
            if (_SelectedDungeonIndex >= _Dungeons.Count) _SelectedDungeonIndex = Math.Max(0, _Dungeons.Count - 1);

            if (selectedKey == null)
            {
                _KeyLabel.Text = "No Mythic+ key in your inventory";
                _DungeonLabel.Text = "Dungeon: -";
                _TimerLabel.Text = "Time limit: -";
                _ScalingLabel.Text = "Difficulty scaling: -";
                _AffixLabel.Text = "Affixes: -";
                _RewardLabel.Text = "Rewards: -";
                _UpgradeLabel.Text = "Key upgrades: -";
            }
            else
            {
                // A key with no matching dungeon still shows its name, but every dungeon field
                // falls back to a placeholder.
                MythicDungeonInfo dungeon = _Dungeons.Count == 0 ? null : _Dungeons[_SelectedDungeonIndex];
                // Key level 0 is shown as +1. This is the same floored level that is passed to
                // GetBossPatternTier below.
                _KeyLabel.Text = $"{selectedKey.Info.ItemName}   +{Math.Max(1, selectedKey.Level)}   ({_SelectedKeyIndex + 1}/{_KeySlots.Count})";
                _DungeonLabel.Text = dungeon == null ? "Dungeon: Not configured" : $"Dungeon: {dungeon.Name}   ({_SelectedDungeonIndex + 1}/{_Dungeons.Count})";
                _TimerLabel.Text = dungeon == null ? "Time limit: -" : $"Time limit: {Math.Max(1, dungeon.TimeLimitMinutes)} minutes";
                _ScalingLabel.Text = dungeon == null ? "Difficulty scaling: -" : $"Every key: +{Math.Max(0, dungeon.HealthPerKeyLevel)}% HP, +{Math.Max(0, dungeon.DamagePerKeyLevel)}% damage, +{Math.Max(0, dungeon.DefencePerKeyLevel)}% defence";
                // With no dungeon the tier is 0, which is shown as "Off".
                int bossTier = dungeon?.GetBossPatternTier(Math.Max(1, selectedKey.Level)) ?? 0;
                _AffixLabel.Text = $"Affixes: {(dungeon?.AffixesEnabled == true ? "On" : "Off")}   Boss mechanics: {(bossTier > 0 ? $"Tier {bossTier}" : "Off")}";
                // The reward text depends on ScaleRewards. When no dungeon is selected, the count
                // falls back to 0 and the drop-table wording is used.
                _RewardLabel.Text = dungeon?.ScaleRewards == true ? $"Chest: {Math.Max(0, dungeon.RewardItemCount)} scaled items/player after 100%, sub-bosses and final boss" : $"Chest: {Math.Max(0, dungeon?.RewardItemCount ?? 0)} original drop-table items/player";
                _UpgradeLabel.Text = dungeon == null ? "Key upgrades: -" : $"Key upgrades: +3 by {Math.Max(1, dungeon.ThreeLevelTimePercent)}%, +2 by {Math.Max(1, dungeon.TwoLevelTimePercent)}%, otherwise +1";
            }

            // A player who is not in a group reads as 0 members and is shown as 1 player.
            int groupSize = GameScene.Game?.GroupBox?.Members?.Count ?? 0;
            _GroupLabel.Text = $"Party: {Math.Max(1, groupSize)} player(s), maximum 5";

            // The arrows work only when there is more than one choice. While a run is active,
            // every selection is frozen and only Abandon is enabled.
            _PreviousKeyButton.Enabled = _KeySlots.Count > 1 && !active;
            _NextKeyButton.Enabled = _KeySlots.Count > 1 && !active;
            _PreviousDungeonButton.Enabled = _Dungeons.Count > 1 && !active;
            _NextDungeonButton.Enabled = _Dungeons.Count > 1 && !active;
            _StartButton.Enabled = CEnvir.MythicEnabled && _KeySlots.Count > 0 && _Dungeons.Count > 0 && !active;
            _AbandonButton.Enabled = active;
        }

        private void SelectKey(int direction)
        {
            if (_KeySlots.Count == 0) return;
            // Adding Count before the modulo keeps the result non-negative, so the selection wraps
            // around. For example, with 3 keys, index 0 and direction -1 gives (0 - 1 + 3) % 3 =
            // 2.
            _SelectedKeyIndex = (_SelectedKeyIndex + direction + _KeySlots.Count) % _KeySlots.Count;
            // A different key means a different dungeon list, so the selection restarts at the
            // first dungeon.
            _SelectedDungeonIndex = 0;
            RefreshDisplay();
        }

        private void SelectDungeon(int direction)
        {
            if (_Dungeons.Count == 0) return;
            _SelectedDungeonIndex = (_SelectedDungeonIndex + direction + _Dungeons.Count) % _Dungeons.Count;
            RefreshDisplay();
        }

        /// <summary>
        /// Labels are 20 pixels high, centred, and placed relative to ClientArea so that offsets
        /// skip the title bar.
        /// </summary>
        private DXLabel CreateLabel(int x, int y, int width, Color colour)
        {
            return new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + x, ClientArea.Y + y),
                Size = new Size(width, 20),
                AutoSize = false,
                ForeColour = colour,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
            };
        }

        /// <summary>
        /// Buttons use the small button style and height, and their positions are also offset by
        /// ClientArea.
        /// </summary>
        private DXButton CreateButton(string text, int x, int y, int width)
        {
            DXButton button = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + x, ClientArea.Y + y),
                Size = new Size(width, SmallButtonHeight),
                ButtonType = ButtonType.SmallButton
            };
            button.Label.Text = text;
            return button;
        }
    }
}
