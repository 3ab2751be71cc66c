/*
 * Draws a movable panel showing the live state of the current run. SetRun stores the run and shows
 * the panel only when that run is active. Process calls UpdateLabels, which recomputes the text
 * from the stored run and the current time, so the countdown and upgrade estimate advance without
 * new run data. When the stored run is null or inactive, the labels are left unchanged.
 */
using Client.Controls;
using Client.Envir;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class MythicTracker : DXControl
    {
        private readonly DXLabel _TitleLabel, _TimeLabel, _ProgressLabel, _BossLabel, _DeathsLabel, _AffixesLabel, _UpgradeLabel, _ChestLabel;
        /// <summary>
        /// The last run passed to SetRun, which may be null.
        /// </summary>
        private ClientMythicRunInfo _Run;

        public MythicTracker()
        {
            Size = new Size(330, 158);
            Border = true;
            BorderColour = Color.FromArgb(144, 144, 144);
            BackColour = Color.FromArgb(190, 12, 8, 8);
            Movable = true;
            Visible = false;

            _TitleLabel = CreateLabel(5, 4, Color.Gold);
            _TimeLabel = CreateLabel(5, 23, Color.White);
            _ProgressLabel = CreateLabel(5, 42, Color.White);
            _BossLabel = CreateLabel(5, 61, Color.White);
            _DeathsLabel = CreateLabel(5, 80, Color.White);
            _AffixesLabel = CreateLabel(5, 99, Color.Orange);
            _UpgradeLabel = CreateLabel(5, 118, Color.LightGreen);
            _ChestLabel = CreateLabel(5, 137, Color.Gold);
        }

        public void SetRun(ClientMythicRunInfo run)
        {
            _Run = run;
            Visible = run?.Active ?? false;
            UpdateLabels();
        }

        public override void Process()
        {
            base.Process();
            UpdateLabels();
        }

        private void UpdateLabels()
        {
            if (_Run?.Active != true) return;

            // Time past the deadline is clamped to zero so the clock never shows negative values.
            TimeSpan remaining = _Run.Deadline - CEnvir.Now;
            if (remaining < TimeSpan.Zero) remaining = TimeSpan.Zero;

            _TitleLabel.Text = $"{_Run.DungeonName} +{_Run.KeyLevel}";
            // Minutes come from TotalMinutes, so runs longer than an hour show, for example, 75:05
            // instead of wrapping around.
            _TimeLabel.Text = _Run.Overtime ? "Time: OVERTIME" : $"Time: {(int)remaining.TotalMinutes:00}:{remaining.Seconds:00}";
            _TimeLabel.ForeColour = _Run.Overtime ? Color.IndianRed : Color.White;

            // Integer percent, capped at 100. For example, 37 kills out of 120 gives 3700 / 120 =
            // 30%. A total of zero or less is shown as 100%.
            int progress = _Run.EnemyTotal <= 0 ? 100 : Math.Min(100, _Run.EnemyKills * 100 / _Run.EnemyTotal);
            _ProgressLabel.Text = $"Enemy forces: {progress}% ({_Run.EnemyKills}/{_Run.EnemyTotal})";

            // A killed final boss takes precedence over a spawned one, and a boss that has not
            // spawned is shown as Locked.
            string bossStatus = _Run.FinalBossKilled ? "Defeated" : (_Run.FinalBossSpawned ? "Active" : "Locked");
            _BossLabel.Text = $"Sub-bosses: {_Run.BossKills}/{_Run.BossTotal}    Final boss: {bossStatus}";
            _DeathsLabel.Text = $"Deaths: {_Run.Deaths}";
            _AffixesLabel.Text = "Affixes: " + (_Run.Affixes ?? "None") + "   Boss mechanics: " + (_Run.BossPatternTier > 0 ? $"Tier {_Run.BossPatternTier}" : "Off");

            // The estimate is +3 up to ThreeLevelDeadline, +2 up to TwoLevelDeadline, and +1 after
            // that. Overtime overrides all of these with -1.
            int upgrade = _Run.Overtime ? -1 : (CEnvir.Now <= _Run.ThreeLevelDeadline ? 3 : (CEnvir.Now <= _Run.TwoLevelDeadline ? 2 : 1));
            _UpgradeLabel.Text = upgrade < 0 ? $"Overtime key result: -1    Reward level: {_Run.RewardLevel}" : $"Current key upgrade: +{upgrade}    Reward level: {_Run.RewardLevel}";
            // An available chest shows the claim count first. Otherwise, completed objectives show
            // the final boss message, and in every other case the chest reads Locked.
            _ChestLabel.Text = _Run.RewardChestAvailable ? $"Reward chest: {_Run.RewardClaims}/{_Run.RewardClaimTotal} players claimed" : (_Run.ObjectivesComplete ? "Final boss objective active" : "Reward chest: Locked");
        }

        /// <summary>
        /// The width is the panel width minus 10, and with x = 5 this leaves a 5-pixel margin on
        /// each side.
        /// </summary>
        private DXLabel CreateLabel(int x, int y, Color colour)
        {
            return new DXLabel
            {
                Parent = this,
                Location = new Point(x, y),
                Size = new Size(Size.Width - 10, 18),
                AutoSize = false,
                ForeColour = colour,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
            };
        }
    }
}
