/*
 * Raises the maximum intensity to at least 60 while the local player's health is below 0.2, and
 * otherwise leaves it unchanged; for example 45 becomes 60 and 80 stays 80.
 */
using DynamicMusic.Machine;
using Player;
using System;

namespace DynamicMusic.Managers.PlayerConditions
{
    public class PlayerConditionHealth : PlayerConditionBase
    {
        public override void CheckOverallMaxIntensity(ref float max_intensity)
        {
            var localPlayerAgent = PlayerManager.GetLocalPlayerAgent();
            if(localPlayerAgent != null && localPlayerAgent.Damage.Health < 0.2f)
            {
                max_intensity = Math.Max(max_intensity, 60.0f);

            }
        }
    }
}
