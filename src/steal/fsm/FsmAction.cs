namespace steal.fsm
{
    /// <summary>
    /// Behaviour of an FSM state: entered and exited with it, updated every frame while it is current.
    /// </summary>
    public abstract class FsmAction
    {
        public IFsm fsm;

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate(float dt)
        {
        }

        public virtual void OnExit()
        {
        }
    }
}
