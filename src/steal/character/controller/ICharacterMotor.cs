using UnityEngine;
using System;

namespace steal.character.controller
{
    /// <summary>
    /// A capsule moved by explicit displacements, reporting what it touched.
    /// </summary>
    public interface ICharacterMotor
    {
        bool isGrounded { get; }
        Vector3 center { get; }
        float height { get; }
        float radius { get; }
        Vector3 velocity { get; }
        event Action<RaycastHit> motorCollided;

        void Restart();
        CollisionFlags Move(Vector3 motion);
    }
}
