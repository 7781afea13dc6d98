/*
 * Provides static yes-or-no queries that the music code uses to choose combat transitions,
 * combining the game's combat state with the Combat Hidden setting from ConfigurationManager. Both
 * hidden checks return false whenever that setting is off, so Combat Hidden is not requested in
 * that case. The regular check reads the combat machine whatever the setting is.
 */
using DynamicMusic.Data;
using Gear;
using Player;

using Object = UnityEngine.Object;

namespace DynamicMusic.Managers
{
    public class PartialDramaManager:GameManagers<PartialDramaManager>
    {

        public static bool HasCombatSituation
        {
            get
            {
                return Mastermind.HasCombatSituation();
            }
        }

        public static bool GoToEncounterMusic
        {
            get
            {
                if (ALLOW_ENCOUNTER_MUSIC) return false; 

                return false;
            }
        }

        public static bool StartWithMusicCombatHidden
        {
            get
            {
                if (!ConfigurationManager.CombatHiddenMusicEnabled)
                    return false;
                return CombatManager.LocalMachine.GoToHidden;
            }
        }
        public static bool GoToMusicCombatHidden
        {
            get
            {
                if (!ConfigurationManager.CombatHiddenMusicEnabled)
                    return false;

                return CombatManager.LocalMachine.GoToHidden;
            }
        }
        /// <summary>
        /// Not controlled by any setting, and it needs CombatManager.LocalMachine to be set when
        /// read.
        /// </summary>
        public static bool GoToMusicCombatRegular
        {
            get
            {
                return CombatManager.LocalMachine.GoToExposed;
            }
        }

        public static bool ALLOW_ENCOUNTER_MUSIC= false;
    }
}
