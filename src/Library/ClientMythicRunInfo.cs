/*
 * Carries one Mythic+ run as the client displays it: the dungeon and key level, three deadlines
 * with an overtime flag, enemy, boss and death counts, affixes, boss pattern tier and reward
 * claims. Every member is a plain settable property with no checks.
 */
using System;

namespace Library
{
    public sealed class ClientMythicRunInfo
    {
        public bool Active { get; set; }
        public string DungeonName { get; set; }
        public int KeyLevel { get; set; }

        public DateTime Deadline { get; set; }
        public DateTime ThreeLevelDeadline { get; set; }
        public DateTime TwoLevelDeadline { get; set; }
        public bool Overtime { get; set; }

        public int EnemyKills { get; set; }
        public int EnemyTotal { get; set; }
        public int BossKills { get; set; }
        public int BossTotal { get; set; }
        public bool FinalBossSpawned { get; set; }
        public bool FinalBossKilled { get; set; }
        public int Deaths { get; set; }

        public string Affixes { get; set; }
        public int BossPatternTier { get; set; }

        public int RewardLevel { get; set; }
        public bool RewardChestAvailable { get; set; }
        public int RewardClaims { get; set; }
        public int RewardClaimTotal { get; set; }
        public bool ObjectivesComplete { get; set; }
    }
}
