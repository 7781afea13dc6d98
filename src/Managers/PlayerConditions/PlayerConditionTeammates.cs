/*
 * Adds 20 for each player agent in the level that is not alive and raises the maximum intensity to
 * that total if it is higher; two dead players give 40, so a maximum of 30 becomes 40.
 */
using DynamicMusic.Machine;
using Player;
using System;

namespace DynamicMusic.Managers.PlayerConditions
{
    public class PlayerConditionTeammates : PlayerConditionBase
    {
        public override void CheckOverallMaxIntensity(ref float max_intensity)
        {

            var death_intensity = 0.0f;

            for (int i = 0; i < PlayerManager.PlayerAgentsInLevel.Count; i++)
            {
                if (!PlayerManager.PlayerAgentsInLevel[i].Alive)
                {
                    death_intensity += 20.0f;
                }
            }
            max_intensity = Math.Max(death_intensity, max_intensity);
        }
    }
}
