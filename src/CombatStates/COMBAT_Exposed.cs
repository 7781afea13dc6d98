/*
 * Combat state for an exposed player. Entering sets exposed music and clears both timers. Each
 * tick it adds Clock.Delta to a timer for each request the machine keeps making (Hidden or
 * Survival), zeroes a timer as soon as its request lapses, and switches once a request has held
 * long enough. Update also may post a one-off sound while Clock.Time is within 1 of
 * StateChangeTime, gated by the ScaredWithAlot cooldown.
 */
using DynamicMusic.Utils;

namespace DynamicMusic.CombatStates
{
    using DynamicMusic.Machines;
    using DynamicMusic.Managers;
    using UnityEngine;

    public class COMBAT_Exposed : COMBAT_Base
    {
        private float m_GoToSurvivalTimer;
        private float m_GoHiddenTimer;

        public override void Enter()
        {
            ChangeMusicState(MUS_State.COMBAT_EXPOSED);
            m_GoHiddenTimer = 0;
            m_GoToSurvivalTimer = 0;
        }

        public override void Update()
        {
            // The cooldown of 120 is applied whenever this block runs, even if ExposedToEnemies is
            // 8 or less and no sound plays, so the block runs at most once per cooldown.
            if (Clock.Time - StateChangeTime < 1f && !CoolDownManager.HasCooldown(Data.eCoolDown.ScaredWithAlot))
            {
                if (m_machine.m_playerWatcher.ExposedToEnemies > 8)
                    MusicManager.Machine.Sound.Post(784599545, true);
                CoolDownManager.ApplyCooldown(Data.eCoolDown.ScaredWithAlot, 120);
            }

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

            if (m_machine.GoToSurvival)
            {
                m_GoToSurvivalTimer += Clock.Delta;
            }
            else
            {
                m_GoToSurvivalTimer = 0;
            }

            if (m_machine.GoToHidden)
            {
                m_GoHiddenTimer += Clock.Delta;
            }
            else
            {
                m_GoHiddenTimer = 0;
            }

            // Hidden is tested before Survival, so it wins when both timers are full. Example:
            // with Delta 0.5, the Hidden request must hold five ticks (2.0 is not above 2, 2.5
            // is).
            if (m_GoHiddenTimer > 2)
            {
                m_machine.ChangeState(eCombatState.Hidden);
                return;
            }

            if (m_GoToSurvivalTimer > 4 && ConfigurationManager.SurvivalMusicEnabled)
            {
                m_machine.ChangeState(m_machine.GoToSurvivalExtreme ? eCombatState.Survival_Exposed_Extreme : eCombatState.Survival_Exposed);
                return;
            }
        }
    }
}
