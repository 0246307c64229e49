/*
 * Moves a side-scrolling character one frame at a time. Input is polled into a PlayerMotorInput,
 * then velocity is built from ground or air acceleration, jump impulses and gravity. That velocity
 * goes to the ICharacterMotor as a displacement, and is then re-derived from how far the transform
 * actually moved. Landing, jumping, falling, moving and standing are dispatched as ints through
 * controllerMoved. UpdateMotor reads the horizontal input and jump timestamps left by the latest
 * UpdateInput call. Platform carrying depends on the motor's collision callback recording a
 * surface hit from above during Move, which the following update consumes.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace steal.character.controller
{
    public class PlayerMotorController
    {
        public enum MotorMovedEvent
        {
            Left,
            Right,
            Jumping,
            Landing,
            Falling,
            Standing
        }

        private steal.character.model.PlayerControllerProperties properties;

        private ICharacterMotor _motor;
        private Transform _transform;
        private PlayerMotorInput _input;

        public Signal<int> controllerMoved = new Signal<int>();
        public Vector3 velocity = Vector3.zero;
        
        /// <summary>
        /// World y the full long jump would reach from the take-off point, so UpdateJump can tell
        /// whether cutting to the short jump still lowers the apex.
        /// </summary>
        private float maxTargetJumpHeight;

        private float jumpStartTime;

        private bool jumping;
        private bool jumpVelocityAdjusted;
        private bool isOnAir;
        private bool m_climbing;
        private bool onLadder;
        private bool jumpingEnabled = true;

        private float currentWalkAcceleration;
        private float currentAirAcceleration;

        /// <summary>
        /// Starting at float.MaxValue makes the delay in JumpButtonPressed huge, so no jump fires
        /// before the first real press.
        /// </summary>
        private float jumpButtonLastTimePressed = float.MaxValue;
        private float jumpButtonLastTimeReleased;

        private Transform activePlatform;
        private Vector3 activeLocalPlatformPoint = Vector3.zero;
        private Vector3 activeGlobalPlatformPoint = Vector3.zero;
        private Vector3 _platformPosLast = Vector3.zero;

        public PlayerMotorController(steal.character.model.PlayerControllerProperties movementDTO,
            Transform transform, ICharacterMotor motor,
            PlayerMotorInput input)
        {
            properties = movementDTO;
            _transform = transform;
            _motor = motor;
            _input = input;

            // OnMotorCollision runs while _motor.Move resolves collisions, which is how
            // activePlatform gets set during MyUpdate.
            _motor.motorCollided += OnMotorCollision;
        }

        public void ClearVelocityAndAccelerations()
        {
            velocity = Vector3.zero;
            currentAirAcceleration = 0;
            currentWalkAcceleration = 0;
        }

        public void UpdateInput()
        {
            _input.ReadInput();

            // Timestamps are kept instead of a flag so a press shortly before landing can still
            // start a jump once grounded, within the window in JumpButtonPressed.
            if (_input.jumpButtonDown)
                jumpButtonLastTimePressed = Time.time;

            if (_input.jumpButtonReleased)
                jumpButtonLastTimeReleased = Time.time;

            if (_input.leftOrRightReleased)
            {
                currentAirAcceleration = 0;
            }
        }

        public void UpdateMotor(float dt)
        {
            MyUpdate(dt);
        }

        private void MyUpdate(float dt)
        {
            if (_motor.isGrounded)
            {
                jumping = false;
                currentAirAcceleration = 0;

                // Runs once per touchdown: downward speed is cleared so it does not keep pushing
                // into the ground, and the landing event fires only on the air-to-ground change.
                if (isOnAir)
                {
                    isOnAir = false;
                    velocity.y = Mathf.Max(velocity.y, 0);
                    OnMotorMoved(CharacterEvents.OnLanding);
                }

                ApplyGroundMotion(dt, _input.horizInput);

                // Accelerations are reset so take-off starts with no leftover ramp from walking.
                if (JumpButtonPressed() && jumpingEnabled)
                {
                    StartJump();
                    currentAirAcceleration = 0;
                    currentWalkAcceleration = 0;
                    OnMotorMoved(CharacterEvents.OnJump);
                }
            }
            else
            {
                isOnAir = true;

                if (jumping)
                {
                    UpdateJump();
                }

                if (!m_climbing)
                {

                    ApplyAirMotion(dt, _input.horizInput);
                }

                // Dispatched on every airborne frame while descending, not just once.
                if (velocity.y < 0)
                {
                    OnMotorMoved(CharacterEvents.OnFalling);
                }
            }

            if (!m_climbing)
            {
                ApplyGravity(dt);
            }
            else
            {
                ApplyGroundMotion(dt, _input.horizInput);
            }

            if (onLadder == false)
            {
                m_climbing = false;
            }

            // Caps fall speed at 20 units per second.
            velocity.y = Mathf.Max(velocity.y, -20);

            // Zeroing z keeps motion in the XY plane.
            velocity.z = 0;

            //Move With Platform
            MoveWithPlatform();
            // Sampled after the platform displacement, so platform movement is left out of the
            // velocity derived below.
            Vector3 pos = _transform.position;

            _motor.Move(velocity * dt);

            Vector3 lastVelocity = velocity;

            // Velocity becomes what the motor actually achieved, so blocked motion loses its
            // speed: asking for 5 units/s into a wall that stops the character gives velocity.x of
            // 0.
            velocity = (_transform.position - pos) / dt;

            // Upward displacement that the velocity did not ask for is not kept as upward speed.
            if (lastVelocity.y <= 0 && velocity.y > 0)
            {
                velocity.y = 0;
            }

            //Climbing
            if (m_climbing)
            {
                velocity.y = 0;
            }

            // Stores the platform position only if a collision during this frame's Move set
            // activePlatform; the next frame's MoveWithPlatform uses it as the baseline.
            UpdateMovingPlatform();

            // Snaps residual drift to zero; the wider 0.01 band below leaves facing unchanged for
            // small speeds.
            if (Mathf.Abs(velocity.x) <= 0.0019f)
                velocity.x = 0;

            if (velocity.x < -0.01f)
                _transform.localRotation = Quaternion.Euler(0, -180, 0);
            else if (velocity.x > 0.01f)
                _transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

        /// <summary>
        /// Moves the character by the platform's change in position since the last recorded point,
        /// then clears the platform, so carrying continues only while each frame's Move touches it
        /// again.
        /// </summary>
        private void MoveWithPlatform()
        {
            if (activePlatform != null)
            {
                Vector3 newGlobalPlatformPoint = activePlatform.position;
                Vector3 moveDistance = (newGlobalPlatformPoint - _platformPosLast);
                if (moveDistance != Vector3.zero)
                {
                    _motor.Move(moveDistance);
                }

                activePlatform = null;
            }
        }

        public void UpdateMovingPlatform()
        {
            if (activePlatform != null)
            {
                _platformPosLast = activePlatform.position;
            }
        }

        /// <summary>
        /// Any surface with an upward-facing normal qualifies, slopes included, not only flat tops.
        /// </summary>
        private void OnMotorCollision(RaycastHit hit)
        {
            if (hit.normal.y > 0)
            {
                activePlatform = hit.collider.gameObject.transform;
            }
        }

        private void StartJump()
        {
            // v = sqrt(2gh) is added to the current vertical speed, not assigned: gravity 20 and
            // longJumpHeight 2 add about 8.94.
            maxTargetJumpHeight = _transform.position.y + properties.longJumpHeight;
            // Uses the press time, not the current time, so a release after a buffered press still
            // counts as ending this jump early.
            jumpStartTime = jumpButtonLastTimePressed;
            velocity.y += CalculateJumpVelocity(properties.longJumpHeight);
            jumping = true;
            jumpVelocityAdjusted = false;
        }

        private void UpdateJump()
        {
            if (hitCeiling())
            {
                velocity.y = Mathf.Min(velocity.y, 0);
                jumping = false;
                jumpVelocityAdjusted = true;
            }

            // Short jump: once the button has been released after the jump began, and the
            // character is still rising, vertical speed is replaced once per jump by the
            // minimum-height speed.
            if ((jumpStartTime <= jumpButtonLastTimeReleased) && !jumpVelocityAdjusted)
            {
                if (velocity.y > 0)
                {
                    float jumpHeight = properties.minJumpHeight;
                    // Applied only if rising minJumpHeight from here stays below the long-jump
                    // apex; near the top the cut is skipped. With gravity 20 and minJumpHeight 0.5
                    // the new speed is sqrt(20), about 4.47.
                    if (_transform.position.y + jumpHeight < maxTargetJumpHeight)
                    {
                        velocity.y = CalculateJumpVelocity(jumpHeight);
                    }
                }
                jumpVelocityAdjusted = true;
            }
        }

        private void ApplyGravity(float dt)
        {
            velocity.y -= properties.gravity * dt;
        }

        private bool hitCeiling()
        {
            return false;
        }

        private void EndRope()
        {
            m_climbing = false;
            onLadder = false;
        }

        private float CalculateJumpVelocity(float targetHeight)
        {
            // Launch speed that gravity alone slows to zero after rising targetHeight.
            return Mathf.Sqrt(2f * targetHeight * properties.gravity);
        }

        private void OnMotorMoved(int evt)
        {
            controllerMoved.Dispatch(evt);
        }

        private bool JumpButtonPressed(float maxDelay = 0.2f)
        {
            // 0.2 s window: a press at t=1.00 still counts at t=1.15 but not at t=1.25.
            var delay = Mathf.Abs(Time.time - jumpButtonLastTimePressed);
    
             return delay <= maxDelay;
        }

        private void ApplyAirMotion(float deltaTime, float horizInput)
        {
            float tweener = 1;
            float maxHorizSpeed = properties.maxHorizAirSpeed * tweener;

            if (horizInput == 0)
            {
                currentAirAcceleration = 0;
            }
            else
            {
                // Acceleration tapers linearly to zero at top speed using the speed's magnitude
                // whatever the direction: max 6 and |vx| 3 give half acceleration.
                float speedScale = 1.0f - Mathf.Abs(velocity.x) / maxHorizSpeed;
                currentAirAcceleration = speedScale * (properties.airHorizAcceleration * tweener);
            }

            // The opposite-direction value is used when input opposes current motion, giving a
            // separate turnaround rate.
            ApplyHorizontalMotionInput(deltaTime, horizInput, currentAirAcceleration,
                                       properties.airHorizAccelerationOpposideDirection * tweener,
                                       properties.airDampingOnKeyRelease);

            velocity.x = Mathf.Clamp(velocity.x, -maxHorizSpeed, maxHorizSpeed);
        }

        private void ApplyGroundMotion(float deltaTime, float horizInput)
        {

            float tweener = 1;
            float maxHorizSpeed = properties.maxWalkingSpeed * tweener;

            if (horizInput == 0)
            {
                currentWalkAcceleration = 0;
            }
            else
            {
                // Same taper as in the air, against walking speed: max 4 and |vx| 1 give 0.75 of
                // walkingAcceleration.
                float speedScale = 1.0f - Mathf.Abs(velocity.x) / maxHorizSpeed;
                currentWalkAcceleration = speedScale * (properties.walkingAcceleration * tweener);
            }

            ApplyHorizontalMotionInput(deltaTime, horizInput, currentWalkAcceleration,
                                       properties.walkingAccelerationOpposideDirection * tweener,
                                       properties.groundDampingOnKeyRelease);

            velocity.x = Mathf.Clamp(velocity.x, -maxHorizSpeed, maxHorizSpeed);
        }

        private void ApplyHorizontalMotionInput(float deltaTime, float horizInput,
                                                float horizAcceleration, float accelOnOppositeDirection,
                                                float dampingOnKeyRelease)
        {
            // Move events are dispatched on each frame the input is held, only when grounded and
            // off a ladder.
            if (horizInput < 0)
            {
                if (onLadder == false && _motor.isGrounded)
                {
                    OnMotorMoved(CharacterEvents.OnMoveLeft);
                }

                if (velocity.x > 0)
                {
                    velocity.x += -accelOnOppositeDirection * deltaTime;
                }
                else
                {
                    velocity.x += -horizAcceleration * deltaTime;
                }
            }
            else if (horizInput > 0)
            {
                if (onLadder == false && _motor.isGrounded)
                {
                    OnMotorMoved(CharacterEvents.OnMoveRight);
                }

                if (velocity.x < 0)
                {
                    velocity.x += accelOnOppositeDirection * deltaTime;
                }
                else
                {
                    velocity.x += horizAcceleration * deltaTime;
                }
            }
            else
            {
                // Damping multiplies once per call, not scaled by dt: 0.8 leaves 0.512 of the
                // speed after three calls.
                velocity.x *= dampingOnKeyRelease;
                if (_motor.isGrounded)
                {
                    OnMotorMoved(CharacterEvents.OnStand);
                }
            }
        }
    }
}
