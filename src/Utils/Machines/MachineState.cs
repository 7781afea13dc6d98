namespace DynamicMusic.Utils.Machines
{
    /// <summary>
    /// T is the concrete state type itself, so m_machine runs states of that same type.
    /// </summary>
    public class MachineState<T> : BaseState where T : MachineState<T>
    {
        public StateMachine<T> m_machine;
    }
}
