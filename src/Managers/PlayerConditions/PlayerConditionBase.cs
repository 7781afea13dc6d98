/*
 * Base class for player conditions. Both hooks take a value by reference and leave it unchanged
 * unless a subclass overrides them.
 */
using DynamicMusic.Data;

namespace DynamicMusic.Managers.PlayerConditions
{
    public class PlayerConditionBase
    {


        public virtual void CheckOverallMaxIntensity(ref float max_intensity)
        {
        }

        public virtual void GetBonusOnCost(ref float cost)
        {
        }
    }
}
