/*
 * Hidden survival state: entering sets hidden survival music. Each tick it returns to regular
 * Hidden once the low-enemy timer passes 2, or goes to Survival_Exposed, never the extreme
 * variant, when the machine asks for Exposed.
 */
using DynamicMusic.Machines;
using DynamicMusic.Managers;

namespace DynamicMusic.CombatStates
{
    public class COMBAT_SurvivalHidden : COMBAT_SurvivalBase
    {
        public override void Enter()
        {
            ChangeMusicState(MUS_State.COMBAT_SURVIVAL_HIDDEN);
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
                m_machine.ChangeState(eCombatState.Survival_Exposed);


                return;
            }
        }
    }
}
