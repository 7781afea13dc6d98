/*
 * Combat state that waits for a combat style to be chosen. While the drama state is a combat
 * state, each tick moves the machine to Exposed or Hidden when it asks for one.
 */
namespace DynamicMusic.CombatStates
{
    public class COMBAT_Anonymous : COMBAT_Base
    {
        public override void Update()
        {
            CommonUpdate();
        }

        public override void SyncUpdate()
        {
            CommonUpdate();
        }

        public void CommonUpdate()
        {
            if (InCombat)
            {
                // Exposed is tested first, so if both flags are set the machine goes Exposed.
                if (m_machine.GoToExposed)
                {
                    m_machine.ChangeState(eCombatState.Exposed);
                    return;
                }

                if (m_machine.GoToHidden)
                {
                    m_machine.ChangeState(eCombatState.Hidden);
                    return;
                }
            }            
        }
    }
}
