/*
 * Holds one fighter's HP, attack, DE, owner, stand position and equipped body, shield and sword
 * names.
 */
using UnityEngine;

namespace IdleFightLog {
    public class CharacterInfo {
        public float HP;
        public float ATK;
        public float DE;
        public EOwner Owner;
        public EStandPosition position;
        public string body;
        public string shield;
        public string sword; 
    }
}
