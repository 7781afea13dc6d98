/*
 * Shared timer for the survival states: it adds Clock.Delta while EnemiesSeen is below 15 and
 * resets otherwise. GoBackToRegular turns true once the timer is above 2.
 */
namespace DynamicMusic.CombatStates
{
    public class COMBAT_SurvivalBase : COMBAT_Base
    {
        protected float m_GoToNormalTimer;

        protected void CheckSurvivalStatus()
        {
            if (m_machine.m_playerWatcher.EnemiesSeen < 15)
            {
                m_GoToNormalTimer += Clock.Delta;
            }
            else
            {
                m_GoToNormalTimer = 0;
            }
        }

        protected bool GoBackToRegular => m_GoToNormalTimer > 2;
    }
}
