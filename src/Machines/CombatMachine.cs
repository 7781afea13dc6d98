/*
 * A per-player combat state machine whose state choices come from that player's
 * PlayerAgentWatcher. SetOwner binds a player, creates and sets up its watcher, enters Anonymous,
 * records itself as the local machine if the player is local, and subscribes Update to
 * CombatManager's update delegate. Destroy undoes those steps. Each Update refreshes the watcher
 * and then runs UpdateState. The GoTo properties combine the owner's enemy visibility, what
 * watched teammates face, the number of enemies seen and current tension intensity. Setup must run
 * before SetOwner so the states exist.
 */
using System;
using DynamicMusic.CombatStates;
using DynamicMusic.Extended;
using DynamicMusic.Managers;
using DynamicMusic.Utils;
using DynamicMusic.Machine;
using Player;
using UnityEngine;

namespace DynamicMusic.Machines
{
    public class CombatMachine : StateMachine<COMBAT_Base>
    {
        public static eCombatState State;

        /// <summary>
        /// Every non-null registered state receives this machine before Reset runs.
        /// </summary>
        public void Setup()
        {
            m_start_state = new COMBAT_Base();
            SetupEnum<eCombatState>();

            AddState(eCombatState.None, m_start_state);
            AddState(eCombatState.Anonymous, new COMBAT_Anonymous());
            AddState(eCombatState.Hidden, new COMBAT_Hidden());
            AddState(eCombatState.Exposed, new COMBAT_Exposed());
            AddState(eCombatState.Survival_Hidden, new COMBAT_SurvivalHidden());
            AddState(eCombatState.Survival_Exposed, new COMBAT_SurvivalExposed());
            AddState(eCombatState.Survival_Exposed_Extreme, new COMBAT_SurvivalExposedExtreme());
            AddState(eCombatState.Survival_Epic_Moment, new COMBAT_SurvivalEpicMoment());

            foreach (var state in m_states)
            {
                if (state != null)
                {
                    state.SetMachine(this);
                }
            }
            Reset();
        }

        /// <summary>
        /// Forwards level cleanup to every non-null state.
        /// </summary>
        public override void OnLevelCleanUp()
        {
            foreach (var state in m_states)
            {
                if (state != null)
                {
                    state.OnLevelCleanUp();
                }
            }
        }

        private bool m_locally_owned;
        private PlayerAgent m_owner;
        private eCombatState m_current_stateEnum;

        public virtual bool HasOwner
        {
            get { return m_owner != null; }
        }

        public void SetOwner(PlayerAgent owner)
        {
            // A second call while owned is ignored, so the watcher and the update subscription are
            // never doubled.
            if (HasOwner)
            {
                return;
            }
            m_locally_owned = owner.IsLocallyOwned;
            m_owner = owner;
            m_playerWatcher = new PlayerAgentWatcher();
            m_playerWatcher.Setup(owner);
            ChangeState(eCombatState.Anonymous);
            if(m_locally_owned)
            {
                CombatManager.LocalMachine = this;
            }

            // This subscription is what drives Update; Destroy removes it again.
            CombatManager.Current.m_updateAction += this.Update;
        }

        public void Destroy()
        {
            // Does nothing without an owner. While the owner is still set it first switches to
            // None, then clears the local-machine link only if this machine held it, and finally
            // unsubscribes Update.
            if (!HasOwner)
            {
                return;
            }
            ChangeState(eCombatState.None);
            if(m_locally_owned)
            {
                CombatManager.LocalMachine = null;
            }
            m_locally_owned = false;
            m_owner = null;
            m_playerWatcher.Destroy();
            m_playerWatcher = null;
            CombatManager.Current.m_updateAction -= this.Update;
            Reset();
        }

        public override bool IsLocallyOwned
        {
            get { return m_locally_owned; }
        }

        public PlayerAgentWatcher m_playerWatcher;

        /// <summary>
        /// Looks at every other owned machine whose player this watcher currently sees.
        /// canSeeExposed is set if any of those players is under attack, and canSeeHidden if any is
        /// not. Seeing one teammate under attack and one not sets both.
        /// </summary>
        public void CheckPlayerWatcherStates(out bool canSeeExposed, out bool canSeeHidden)
        {
            canSeeExposed = false;
            canSeeHidden = false;
            foreach (var machine in CombatManager.Machines)
            {

                if(machine == null || Equals(machine) || !machine.HasOwner)
                {
                    continue;
                }

                if (!m_playerWatcher.IsPlayerDescriptorVisible(machine.Owner.CharacterID))
                {
                    continue;
                }

                if (machine.m_playerWatcher.UnderAttack)
                {
                    canSeeExposed = true;
                }
                else
                {
                    canSeeHidden = true;
                }
            }
        }

        /// <summary>
        /// True when any tracked enemy has visibility above zero, or a visible teammate is under
        /// attack.
        /// </summary>
        public virtual bool GoToExposed
        {
            get
            {
                bool goToExposed = false;

                if (m_playerWatcher.GetHighestEnemyVisibility() > 0)
                {
                    goToExposed = true;
                }
                CheckPlayerWatcherStates(out var canSeeExposed, out var canSeeHidden);

                if(canSeeExposed)
                {
                    goToExposed = true;
                }
                
                return goToExposed;
            }
        }

        /// <summary>
        /// True only when no enemy has visibility and no visible teammate is under attack. Because
        /// visibility never drops below 0, this is the negation of GoToExposed for the same watcher
        /// values.
        /// </summary>
        public virtual bool GoToHidden
        {
            get
            {
                bool goToHidden = false;
                if (m_playerWatcher.GetHighestEnemyVisibility() == 0)
                {
                    goToHidden = true;
                }

                CheckPlayerWatcherStates(out var canSeeExposed, out var canSeeHidden);

                if (canSeeExposed)
                {
                    goToHidden = false;
                }

                return goToHidden;
            }
        }

        /// <summary>
        /// All three survival checks need intensity above 90 and differ only in the seen-enemy
        /// threshold: 20, 30 or 40. With 35 seen enemies at intensity 95, Survival and EpicMoment
        /// are true and Extreme is false.
        /// </summary>
        public bool GoToSurvival
        {
            get { return m_playerWatcher.EnemiesSeen > 20 && GameManagers<TensionTrackerManager>.Current.CurrentIntensity > 90.0f; }
        }

        public bool GoToSurvivalExtreme
        {
            get { return m_playerWatcher.EnemiesSeen > 40 && GameManagers<TensionTrackerManager>.Current.CurrentIntensity > 90.0f; }
        }

        public bool GoToEpicMoment
        {
            get
            {
                return m_playerWatcher.EnemiesSeen > 30 && GameManagers<TensionTrackerManager>.Current.CurrentIntensity > 90.0f;
            }
        }

        public void Update()
        {
            // Machines without an owner skip both the watcher refresh and state selection.
            if (!HasOwner)
            {
                return;
            }
            m_playerWatcher.Update();
            UpdateState();
        }

        /// <summary>
        /// Records the enum first so CurrentStateEnum matches the request. The cast to Enum selects
        /// the base overload instead of calling this method again.
        /// </summary>
        public void ChangeState(eCombatState state)
        {
            if (HasOwner)
            {
                DebugLogger.Warn("Now changing to state  " + state.ToString() + " for characterID " + Owner.CharacterID);
            }
            m_current_stateEnum = state;
            ChangeState((Enum)state);
        }

        public PlayerAgent Owner
        {
            get { return m_owner; }
        }

        public eCombatState CurrentStateEnum
        {
            get { return m_current_stateEnum; }
        }
    }
}
