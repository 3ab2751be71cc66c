/*
 * Holds one Mythic+ dungeon's settings: key item, level and time limits, per-key-level scaling,
 * affix and reward options, and deadline percentages. It also works out the boss pattern tier for
 * a key level.
 */
namespace Library.SystemModels
{
    public sealed class MythicDungeonInfo
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public ItemInfo KeyItem { get; set; }
        public int MinimumLevel { get; set; }
        public int TimeLimitMinutes { get; set; }

        public int HealthPerKeyLevel { get; set; }
        public int DamagePerKeyLevel { get; set; }
        public int DefencePerKeyLevel { get; set; }

        public bool AffixesEnabled { get; set; }
        public int BossPatternLevelStep { get; set; }

        public bool ScaleRewards { get; set; }
        public int RewardItemCount { get; set; }

        public int ThreeLevelTimePercent { get; set; }
        public int TwoLevelTimePercent { get; set; }

        public int GetBossPatternTier(int keyLevel)
        {
            // A step of zero or less turns patterns off and never divides. Otherwise integer
            // division applies: key level 7 with step 3 gives tier 2.
            if (BossPatternLevelStep <= 0) return 0;

            return keyLevel / BossPatternLevelStep;
        }
    }
}
