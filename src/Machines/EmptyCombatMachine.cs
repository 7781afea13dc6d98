/*
 * A CombatMachine variant whose states are all plain COMBAT_Base. It never reports an owner, local
 * ownership, or any reason to go to Exposed or Hidden.
 */
using DynamicMusic.CombatStates;

namespace DynamicMusic.Machines
{
    public class EmptyCombatMachine : CombatMachine
    {
        /// <summary>
        /// The new modifier hides CombatMachine.Setup rather than overriding it, so only a call
        /// through an EmptyCombatMachine reference registers these four states.
        /// </summary>
        public new void Setup()
        {
            m_start_state = new COMBAT_Base();
            SetupEnum<eCombatState>();

            AddState(eCombatState.None, m_start_state);
            AddState(eCombatState.Anonymous, new COMBAT_Base());
            AddState(eCombatState.Hidden, new COMBAT_Base());
            AddState(eCombatState.Exposed, new COMBAT_Base());

            foreach (var state in m_states)
            {
                if (state != null)
                {
                    state.SetMachine(this);
                }
            }
            Reset();
        }

        public override bool GoToExposed
        {
            get { return false; }
        }

        public override bool GoToHidden
        {
            get { return false; }
        }

        public override bool IsLocallyOwned
        {
            get { return false; }
        }

        /// <summary>
        /// With HasOwner always false, Update returns at once and Destroy does nothing.
        /// </summary>
        public override bool HasOwner
        {
            get { return false; }
        }
    }
}
