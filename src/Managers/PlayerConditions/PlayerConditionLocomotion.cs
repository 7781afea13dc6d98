/*
 * Raises the maximum intensity to at least 40 while the local player is running; a missing player
 * or locomotion leaves it unchanged. For example, 25 becomes 40.
 */
using DynamicMusic.Machine;
using Player;
using System;

namespace DynamicMusic.Managers.PlayerConditions
{
    public class PlayerConditionLocomotion : PlayerConditionBase
    {
        public override void CheckOverallMaxIntensity(ref float max_intensity)
        {
            var localPlayerAgent = PlayerManager.GetLocalPlayerAgent();
            if (localPlayerAgent != null && localPlayerAgent.Locomotion != null && localPlayerAgent.Locomotion.IsRunning)
            {
                max_intensity = Math.Max(max_intensity, 40.0f);

            }
        }
    }
}
