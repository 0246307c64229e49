/*
 * Keeps an NPC's health, weapons and reset state, and relays its events. Awake caches the spawn
 * pose and the child components. Start hooks the collider's damage events, the navigator's
 * movement signal and the level's PlayerRestarted event. Movement and shot events go out through
 * controllerMoved, while damage and death go out on the view's dispatcher as "DAMAGE" and "DEAD".
 * A killed NPC is deactivated until a player restart puts it back at its spawn pose.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.mediation.impl;
using steal.weapon;
using steal.character.model;
using steal.game;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace steal.character.controller {
    /// <summary>
    /// Health snapshot taken right after it changes and sent with "DAMAGE", so listeners can show,
    /// for example, 3 of 5.
    /// </summary>
    public struct CharacterDamageEvt {
        public readonly int currentHealth;
        public readonly int maxHealth;

        public CharacterDamageEvt(int currentHealth, int maxHealth) {
            this.currentHealth = currentHealth;
            this.maxHealth = maxHealth;
        }
    }

    class NPCController : EventView {

        [Inject ("LevelDispatcher")]
        public IEventDispatcher levelDispatcher {get; set;}

        public Signal<int> controllerMoved = new Signal<int>();

        // properties
        public LootDropper lootDropper;
        // components
        public CapsuleCollider  capsuleCollider { get; set; }
        public LineOfSightCone  losCone { get; set; }
        public Navigator2       navigator { get; set; }
        public ProjectileWeapon[] weaponList { get; set; }

        // vars
        public IHealth health = new Health();

        /// <summary>
        /// Spawn pose captured in Awake, before anything has moved the NPC; OnPlayerRestart puts it
        /// back here.
        /// </summary>
        Vector3 _startPosition;
        Quaternion _startRotation;

        void Awake() {
            _startPosition = transform.position;
            _startRotation = transform.rotation;
            capsuleCollider = GetComponentInChildren<CapsuleCollider>();
            losCone = GetComponentInChildren<LineOfSightCone>();
            navigator = GetComponentInChildren<Navigator2>();
            weaponList = GetComponentsInChildren<ProjectileWeapon>(true);
        }

        void Start() {
            base.Start();
            GameEventListener.AddDamageListener(capsuleCollider.gameObject, DamageEventHandler);
            var mediator = GetComponent<CharacterMediator>();
            mediator.RegisterController();
	        navigator.controllerMoved.AddListener(MotorMovementHandler);
            
            levelDispatcher.AddListener(GameEvents.PlayerRestarted, OnPlayerRestart);
        }
		
        public void Shoot() {
            // Only the first weapon in the list fires, and not while the navigator is paused.
            // OnShoot goes out only when Shoot reports a shot.
            if (weaponList.Length != 0 && !navigator.isPaused && weaponList[0].Shoot()) {
                controllerMoved.Dispatch(CharacterEvents.OnShoot);
            }
        }

        void MotorMovementHandler(int evt) {
            controllerMoved.Dispatch(evt);
        }
        
        void DamageEventHandler(GameObject go, DamageEvent dmgEvt) {

            // Hits on an NPC that is already dead are ignored. The amount is cast to int, which
            // truncates: 2.7 costs 2 and 0.5 costs nothing.
            if (!health.isDead) {
                // take damage
                health.AddHealth(-(int)dmgEvt.amount);
                // notify HUD for damage received
                dispatcher.Dispatch("DAMAGE", new CharacterDamageEvt(health.currentHealth, health.maxHealth));
            
                if (health.isDead) {
                    dispatcher.Dispatch("DEAD");
                    if (lootDropper != null) {
                        lootDropper.SpawnLootItem();
                    }
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The object stays inactive while health, pose, cone, navigator and FSM are reset, so no
        /// FixedUpdate on it or its children runs on a half-reset state. The final "DAMAGE"
        /// refreshes listeners with the restored health.
        /// </summary>
        void OnPlayerRestart() {
            gameObject.SetActive(false);
            // reset health
            health.AddHealth(health.maxHealth);
            // reset position to origin
            transform.position = _startPosition;
            transform.rotation = _startRotation;
            // reset los props
            losCone.Restart();
            // reset navigator
            navigator.Restart();
            var fsm = GetComponent<PlayMakerFSM>();
            if (fsm != null) {
                fsm.Fsm.Reinitialize();
            }
            gameObject.SetActive(true);
            // notify HUD for damage received
            dispatcher.Dispatch("DAMAGE", new CharacterDamageEvt(health.currentHealth, health.maxHealth));
        }
    }
}
