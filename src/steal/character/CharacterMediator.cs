/*
 * Connects a CharacterView to an animation state machine and to the character's controller.
 * OnRegister initialises the view, builds a human or robot machine around one AnimSetReference and
 * sends OnStand, and Update ticks the machine every frame. RegisterController subscribes to a
 * PlayerController, or else to an NPCController. It forwards movement events to the machine,
 * weapon changes to the anim set and mesh, death to the death effects, and NPC damage to the
 * health bar.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using steal.fsm;
using strange.extensions.dispatcher.eventdispatcher.api;
using steal.character.controller;

namespace steal.character
{
	public class CharacterMediator : EventMediator 
	{
		/// <summary>
		/// Stays null for any character type other than human or robot; Update checks for that.
		/// </summary>
		private IFsm _animationFsm;
        private AnimSetReference _animSetRef;
	    /// <summary>
	    /// The last movement event forwarded. It starts at 0, which matches no event, so the first
	    /// event always passes.
	    /// </summary>
	    private int _prevEvt;
        [Inject]
        public CharacterView view { get; set; }

        public override void OnRegister()
	    {
	        view.init();
            if (view.animSet.characterType == CharacterAnimSet.TYPE_HUMAN)
            {
                // Must come before EnableAnimSetByName, which writes into the _animSetRef this
                // call creates.
                _animationFsm = CreateCharacterAnimationFsm();
                // Humans start empty-handed on the grenade anim set, which matches the fallback in
                // GetAnimationSetNameByWeapon; its idle is the first clip played.
                view.EnableWeaponMeshByName("none");
                EnableAnimSetByName("grenade");
                _animationFsm.SendEvent(CharacterEvents.OnStand, null);
            }
            else if (view.animSet.characterType == CharacterAnimSet.TYPE_ROBOT)
            {
                Debug.Log("Robot anim fsm initialize");
                _animationFsm = CreateRobotAnimationFsm();
                _animationFsm.SendEvent(CharacterEvents.OnStand, null);
            }
	    }
      
        public override void OnRemove()
        {
            
        }

        void Update()
        {
            if (_animationFsm != null) _animationFsm.Update(Time.deltaTime);
        }

        /// <summary>
        /// Without a PlayerController, an NPCController is expected. Only players get weapon
        /// changes, and only NPCs get damage updates.
        /// </summary>
        public void RegisterController()
        {
            var player = GetComponent<PlayerController>();
            if (player != null)
            {
                player.controllerMoved.AddListener(OnControllerMoved);
                player.weaponChanged.AddListener(OnWeaponChange);
                player.dispatcher.AddListener("DEAD", OnCharacterDeath);
            }
            else
            {
                var npc = GetComponent<NPCController>();
                npc.controllerMoved.AddListener(OnControllerMoved);
                npc.dispatcher.AddListener("DEAD", OnCharacterDeath);
                npc.dispatcher.AddListener("DAMAGE", OnTakingDamage); 
            }
        }

        IFsm CreateRobotAnimationFsm()
        {
            // Starts on the first set in setData.
            _animSetRef = new AnimSetReference();
            _animSetRef.animSet = view.animSet.setData[0];

            var fsm = new Fsm();
            fsm.CreateState("run");
            fsm.CreateState("idle");
            fsm.CreateState("jumpUp");
            fsm.CreateState("falling");
            fsm.CreateState("landing");
            fsm.CreateState("damage");
            // For the robot, run and idle stop every clip instead of playing one.
            fsm.AddAction("run", new StopAllAnimations(view.anim));
            fsm.BindGlobalEvent(CharacterEvents.OnMoveLeft, "run");
            fsm.BindGlobalEvent(CharacterEvents.OnMoveRight, "run");
            fsm.AddAction("idle", new StopAllAnimations(view.anim));
            fsm.BindGlobalEvent(CharacterEvents.OnStand, "idle");
            fsm.AddAction("jumpUp", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.JumpUp, 0.01f, -1));
            // For the robot, the jump, fall and landing events all lead to idle.
            fsm.BindGlobalEvent(CharacterEvents.OnJump, "idle");
            fsm.AddAction("falling", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Falling, 0.1f, -1));
            fsm.BindGlobalEvent(CharacterEvents.OnFalling, "idle");
            fsm.AddAction("landing", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Landing, 0.1f, -1));
            fsm.BindGlobalEvent(CharacterEvents.OnLanding, "idle");

            return fsm;
        }

		IFsm CreateCharacterAnimationFsm ()
		{
            _animSetRef = new AnimSetReference();
            _animSetRef.animSet = view.animSet.setData[0];
		    
            var fsm = new Fsm ();
            fsm.CreateState ("run");
            fsm.CreateState ("idle");
            fsm.CreateState ("jumpUp");
            fsm.CreateState("falling");
            fsm.CreateState("landing");
            fsm.CreateState("shoot");
            fsm.AddAction("run", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Run, 0.1f, -1));
            fsm.BindGlobalEvent ( CharacterEvents.OnMoveLeft, "run");
            fsm.BindGlobalEvent ( CharacterEvents.OnMoveRight, "run");
            fsm.AddAction ("idle", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Idle, 0.1f, -1));
            fsm.BindGlobalEvent ( CharacterEvents.OnStand, "idle");
            fsm.AddAction("jumpUp", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.JumpUp, 0.01f, -1));
            fsm.BindGlobalEvent(CharacterEvents.OnJump, "jumpUp");
            fsm.AddAction("falling", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Falling, 0.1f, -1));
            fsm.BindGlobalEvent(CharacterEvents.OnFalling, "falling");
            // Landing is the only action with a finish event: once its clip ends it sends OnStand,
            // which returns to idle. The others pass -1 and stay until the next event arrives.
            fsm.AddAction("landing", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Landing, 0.1f, CharacterEvents.OnStand));
            fsm.BindGlobalEvent(CharacterEvents.OnLanding, "landing");
            fsm.AddAction("shoot", new PlayAnimAction(view.anim, _animSetRef, PlayAnimAction.CharacterAnim.Shoot, 0.1f, -1));
            fsm.BindGlobalEvent(CharacterEvents.OnShoot, "shoot"); 
            
            return fsm;
		}

        private void EnableAnimSetByName(string name)
        {
            // The loop has no break, so if several sets share a name the last one wins. With no
            // match, the current set stays.
            for (var i = 0; i < view.animSet.setData.Length; i++)
            {
                if (view.animSet.setData[i].name == name)
                {
                    // Only the shared reference changes here. The clip already playing continues
                    // until the next state entry reads the new names.
                    _animSetRef.animSet = view.animSet.setData[i];
                }
            }
        }
		
		private void OnControllerMoved (int evt)
		{
            // Repeated identical events are dropped, so each change of controller event reaches
            // the machine once and the jump sound plays once per jump.
            if (evt != _prevEvt)
            {
                _animationFsm.SendEvent(evt, null);

                if(evt == CharacterEvents.OnJump)
                {
                    view.PlayJumpSound();
                }
                
                _prevEvt = evt;
            }
		}

        private void OnCharacterDeath()
        {
            view.SpawnDeathFx();
        }

        private void OnTakingDamage(IEvent evt)  
        {
            var data = (CharacterDamageEvt) evt.data;
            // The float cast gives a fraction, so 30 of 120 yields 0.25.
            view.SetHealthbarValue((float)data.currentHealth / data.maxHealth);
        }

        void OnWeaponChange(string weaponName, string weaponMeshName)
        {
            // A mesh name with no match falls back to "grenade".
            var animSetName = view.GetAnimationSetNameByWeapon(weaponMeshName);
            EnableAnimSetByName(animSetName);
            view.EnableWeaponMeshByName(weaponMeshName);
        }
	}
}
