/*
 * Combat state for a hidden player. Entering picks tactical hidden music if the configuration
 * enables it, else falls back to exposed music. Each tick it returns to Anonymous out of combat,
 * or switches to Exposed at once when the machine asks, with no timer.
 */
using DynamicMusic.Utils;

namespace DynamicMusic.CombatStates
{
    using DynamicMusic.Machines;
    using DynamicMusic.Managers;
    using UnityEngine;

    public class COMBAT_Hidden : COMBAT_Base
    {
        public override void Enter()
        {
            if (ConfigurationManager.CombatHiddenMusicEnabled)
            {
                ChangeMusicState(MUS_State.COMBAT_HIDDEN_TACTICAL);
            }
            else
            {
                ChangeMusicState(MUS_State.COMBAT_EXPOSED);
            }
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
            
            if(m_machine.GoToExposed)
            {
                m_machine.ChangeState(eCombatState.Exposed);
                return;
            }
            
        }
    }
}
