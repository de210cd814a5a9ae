/*
 * Carries one fight result: both sides' fighters, the ordered attack log, the winner flag, and a
 * State code with its message.
 */
using UnityEngine;
namespace IdleFightLog {
    public class FightLogCommunication {
        public CharacterInfo[] GamerCharacterInfo;
        public CharacterInfo[] SysCharacterInfo;
        public LogItem[] fightlog;
        public bool isPlayerWin;

        public int State;
        public string Msg;

        /// <summary>
        /// Two State values are read as special results: 1018 gives IsNoLineup and 1019 gives
        /// IsLoginTimeout.
        /// </summary>
        public bool IsNoLineup => State == 1018;
        public bool IsLoginTimeout => State == 1019;

    }
}
