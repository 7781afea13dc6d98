/*
 * Extends the game's music states at post-setup so that layered survival parts are picked at
 * random. It looks up four existing music state blocks and adds switch groups that fire when each
 * state is entered. It also adds timed switch entries to three of them, each with repeat on and a
 * time of 8. On level cleanup it posts three sound events. AddNewMusicStateBlock creates a state
 * block with every list initialised to empty.
 */
using DynamicMusic.Components;
using DynamicMusic.Data;
using DynamicMusic.Utils;
using GameData;
using System.Collections.Generic;
using UnityEngine;

using IL2 = Il2CppSystem.Collections.Generic;

namespace DynamicMusic.Managers
{
    public class PartialMusicManager : GameManagers<PartialMusicManager>
    {
        public static bool LastMusicEnabled;

        private MusicTester m_music_tester;

        private uint[] m_randomizer_survival_tops = new uint[]
        {
            2415332935, 2415332932, 2415332933, 2415332930, 2415332931
        };

        private uint[] m_randomizer_survival_bass = new uint[]
        {
            3990037711, 3990037708, 3990037709, 3990037706, 3990037707
        };

        private uint[] m_randomizer_survival_percussions = new uint[]
        {
            1077658969, 1077658970, 1077658971, 1077658972, 1077658973
        };

        /// <summary>
        /// Edits the game's loaded data blocks in place, so those blocks must already be loaded.
        /// Running this twice would add every switch a second time.
        /// </summary>
        protected override void OnPostSetup()
        {
            // The test component is attached to the same object that drives the manager updaters.
            m_music_tester = MusicAdapter.ManagerUpdater.gameObject.AddComponent<MusicTester>();

            // IDs of existing MusicStateDataBlocks, named after the state each is used for. The
            // code uses the GetBlock results without a null check, so these blocks must exist.
            uint exposed = 9;
            uint hidden = 11;
            uint combat = 10;

            uint survival_encounter = 14;

            MusicStateDataBlock stateExposed = GameData.GameDataBlockBase<MusicStateDataBlock>.GetBlock(exposed);
            MusicStateDataBlock stateHidden = GameDataBlockBase<MusicStateDataBlock>.GetBlock(hidden);

            MusicStateDataBlock stateCombat = GameData.GameDataBlockBase<MusicStateDataBlock>.GetBlock(combat);

            MusicStateDataBlock stateSurvival = GameData.GameDataBlockBase<MusicStateDataBlock>.GetBlock(survival_encounter);

            List<MusicSwitchData> switches = new List<MusicSwitchData>()
            {
                new MusicSwitchData()
                {
                    randomCount = 10,
                    switchGroup = "randomizer_survival_regular_top",
                    switchName =   "survival_regular_top_"
                },
                new MusicSwitchData()
                {
                    randomCount = 15,
                    switchGroup = "randomizer_survival_regular_drums",
                    switchName =   "survival_regular_drums_"
                },
                new MusicSwitchData()
                {
                    randomCount = 26,
                    switchGroup = "randomizer_survival_regular_bass",
                    switchName =   "survival_regular_bass_"
                },
            };

            // These groups are only added on entering the state, with no timed repeat.
            List<MusicSwitchData> switchesHidden = new List<MusicSwitchData>()
            {
                new MusicSwitchData()
                {
                    randomCount = 28,
                    switchGroup = "randomizer_survival_hidden_riff",
                    switchName =   "survival_hidden_riff_"
                },
                new MusicSwitchData()
                {
                    randomCount = 21,
                    switchGroup = "randomizer_survival_hidden_drums",
                    switchName =   "survival_hidden_drums_"
                }
            };

            List<MusicSwitchData> switchesSurvival = new List<MusicSwitchData>()
            {
                new MusicSwitchData()
                {
                    randomCount = 2,
                    switchGroup = "randomizer_survival_epic_braaahm",
                    switchName =   "survival_epic_braahm_"
                },
                new MusicSwitchData()
                {
                    randomCount = 26,
                    switchGroup = "randomizer_survival_epic_crescendo",
                    switchName =   "survival_epic_crescendo_"
                },
                new MusicSwitchData()
                {
                    randomCount = 3,
                    switchGroup = "randomizer_survival_epic_slammer",
                    switchName =   "survival_epic_slammer_"
                }
            };

            // A single timed entry shared by the exposed and hidden states below, so any switch
            // added to it affects both states.
            MusicSwitchDataTimed timedSwitches = new MusicSwitchDataTimed()
            {
                repeat = true,
                time = 8,
                nextTrigger = 8,
                switches = new IL2.List<MusicSwitchData>()
            };

            // Kept separate from timedSwitches so the survival state's timed entry holds only its
            // own switches.
            MusicSwitchDataTimed timedSurvivalSwitches = new MusicSwitchDataTimed()
            {
                repeat = true,
                time = 8,
                nextTrigger = 8,
                switches = new IL2.List<MusicSwitchData>()
            };

            stateExposed.m_SwitchesOnTime.Add(timedSwitches);
            stateHidden.m_SwitchesOnTime.Add(timedSwitches);

            stateSurvival.m_SwitchesOnTime.Add(timedSurvivalSwitches);

            // The same switch objects go into both the on-enter list and the timed list, so the
            // state sets them on entry and its timed entry holds them too.
            foreach (var s in switches)
            {
                stateExposed.m_SwitchesOnEnter.Add(s);
                timedSwitches.switches.Add(s);
            }

            // This second pass adds the same three switches to timedSwitches again, so it ends up
            // holding each one twice.
            foreach (var s in switches)
            {
                stateHidden.m_SwitchesOnEnter.Add(s);
                timedSwitches.switches.Add(s);
            }

            // The hidden riff and drums groups go into the block labelled combat, not the one
            // labelled hidden.
            foreach (var s in switchesHidden)
            {
                stateCombat.m_SwitchesOnEnter.Add(s);
            }

            foreach (var s in switchesSurvival)
            {
                stateSurvival.m_SwitchesOnEnter.Add(s);
                timedSurvivalSwitches.switches.Add(s);
            }

            // Called last, so the Update hook is attached only after the blocks have been changed.
            base.OnPostSetup();
        }

