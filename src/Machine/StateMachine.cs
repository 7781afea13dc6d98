/*
 * Holds states in an array indexed by enum value and switches between them, calling the hooks that
 * match ownership. A subclass calls SetupEnum to size the array and registers each state with
 * AddState. It needs m_start_state set before Reset, and Reset run before ChangeState or
 * UpdateState.
 */
using System;

namespace DynamicMusic.Machine
{
    public class StateMachine<T> where T : MachineState<T>
    {
        public T[] m_states;
        protected T m_start_state;
        protected T m_last_state;
        protected T m_current_state;
        protected float m_last_state_change_t;
        protected bool m_IsSetup;

        public virtual bool IsLocallyOwned => true;

        /// <summary>
        /// Setup runs before m_machine is assigned, so a state's Setup cannot reach its machine or
        /// StateChangeTime.
        /// </summary>
        protected T AddState(int stateID, T instance)
        {
            instance.Setup();
            instance.m_machine = this;
            m_states[stateID] = instance;
            return instance;
        }

        protected virtual T AddState(Enum stateEnum, T stateInstance)
        {
            int stateID = Convert.ToInt32(stateEnum);
            return AddState(stateID, stateInstance);
        }

        protected void SetupEnum<E>() where E : Enum
        {
            // The array length equals the number of enum members, so enum values used as IDs must
            // run from 0 to count-1. Any other value indexes out of range.
            int stateCount = Enum.GetValues(typeof(E)).Length;
            m_states = new T[stateCount];
        }

        protected void ChangeState(Enum state)
        {
            int stateID = Convert.ToInt32(state);
            ChangeState(stateID);
        }

        protected void ChangeState(int stateID)
        {
            var state = m_states[stateID];
            // Changing to the current state does nothing: no hooks run and the change time stays
            // the same.
            if (m_current_state != state)
            {
                m_last_state = m_current_state;
                m_current_state = state;

                if (IsLocallyOwned)
                {
                    // The old state's exit hook runs before the new state's enter hook, and
                    // m_current_state already points at the new state during both.
                    m_last_state.Exit();
                    m_current_state.Enter();
                }
                else
                {
                    m_last_state.SyncExit();
                    m_current_state.SyncEnter();
                }

                m_last_state_change_t = Clock.Time;
            }
        }

        /// <summary>
        /// The machine rests on m_start_state, so the next ChangeState has a state to exit.
        /// </summary>
        public void Reset()
        {
            m_last_state = null;
            m_current_state = m_start_state;
        }

        /// <summary>
        /// Runs the current state's Update when locally owned, else its SyncUpdate.
        /// </summary>
        public void UpdateState()
        {
            if (IsLocallyOwned)
            {
                m_current_state.Update();
            }
            else
            {
                m_current_state.SyncUpdate();
            }
        }

        /// <summary>
        /// The time of the last real state change.
        /// </summary>
        public float StateChangeTime => m_last_state_change_t;

        public virtual void OnLevelCleanUp()
        {
        }
    }
}
