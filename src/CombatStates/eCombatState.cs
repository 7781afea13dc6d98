/*
 * Keys for combat states, passed to the combat machine's ChangeState.
 */
namespace DynamicMusic.CombatStates
{
    public enum eCombatState
    {
        None,
        Anonymous,
        Exposed,
        Hidden,
        Survival_Exposed,
        Survival_Exposed_Extreme,
        Survival_Hidden,
        Survival_Epic_Moment
    }
}
