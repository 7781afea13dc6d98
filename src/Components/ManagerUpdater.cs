/*
 * A Unity component that, once per frame, runs every action subscribed to its Updaters delegate.
 * It can also build a multi-line debug report covering drama state, tension and each combat
 * machine. Awake creates the two action lists, so they are null until Unity has called Awake. The
 * report is built only from static managers, so it depends on nothing the component holds.
 */
using Agents;
using DynamicMusic.Attributes;
using DynamicMusic.Machines;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using Enemies;
using Player;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace DynamicMusic.Components
{
    /// <summary>
    /// Registered for Il2Cpp injection, so Unity can host this managed class as a native component.
    /// </summary>
    [Il2cppRegisterable]
    public class ManagerUpdater : MonoBehaviour
    {
        /// <summary>
        /// Multicast delegate that callers extend with += and shrink with -=; it is null when
        /// nobody is subscribed.
        /// </summary>
        public Action Updaters;
        float testPitch = 0;

        public List<System.Action> m_updaters;
        public List<System.Action> m_onGui;
        /// <summary>
        /// Wraps an existing native object pointer, as Il2Cpp-injected types require when the
        /// runtime hands the object back to managed code.
        /// </summary>
        public ManagerUpdater(IntPtr p) : base(p)
        {

        }

        public void Awake()
        {
            m_updaters = new List<System.Action>();
            m_onGui = new List<System.Action>();
        }

        public void Update()
        {
            // The null-conditional call makes a frame with no subscribers do nothing instead of
            // throwing.
            Updaters?.Invoke();
        }

        /// <summary>
        /// Returns an empty string if there is no local player, no current drama manager or no
        /// enemy summary. Otherwise it joins drama, tension and combat-machine values into one text
        /// block.
        /// </summary>
        private string FullDebugLog()
        {
            var player = PlayerManager.GetLocalPlayerAgent();
            if(player == null)
            {
                return "";
            }
            
            if(DramaManager.Current == null)
            {
                return "";
            }
            if(EnemyUpdateManager.Summary == null)
            {
                return "";
            }

            var statesDebug = "";
            // Writes one indented line per synced player state, prefixed by its array index, for
            // example "player 0: ...".
            for (var i = 0; i < DramaManager.SyncedPlayerStates.Length; i++)
            {
                statesDebug += "\n";
                statesDebug += "   player " + i + ": " + DramaManager.SyncedPlayerStates[i].ToString() + " ";
            }

            string combat = "";

            
            if(CombatManager.Machines != null)
            {
                foreach (var machine in CombatManager.Machines)
                {
                    // Skips machines that are missing, have no owner, or whose watcher has been
                    // cleared, because the lines below read the owner and the watcher.
                    if (machine == null  || !machine.HasOwner || machine.m_playerWatcher == null)
                    {
                        continue;
                    }

                    float enemyVisibility = machine.m_playerWatcher.GetHighestEnemyVisibility();
                    float playerVisibility = machine.m_playerWatcher.GetHighestPlayerVisibility();

                    // Visibility lies in 0..1 and is shown as a whole percentage through the N0
                    // format, so 0.456 prints as "46%".
                    combat += "\n" + machine.Owner.CharacterID.ToString() + " : " + ("   EnemyLOS : " + (enemyVisibility * 100f).ToString("N0") + "%") + ("   FriendlyLOS : " + (playerVisibility * 100f).ToString("N0") + "%") + "   CombatState : " + machine.CurrentStateEnum.ToString();
                }
            }
            return "<<DramaManager.FullDebugLog>>" + "\nTension: " + DramaManager.Tension + "\nCurrentIntensity: " + GameManagers<TensionTrackerManager>.Current.CurrentIntensity + "\nGoToExploration: " + DramaManager.GoToExploration.ToString() + "\nGoToAlert: " + DramaManager.GoToAlert.ToString() + "\nGoToSneaking: " + DramaManager.GoToSneaking.ToString() + "\nGoToEncounter: " + DramaManager.GoToEncounter.ToString() + "\nGoToCombat: " + DramaManager.GoToCombat.ToString() + "\nTeammatesUnderAttack: " + DramaManager.TeammatesUnderAttack.ToString() + "\nLocalPlayerUnderAttack: " + DramaManager.LocalPlayerUnderAttack.ToString() + "\nLocalPlayerAttackerScore: " + DramaManager.LocalPlayerAttackerScore + "\nTeammatesAttackerScore: " + DramaManager.TeammatesAttackerScore + "\nPlayersSeparated: " + DramaManager.PlayersSeparated.ToString() + "\nAnybodyUnderAttack: " + DramaManager.AnybodyUnderAttack.ToString() + "\nEnemiesAreClose: " + DramaManager.EnemiesAreClose.ToString() + "\nInSmallEncounter: " + DramaManager.InSmallEncounter.ToString() + "\nHasCombatSituation: " + PartialDramaManager.HasCombatSituation.ToString() + "\nGoToMusicCombatHidden: " + PartialDramaManager.GoToMusicCombatHidden + "\nGoToMusicCombatRegular: " + PartialDramaManager.GoToMusicCombatRegular + "\nExposedToEnemies: " + CombatManager.LocalMachine.m_playerWatcher.ExposedToEnemies + "\nEnemiesSeen: " + CombatManager.LocalMachine.m_playerWatcher.EnemiesSeen + "\nCombatMachines : " + combat;
        }

        public void OnGUI()
        {
        }
    }
}
