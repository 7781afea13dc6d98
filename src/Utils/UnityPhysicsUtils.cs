/*
 * Tests line of sight by raycasting against the world layer mask; any world hit between the two
 * points counts as blocked.
 */
using Agents;
using UnityEngine;

namespace DynamicMusic.Utils
{
    public static class UnityPhysicsUtils
    {
        public static bool IsPositionVisible(Vector3 from, Vector3 to)
        {
            Ray ray = new Ray();
            ray.origin = from;
            Vector3 dir = to - from;
            // The length is taken before Normalize, so the ray stops at the target and ignores
            // geometry behind it.
            float distance = dir.magnitude;
            dir.Normalize();
            ray.direction = dir;

            RaycastHit raycastHit = default(RaycastHit);
            if (Physics.Raycast(ray, out raycastHit, distance, LayerManager.MASK_WORLD))
            {
                return false;
            }
            return true;
        }

        public static bool IsAgentVisibleToAnother(Agent a, Agent b)
        {
            // Counts b as visible if a's eye reaches either b's eye or b's Position; the second
            // ray runs only when the first is blocked.
            if (IsPositionVisible(a.EyePosition, b.EyePosition))
            {
                return true;
            }
            if (IsPositionVisible(a.EyePosition, b.Position))
            {
                return true;
            }
            return false;
        }
    }
}
