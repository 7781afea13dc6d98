/*
 * Defines the hooks a state machine calls on its states: Enter, Exit and Update when the machine
 * is locally owned, and their Sync variants otherwise.
 */
namespace DynamicMusic.Machine
{
    public class BaseState
    {
        public byte ENUM_ID;

        public virtual void Enter()
        {
        }

        public virtual void SyncEnter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void SyncExit()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void SyncUpdate()
        {
        }

        public virtual void OnLevelCleanUp()
        {
        }

        public virtual void Setup()
        {
        }
    }

    /// <summary>
    /// The self-referencing constraint lets StateMachine&lt;T&gt; store and return the concrete
    /// state type. AddState assigns m_machine.
    /// </summary>
    public class MachineState<T> : BaseState where T : MachineState<T>
    {
        public StateMachine<T> m_machine;

        public float StateChangeTime => m_machine.StateChangeTime;
    }
}
