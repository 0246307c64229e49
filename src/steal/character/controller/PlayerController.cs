/*
 * Drives the player character from touch input and handles its weapons, gadgets and damage. init
 * feeds the touch device into a PlayerMotorInput, which drives a PlayerMotorController that moves
 * a CharacterMotor built on the capsule collider. Update reads input, shooting and the active
 * gadget each frame, and FixedUpdate advances the motor each physics step. Motor and shot events
 * are relayed through controllerMoved and weapon swaps through weaponChanged. Death goes to both
 * the view's dispatcher and the level dispatcher, the latter with the player's position.
 */
using UnityEngine;
   using strange.extensions.signal.impl;
   using strange.extensions.mediation.impl;
   using steal.weapon;
   using steal.game;
   using steal.gadget;
   using steal.character.model;
   using strange.extensions.injector.api;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace steal.character.controller {

    class PlayerController : EventView {

        [Inject("LevelDispatcher")]
        public IEventDispatcher levelDispatcher {get; set;}

        [Inject]
        public TouchController _inputDevice { get; set; }

        // exposed Signals
        public Signal<int>              controllerMoved = new Signal<int>();
        public Signal<string, string>   weaponChanged = new Signal<string, string>();
        // serialized
        public PlayerControllerProperties movementProperties;
        public string defaultWeapon = "none";
        // components
        public CapsuleCollider capsuleCollider {get; set; }
        public ProjectileWeapon[] weaponList {get; set;}
        public GadgetMonoBehaviour[] gadgetList {get; set;}

        // vars
        public IHealth health = new Health();
        public string currentWeaponName {
            get {return (_selectedWeapon != null) ? _selectedWeapon.weaponName : "none";}
        }
        /// <summary>
        /// Reads 0 when no weapon is selected.
        /// </summary>
        public float currentWeaponRechargeRate {
            get {return (_selectedWeapon != null) ? _selectedWeapon.rechargeRate : 0.0f;}
        }
        public bool isGrounded {
            // Stays false until init has built the motor.
            get { return (_motor != null) ? _motor.isGrounded : false; }
        }


        PlayerMotorInput        _input;
        ICharacterMotor         _motor;
        PlayerMotorController   _motorController;
        CharacterView           _view;

        // components
        ProjectileWeapon        _selectedWeapon;
        GadgetMonoBehaviour     _selectedGadget;

        void Start() {
            base.Start();
            init();
        }

        /// <summary>
        /// Order matters here: weaponList must be filled before EnableWeaponByName(defaultWeapon)
        /// searches it, and the motor and input must exist before the motor controller is built
        /// from them. Input.ResetInputAxes clears any axis values held from before.
        /// </summary>
        internal void init() {
            capsuleCollider = GetComponentInChildren<CapsuleCollider>();
            weaponList      = GetComponentsInChildren<ProjectileWeapon>(true);
            gadgetList      = GetComponentsInChildren<GadgetMonoBehaviour>(true);
            _input           = new PlayerMotorInput(_inputDevice);
            // Needs a Rigidbody on the collider's object; interpolation smooths the rendered
            // motion between physics steps.
            capsuleCollider.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            _motor           = new CharacterMotor(capsuleCollider);
            _motorController = new PlayerMotorController(movementProperties, capsuleCollider.transform, _motor, _input);
            _motorController.controllerMoved.AddListener(MotorMovementHandler);
            
            GameEventListener.AddDamageListener(capsuleCollider.gameObject, DamageEventHandler);
            var mediator = GetComponent<CharacterMediator>();
            mediator.RegisterController();
            EnableWeaponByName(defaultWeapon);
            Input.ResetInputAxes();
            Debug.Log("PlayerController initialized");
        }

        void Update () {
            _motorController.UpdateInput();

            // shoot weapon
            if(_inputDevice.GetButtonDown(TouchController.TouchKey.Shoot)) {
                FireSelectedWeapon();
            }

            if (_selectedGadget != null && _selectedGadget.isStarted) {
                _selectedGadget.UpdateGadget(Time.deltaTime);
            }
        }

        void FixedUpdate() {
            _motorController.UpdateMotor(Time.deltaTime);
        }

        /// <summary>
        /// Refills health, drops to no weapon and reports OnStand, so listeners show the standing
        /// state.
        /// </summary>
        public void RestartPlayer() {
            _motor.Restart();
            _motorController.ClearVelocityAndAccelerations();
            health.AddHealth(health.maxHealth);
            EnableWeaponByName("none");
            MotorMovementHandler(CharacterEvents.OnStand);
        }

	    /* Public
	     */
	    public void EnableWeaponByName(string weaponName) {
            // special case: none or null
            if (string.Equals("none", weaponName, System.StringComparison.OrdinalIgnoreCase)) {
                DisableWeapon();
                weaponChanged.Dispatch(weaponName, "none");
            } else {
                for (int i = 0; i < weaponList.Length; i++) {
                    if (string.Equals(weaponList[i].weaponName, weaponName, System.StringComparison.OrdinalIgnoreCase)) {
                        _selectedWeapon = weaponList[i];
                        // Sends the name as it was requested rather than the weapon's own
                        // spelling, together with the mesh name for that weapon.
                        weaponChanged.Dispatch(weaponName, weaponList[i].properties.weaponMeshName);
                        return;
                    }
                }
            }
	    }

        public void EnableGadgetByName(string gadgetName) {
            // The first case-insensitive match becomes the selected gadget and is activated. If
            // nothing matches, the earlier selection stays.
            for (int i=0; i<gadgetList.Length; i++) {
                if (string.Equals(gadgetList[i].gadgetName, gadgetName, System.StringComparison.OrdinalIgnoreCase)) {
                    _selectedGadget = gadgetList[i];
                    _selectedGadget.Activate();
                    return;
                }
            }
            Debug.Log(gadgetName + " not found");
        }

	    /* Private
	     */
	    void DisableWeapon() {
            _selectedWeapon = null;
	    }

	    void FireSelectedWeapon() {
            if (_selectedWeapon != null) {
                if(_selectedWeapon.Shoot()) {
                    controllerMoved.Dispatch(CharacterEvents.OnShoot);
                }
            }
	    }

	    void MotorMovementHandler(int evt) {
            controllerMoved.Dispatch(evt);
	    }

        void DamageEventHandler(GameObject go, DamageEvent dmgEvt) {
            if (!health.isDead) {
                // let the gadget modify the damage comes in, before processing it
                if (_selectedGadget != null && !_selectedGadget.isFinished) {
                    _selectedGadget.ModifyDamageEvent(dmgEvt);
                }
                // take damage
                health.AddHealth(-((int)System.Math.Ceiling(dmgEvt.amount)));

                if (health.isDead) {
                    dispatcher.Dispatch("DEAD");
                    // Level listeners receive the position where the player died.
                    levelDispatcher.Dispatch(GameEvents.PlayerDead, this.transform.position);
                }
            }
        }
    }
}
