/*
 * Gives each of four player character slots its own CombatMachine, indexed by CharacterID, and
 * keeps one EmptyCombatMachine and a list of enemy watchers. Setup builds the machines and sets
 * m_setup, and only after that does Update call m_updateAction. Registering a player assigns the
 * slot's owner, and unregistering destroys that machine and passes the slot index to
 * m_combatMachineRemoved. The static accessors all go through Current, so they read the single
 * live manager instance.
 */
using Agents;
using DynamicMusic.Extended;
using DynamicMusic.Machines;
using Enemies;
using Player;
using System;
using System.Collections.Generic;
namespace DynamicMusic.Managers
{
    public class CombatManager : GameManagers<CombatManager>
    {
        /// <summary>
        /// These static counters live outside the instance, and OnLevelCleanup does not reset them.
        /// </summary>
        public static class CombatSituation
        {
            public static int m_LocalPlayerAttackers;
            public static int m_TeammatesUnderAttack;
        }

        /// <summary>
        /// Runs once per Update after Setup; while it is null nothing extra runs.
        /// </summary>
        public Action m_updateAction;
        public int m_aggressiveEnemies;
        private CombatMachine[] machines;
        /// <summary>
        /// Receives the CharacterID index of the machine that was just destroyed.
        /// </summary>
        public Action<int> m_combatMachineRemoved;
        private bool m_setup;
        public int m_aggressiveBosses;
        private EmptyCombatMachine m_empty_machine;
        /// <summary>
        /// AddWatcher keeps at most one watcher per enemy instance ID.
        /// </summary>
        private List<AgentWatcher> m_watchers = new List<AgentWatcher>();

        protected override void Setup()
        {
            m_empty_machine = new EmptyCombatMachine();
            m_empty_machine.Setup();
            // Slots 0 to 3 only: a CharacterID of 4 or more makes the registration methods throw
            // IndexOutOfRangeException.
            machines = new CombatMachine[4];

            for (int i = 0; i < machines.Length; i++)
            {
                machines[i] = new CombatMachine();
                machines[i].Setup();
            }

            // From this point on, Update will run m_updateAction.
            m_setup = true;

            BaseSetup();
        }

        protected override void OnRegisteredPlayerAgent(PlayerAgent player)
        {
            int index = player.CharacterID;

            // A second registration for an occupied slot is logged and ignored, so the first owner
            // stays.
            if (this.machines[index].HasOwner)
            {
                DebugPrint("CharacterID "+ index + " already has a CombatMachine", Data.eLogPrint.LogWarning);
                return;
            }

            DebugPrint("Registering CharacterID " + index + " a CombatMachine", Data.eLogPrint.Log);
            this.machines[index].SetOwner(player);
        }

        protected override void OnUnRegisteredPlayerAgent(PlayerAgent player)
        {
            int index = player.CharacterID;

            if (this.machines[index].HasOwner)
            {

                DebugPrint("Removing CombatMachine from CharacterID " + index, Data.eLogPrint.Log);
                // The machine is destroyed before listeners are told about it, so they see it
                // already torn down.
                machines[index].Destroy();

                if (m_combatMachineRemoved != null)
                {
                    m_combatMachineRemoved(index);
                }
            }
            else
            {
                DebugPrint("Already removed CombatMachine from CharacterID " + index + " this is ok but should not occur more than one time.", Data.eLogPrint.LogWarning);
            }
        }

        protected override void Update()
        {
            if (!m_setup)
            {
                return;
            }

            if (m_updateAction != null)
            {
                m_updateAction();
            }
        }

        protected override void OnLevelCleanup()
        {
            m_aggressiveBosses = 0;
            m_aggressiveEnemies = 0;
            DebugPrint("Removing all Enemy Watchers", Data.eLogPrint.Log);
            // Clear drops watchers without calling OnDestroyed, unlike RemoveWatcher.
            m_watchers.Clear();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers that edit it change the manager's
        /// state.
        /// </summary>
        public static List<AgentWatcher> Watchers
        {
            get { return Current.m_watchers; }
        }

        /// <summary>
        /// One watcher per enemy: registering the same enemy again changes nothing.
        /// </summary>
        public static void AddWatcher(EnemyAgent enemy)
        {
            if (Current.m_watchers.Exists(w => w.InstanceID == enemy.GetInstanceID()))
            {
                return;
            }

            EnemyAgentWatcher watcher = new EnemyAgentWatcher();
            watcher.Setup(enemy);
            Current.m_watchers.Add(watcher);
        }

        public static void RemoveWatcher(EnemyAgent enemy)
        {
            // Matches on the Unity instance ID, the same key AddWatcher uses.
            AgentWatcher watcher = Current.m_watchers.Find(w => w.InstanceID == enemy.GetInstanceID());
            if (watcher != null)
            {
                RemoveWatcher(watcher);
            }
        }

        /// <summary>
        /// An unknown watcher is ignored, so its counters are lowered only once.
        /// </summary>
        public static void RemoveWatcher(AgentWatcher watcher)
        {
            if (Current.m_watchers.Remove(watcher))
            {
                watcher.OnDestroyed();
            }
        }

        public static CombatMachine[] Machines
        {
            get { return GameManagers<CombatManager>.Current.machines; }
        }

        /// <summary>
        /// Not assigned in this class; it stays null until other code sets it.
        /// </summary>
        public static CombatMachine LocalMachine { get; set; }

        public static EmptyCombatMachine EmptyMachine { get { return Current.m_empty_machine; } }
    }
}
