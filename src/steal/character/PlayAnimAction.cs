/*
 * A state machine action that cross-fades to one logical animation, such as idle, run or jump,
 * using the clip name held by the shared AnimSetReference. When the clip finishes it can
 * optionally send an event back to its state machine.
 */
using steal.fsm;
using UnityEngine;

namespace steal.character
{
    public class PlayAnimAction : FsmAction
    {
        public enum CharacterAnim { Idle, Run, JumpUp, Falling, Landing, Shoot }

        private Animation _animator;
        private AnimSetReference _animSet;
        private CharacterAnim _anim;
        private float _blendTime;
        /// <summary>
        /// A value of -1 turns the finish check off.
        /// </summary>
        private int _onFinishEvent;
        private AnimationState _animState;
        private string _clipName;

        public PlayAnimAction(Animation animator, AnimSetReference animSet, CharacterAnim anim, float blendTime, int onFinishEvent = -1)
        {
            _animator = animator;
            _animSet = animSet;
            _anim = anim;
            _blendTime = blendTime;
            _onFinishEvent = onFinishEvent;
            _clipName = GetAnimation(_anim);
            _animState = _animator[GetAnimation(_anim)]; 
        }

        public override void OnEnter()
        {
            // Looked up again on each entry so the current set from the shared reference is used,
            // for the clip played and the state its finish is read from.
            _clipName = GetAnimation(_anim);
            _animState = _animator[_clipName];
            // StopSameLayer fades out only clips on the target clip's layer.
            _animator.CrossFade(_clipName, _blendTime, UnityEngine.PlayMode.StopSameLayer);
        }

        public override void OnUpdate(float dt)
        {
            if (_onFinishEvent != -1)
            {
                // A clip counts as finished once its state is disabled, as when a Once clip ends,
                // or once its time passes its length. The event is sent on every update while this
                // holds.
                if (!_animState.enabled || _animState.time > _animState.length)
                {
                    fsm.SendEvent(_onFinishEvent, null);
                }
            }
        }

        public override void OnExit()
        {
        }

        private string GetAnimation(CharacterAnim anim)
        {
            var animSet = _animSet.animSet;

            switch (anim)
            {
                case CharacterAnim.Idle:
                    return animSet.idle;
                case CharacterAnim.Run:
                    return animSet.run;
                case CharacterAnim.JumpUp:
                    return animSet.jumpUp;
                case CharacterAnim.Falling:
                    return animSet.falling;
                case CharacterAnim.Landing:
                    return animSet.jumpLand;
                case CharacterAnim.Shoot:
                    return animSet.shoot;
                // The default branch falls back to idle.
                default:
                    return animSet.idle;
            }
        }
    }
}
