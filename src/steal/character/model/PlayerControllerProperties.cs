using System;

namespace steal.character.model
{
    /// <summary>
    /// Movement tuning of the player (units per second, per second squared); the damping values are
    /// the share of horizontal speed kept each step while no direction is held.
    /// </summary>
    [Serializable]
    public class PlayerControllerProperties
    {
        public float maxWalkingSpeed = 6f;
        public float walkingAcceleration = 40f;
        public float walkingAccelerationOpposideDirection = 60f;
        public float groundDampingOnKeyRelease = 0.8f;

        public float maxHorizAirSpeed = 6f;
        public float airHorizAcceleration = 30f;
        public float airHorizAccelerationOpposideDirection = 40f;
        public float airDampingOnKeyRelease = 0.95f;

        public float gravity = 28f;
        public float longJumpHeight = 3f;
        public float minJumpHeight = 1f;
    }
}