        /// <summary>
        /// Gives the new block empty lists and timing data instead of nulls, so callers can add to
        /// any list straight away, and marks the block enabled.
        /// </summary>
        public static MusicStateDataBlock AddNewMusicStateBlock()
        {
            MusicStateDataBlock block = GameDataBlockBase<MusicStateDataBlock>.AddNewBlock();
            block.m_timing = new TimingData();
            block.m_gameEventSounds = new IL2.List<GameEventSound>();
            block.m_SwitchesOnEnter = new IL2.List<MusicSwitchData>();
            block.m_SwitchesOnCustomCue = new IL2.List<MusicSwitchDataOnCustomCue>();
            block.m_EventsOnTime = new IL2.List<MusicEventDataTimed>();
            block.m_SwitchesOnTime = new IL2.List<MusicSwitchDataTimed>();
            block.m_EventsOnTimeInactive = new IL2.List<MusicEventDataTimed>();
            block.m_SwitchesOnTimeInactive = new IL2.List<MusicSwitchDataTimed>();
            block.m_EventsOnEnter = new IL2.List<MusicEventData>();
            block.m_EventsOnExit = new IL2.List<MusicEventDataConditional>();
            block.internalEnabled = true;
            return block;
        }

        private void Update_MUS_Combat_WorkAround()
        {
            if (MusicManager.Machine != null && MusicManager.Machine.m_currentState != null)
            {
                MUS_CombatRegular combatRegular = MusicManager.Machine.m_currentState.TryCast<MUS_CombatRegular>();
                if (combatRegular != null && !combatRegular.StateIsLocked && DramaManager.CurrentStateEnum == DRAMA_State.Combat && PartialDramaManager.GoToMusicCombatHidden)
                {
                    MusicManager.Machine.ChangeState(MUS_State.CombatHidden);
                    DebugLogger.Warn("Switching to CombatHidden");
                }
            }
        }

        protected override void Update()
        {
        }

        /// <summary>
        /// Uses MusicManager.Machine directly, so the music machine must exist when a level is
        /// cleaned up.
        /// </summary>
        protected override void OnLevelCleanup()
        {
            MusicManager.Machine.Sound.Post(3829953829U, true);
            MusicManager.Machine.Sound.Post(3302899926U, true);
            MusicManager.Machine.Sound.Post(4086897356U, true);
        }
    }
}
