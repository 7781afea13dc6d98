/*
 * Extreme survival state for an exposed player. It follows the normal survival exposed flow with
 * extreme music, but has no epic-moment branch and no further escalation. A Hidden request held
 * above 2 always leads to Survival_Hidden.
 */
using DynamicMusic.Data;

namespace DynamicMusic.CombatStates
{
    public class COMBAT_SurvivalExposedExtreme : COMBAT_SurvivalBase
    {
        private float m_GoHiddenTimer;

        public override void Enter()
        {
            ChangeMusicState(MUS_State.COMBAT_SURVIVAL_NORMAL_EXTREME);

            m_GoHiddenTimer = 0;
        }

        private void CommonUpdate()
        {
            if (!CombatCheck())
            {
                return;
            }

            CheckSurvivalStatus();

            // The low-enemy check runs before the hide timer, so it wins when both are due.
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
                m_machine.ChangeState(eCombatState.Survival_Hidden);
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
