/*
 * Extra music state: CombatApex, given the explicit value 20.
 */
namespace DynamicMusic.Data
{
    public enum ExtraMusicState
    {
        CombatApex = 20
    }
}
