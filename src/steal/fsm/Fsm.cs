using System.Collections.Generic;

namespace steal.fsm
{
    /// <summary>
    /// Named states holding actions; global events move from any state to the state bound to them.
    /// </summary>
    public class Fsm : IFsm
    {
        private Dictionary<string, List<FsmAction>> _states = new Dictionary<string, List<FsmAction>>();
        private Dictionary<int, string> _globalEvents = new Dictionary<int, string>();
        private List<FsmAction> _current;
        // Counts transitions, so a loop over a state's actions stops once one of them has left it.
        private int _transitions;

        public void CreateState(string name)
        {
            _states[name] = new List<FsmAction>();
        }

        public void AddAction(string stateName, FsmAction action)
        {
            action.fsm = this;
            _states[stateName].Add(action);
        }

        public void BindGlobalEvent(int evt, string state)
        {
            _globalEvents[evt] = state;
        }

        /// <summary>
        /// Exits the current state's actions and enters those of the state bound to evt (again, if
        /// it is the current one); an unbound event does nothing. data is not used by the actions.
        /// </summary>
        public void SendEvent(int evt, object data)
        {
            string stateName;
            if (!_globalEvents.TryGetValue(evt, out stateName))
            {
                return;
            }

            int transition = ++_transitions;
            if (_current != null)
            {
                for (int i = 0; i < _current.Count; i++)
                {
                    _current[i].OnExit();
                }
            }

            _current = _states[stateName];
            for (int i = 0; i < _current.Count && transition == _transitions; i++)
            {
                _current[i].OnEnter();
            }
        }

        /// <summary>
        /// Per-frame update of the current state's actions.
        /// </summary>
        public void Update(float dt)
        {
            if (_current == null)
            {
                return;
            }

            List<FsmAction> actions = _current;
            int transition = _transitions;
            for (int i = 0; i < actions.Count && transition == _transitions; i++)
            {
                actions[i].OnUpdate(dt);
            }
        }
    }
}
