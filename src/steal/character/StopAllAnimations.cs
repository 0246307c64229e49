/*
 * A state machine action that stops every clip on the given Animation when its state is entered;
 * the robot uses it for run and idle.
 */
using steal.fsm;

namespace steal.character
{
    public class StopAllAnimations : FsmAction
    {
        private UnityEngine.Animation _anim;

        public StopAllAnimations(UnityEngine.Animation animator)
        {
            _anim = animator;
        }

        public override void OnEnter()
        {
            _anim.Stop();
        }
    }
}
