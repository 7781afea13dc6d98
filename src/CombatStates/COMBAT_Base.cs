/*
 * Shared base for the combat states. Each state receives its owning CombatMachine through
 * SetMachine, which must run before any update reads m_machine. Music changes go through
 * ChangeMusicState, gated by m_allow_music. CombatCheck sends the machine back to Anonymous
 * whenever the drama state is neither combat state.
 */
namespace DynamicMusic.CombatStates
{
    using DynamicMusic.Machines;
    using DynamicMusic.Managers.PlayerConditions;
    using DynamicMusic.Machine;
    using UnityEngine;

    public class COMBAT_Base : MachineState<COMBAT_Base>
    {
        protected CombatMachine m_machine;
        private bool m_allow_music = true;

        protected void ChangeMusicState(MUS_State state)
        {
            if(m_allow_music)
                MusicManager.Machine.ChangeState(state);
        }

        public void SetMachine(CombatMachine machine)
        {
            m_machine = machine;
        }

        protected bool CombatCheck()
        {
            if (!InCombat)
            {
                m_machine.ChangeState(eCombatState.Anonymous);
                // Returns false after switching, so the caller skips its own checks for this tick.
                return false;
            }

            return true;
        }

        protected bool InCombat => DramaManager.CurrentStateEnum == DRAMA_State.COMBAT_REGULAR || DramaManager.CurrentStateEnum == DRAMA_State.COMBAT_HIDDEN;
    }
}
