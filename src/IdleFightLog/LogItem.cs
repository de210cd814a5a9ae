/*
 * Records one attack: the attacking side, attacker and defender slots, the damage, and the crit,
 * block, dodge and death flags.
 */
using UnityEngine;

namespace IdleFightLog {
    public class LogItem {
        public EOwner Owner;
        public EStandPosition AtkIndex;
        public EStandPosition DeIndex;
        public double damage;
        public bool IsCrit;
        public bool IsBlock;
        public bool IsDodge;
        public bool IsDead;
    }
}
