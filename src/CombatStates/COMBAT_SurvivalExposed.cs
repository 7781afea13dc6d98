/*
 * Normal survival state for an exposed player. Entering sets survival music and clears the hide
 * timer. Each tick it drops back to regular Exposed when the low-enemy timer passes 2, and moves
 * to a hidden survival state after a Hidden request holds above 2. Otherwise it escalates to the
 * extreme variant as soon as the machine flags it.
 */
namespace DynamicMusic.CombatStates
{
    public class COMBAT_SurvivalExposed : COMBAT_SurvivalBase
    {
        private float m_GoHiddenTimer;

        public override void Enter()
        {
            ChangeMusicState(MUS_State.COMBAT_SURVIVAL_NORMAL);
            m_GoHiddenTimer = 0;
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
                m_machine.ChangeState(eCombatState.Exposed);
                return;
            }

            
            if (m_machine.GoToHidden)
            {
                m_GoHiddenTimer += Clock.Delta;
            }
            else
            {
                m_GoHiddenTimer = 0;
            }

            if (m_GoHiddenTimer > 2)
            {
                // The epic-moment flag turns the hide into Survival_Epic_Moment instead of
                // Survival_Hidden.
                m_machine.ChangeState(m_machine.GoToEpicMoment ? eCombatState.Survival_Epic_Moment : eCombatState.Survival_Hidden);
                return;
            }


            if (m_machine.GoToSurvivalExtreme)
            {
                m_machine.ChangeState(eCombatState.Survival_Exposed_Extreme);
                return;
            }
          
        }

        public override void SyncUpdate()
        {
            CommonUpdate();
        }

        public override void Update()
        {
            CommonUpdate();
        }
    }
}
