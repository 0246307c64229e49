/*
 * Moves a capsule by kinematic means, confined to the x-y plane. The constructor makes the
 * rigidbody kinematic without gravity, limits collisions to the Default layer and precomputes the
 * centres of the capsule's end spheres. Move capsule-casts along the whole motion and separately
 * along its y and x parts. It shortens each blocked part to stop skinWidth before the hit, sets
 * the Below and Above flags, and raises motorCollided for each hit it uses. isGrounded reads the
 * flags from the last Move.
 */
using UnityEngine;
using System;

namespace steal.character.controller
{
    public class CharacterMotor : ICharacterMotor
    {
        /// <summary>
        /// The gap, in units, kept between the capsule and the surface it hits.
        /// </summary>
        public float skinWidth = 0.1f;
        public LayerMask groundLayers = new LayerMask();
        public event Action<RaycastHit> motorCollided;

        private CollisionFlags _collisionFlags;
        private CapsuleCollider _capsule;
        private Rigidbody _body;
        private Transform _transform;
        private Vector3 _prevPosition;
        private Vector3 _motorVelocity;
        private Vector3 _p1;
        private Vector3 _p2;

        public CharacterMotor(CapsuleCollider collider)
        {

            _capsule = collider;
            // The collider must have a Rigidbody attached.
            _body = collider.rigidbody;
            _transform = collider.transform;

            // Setup Rigidbody
            _body.isKinematic = true;
            _body.useGravity = false;
            _body.interpolation = RigidbodyInterpolation.Extrapolate;
            // Setup LayerMask
            groundLayers.value = 1 << LayerMask.NameToLayer("Default");

            // These are the end-sphere centres as offsets from the position. With height 2, radius
            // 0.5 and centre zero, they sit at y -0.5 and y +0.5.
            _p1 = _capsule.center + Vector3.up * (-_capsule.height * 0.5f + _capsule.radius);
            _p2 = _capsule.center + Vector3.up * (_capsule.height * 0.5f - _capsule.radius);
        }

        public bool isGrounded
        {
            get { return ((_collisionFlags & CollisionFlags.Below) != 0); }
        }

        public Vector3 center
        {
            get { return _capsule.center; }
        }

        public float height
        {
            get { return _capsule.height; }
        }

        public float radius
        {
            get { return _capsule.radius; }
        }

        public Vector3 velocity
        {
            // This is the displacement of the last Move, not a per-second rate.
            get { return _motorVelocity; }
        }

        /// <summary>
        /// Clears the reported velocity.
        /// </summary>
        public void Restart()
        {
            _prevPosition = _transform.position;
            _motorVelocity = Vector3.zero;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            // We force character movement on the xy plane
            motion.z = 0;
            // Cleared on every call, so isGrounded reflects only this Move.
            _collisionFlags = CollisionFlags.None;

            // A zero motion returns None, so isGrounded is false afterwards and velocity keeps its
            // previous value.
            if (Vector3.Dot(motion, motion) == 0) return _collisionFlags;

            // Calculate top and bottom points where the capsule casts will be done
            Vector3 bottomPoint = _transform.position + _p1;
            Vector3 topPoint = _transform.position + _p2;
            Vector3 verticalMotion = new Vector3(0, motion.y, 0);
            Vector3 horizontalMotion = new Vector3(motion.x, 0, 0);

            // The casts use a fixed radius of 0.25 rather than the capsule's radius.
            float radius = 0.25f;
            // Separate casts for vertical and horizontal motion keep diagonal movement
            // possible: when only one direction is blocked, the character still moves
            // in the unblocked direction.

            RaycastHit hit;

            bool pontentialCollision = false;
            Vector3 prevPosition = _transform.position;
            Vector3 deltaMotion = motion;
            RaycastHit potentialHit;

            // This combined cast counts only if neither axis cast below hits.
            if (Physics.CapsuleCast(bottomPoint, topPoint, radius, motion.normalized, out potentialHit,
                motion.magnitude + skinWidth, groundLayers))
            {
                pontentialCollision = true;
            }
            // As with x below, no cast runs along a zero y, which has no direction.
            if (verticalMotion.y != 0 && Physics.CapsuleCast(bottomPoint, topPoint, radius, verticalMotion.normalized, out hit,
                verticalMotion.magnitude + skinWidth, groundLayers))
            {
                // Example: moving y -1 with a hit at 0.6 and skinWidth 0.1 gives a y move of -0.5.
                deltaMotion.y = verticalMotion.normalized.y * (hit.distance - skinWidth);
                // A normal pointing up means a floor; one pointing down means a ceiling.
                if (hit.normal.y > 0) _collisionFlags |= CollisionFlags.Below;
                else if (hit.normal.y < 0) _collisionFlags |= CollisionFlags.Above;               
                pontentialCollision = false;
                OnMotorCollided(hit);
            }
            if (horizontalMotion.x != 0 && Physics.CapsuleCast(bottomPoint, topPoint, radius, horizontalMotion.normalized, out hit,
                horizontalMotion.magnitude + skinWidth, groundLayers))
            {
                // Only x is cut, so a y part left unblocked still applies.
                deltaMotion.x = horizontalMotion.normalized.x * (hit.distance - skinWidth);
                pontentialCollision = false;
                OnMotorCollided(hit);
            }

            if (pontentialCollision)
            {
                // Only the diagonal cast hit, for example at a corner. The whole motion is cut
                // along its direction, and the ground test here needs normal y above 0.2.
                if (potentialHit.normal.y > 0.2f) _collisionFlags |= CollisionFlags.Below;
                else if (potentialHit.normal.y < 0) _collisionFlags |= CollisionFlags.Above;
                deltaMotion = motion.normalized * (potentialHit.distance - skinWidth);
                motion = Vector3.zero;
                OnMotorCollided(potentialHit);
            }

            // Apply proper motion after collision check
            Vector3 nextPosition = _transform.position + deltaMotion;

            // Update velocity based on collision check

            _motorVelocity = nextPosition - _transform.position;

            // Assign new position
            _transform.position = nextPosition;
            // The flags are also kept for isGrounded.
            return _collisionFlags;
        }

        private void OnMotorCollided(RaycastHit hit)
        {
            // With no subscribers, nothing is raised.
            if (motorCollided != null)
                motorCollided(hit);
        }
    }     
}
