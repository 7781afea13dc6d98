/*
 * Cooldown keys; COMBAT_Exposed applies ScaredWithAlot to limit its sound cue.
 */
namespace DynamicMusic.Data
{
    public enum eCoolDown
    {
        ScaredWithAlot
    }
}
