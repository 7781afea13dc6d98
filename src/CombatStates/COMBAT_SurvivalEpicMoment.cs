/*
 * Survival state with slammer music. Each tick it drops to regular Hidden once the low-enemy timer
 * passes 2. Otherwise, when the machine asks for Exposed, it goes to a survival exposed state.
 */
using DynamicMusic.Machines;
using DynamicMusic.Managers;

namespace DynamicMusic.CombatStates
{
    public class COMBAT_SurvivalEpicMoment : COMBAT_SurvivalBase
    {
        public override void Enter()
        {
            ChangeMusicState(MUS_State.COMBAT_SURVIVAL_SLAMMER);
        }

        public override void Update()
        {
            CommonUpdate();
        }

        public override void SyncUpdate()
        {
            CommonUpdate();
        }

        private void CommonUpdate()
        {
            if (!CombatCheck())
            {
                return;
            }
            
            CheckSurvivalStatus();

            if (GoBackToRegular)
            {
                m_machine.ChangeState(eCombatState.Hidden);
                return;
            }
            
            if(m_machine.GoToExposed)
            {
                // Picks the extreme variant when the machine flags extreme survival, else the
                // normal one.
                m_machine.ChangeState(m_machine.GoToSurvivalExtreme ? eCombatState.Survival_Exposed_Extreme : eCombatState.Survival_Exposed);
                
                return;
            }
        }

    }
}
