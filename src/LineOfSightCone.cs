using UnityEngine;
using strange.extensions.mediation.impl;
using steal.game;

/// <summary>
/// Each FixedUpdate recomputes whether the player is visible; the result is read through
/// isPlayerOnSight, and distanceToPlayer is measured from this object's own position, not the
/// offset origin.
/// </summary>
public class LineOfSightCone : EventView {
    public LOSProperties properties;

    [Inject("LevelDispatcher")]
    public strange.extensions.dispatcher.eventdispatcher.api.IEventDispatcher levelDispatcher { get; set; }

    [Inject]
    public LevelController levelCtrl {get; set;}

    public bool isPlayerOnSight {
        get {return canSeePlayer;}
    }

    public float distanceToPlayer {
        get; private set;
    }

    float squaredLength;
    float sqrPlayerDistance;
    bool canSeePlayer;

    Transform _tr;

    RaycastHit hitInfo = new RaycastHit();

    void Start() {
        _tr         = transform;
        // Cached squared so the per-step range test compares against sqrMagnitude and avoids a
        // square root; with length 5 this is 25.
        squaredLength = properties.length*properties.length;
    }

    public void Restart() {
        // Recomputed here as well so edits to properties.length between restarts take effect.
        squaredLength = properties.length*properties.length;
        canSeePlayer = false;
    }

    void FixedUpdate() {
        canSeePlayer = false;
        distanceToPlayer = (levelCtrl.playerPosition - _tr.position).magnitude;
        // movement of the x,z component along the forward direction
        Vector3 minOffsetPosition = _tr.position;
        // Only x is shifted, so the check origin slides along the side-scrolling axis; with
        // minDistance 1 and forward (1,0,0) it moves one unit ahead.
        minOffsetPosition.x += properties.minDistance * _tr.forward.x;


        Vector3 playerPos = levelCtrl.playerPosition;
        Vector3 playerVec = playerPos - minOffsetPosition;

        // Squared distance from the shifted origin, compared below against 1.0 (one unit) and
        // against squaredLength.
        sqrPlayerDistance = playerVec.sqrMagnitude;
        // player might be within minDistance
        canSeePlayer = (sqrPlayerDistance <= 1.0f);
        
        // player is within the conce length?
        if (sqrPlayerDistance <= squaredLength && !canSeePlayer) {
            // check player direction against conce fov
            float dotVal       = Vector3.Dot(playerVec.normalized, _tr.forward);
            // Half the fov on each side of forward: fov 45 gives cos(22.5°) ≈ 0.924, so the player
            // must be within 22.5° of forward.
            float angleCosVal  = Mathf.Cos(0.5f*properties.fov*Mathf.Deg2Rad);
            bool  playerIsInFOV = (dotVal >= angleCosVal);
        
            if (playerIsInFOV) {
                // if so, raycast between us
                if (Physics.Linecast(_tr.position, levelCtrl.playerPosition, out hitInfo, properties.collisionLayer.value)) {
                    // The player counts as seen only if the first collider on the collisionLayer
                    // mask between the two points carries the Player tag; any other hit blocks
                    // sight.
                    if (hitInfo.collider.CompareTag("Player")) {
                        canSeePlayer = true;
                    }                
                } // from hitInfo 
            }
        }
    }

#region Gizmos
    /// <summary>
    /// Draws the cone edges rotated about the local right axis, which is the vertical plane the
    /// cone is tested in.
    /// </summary>
    void OnDrawGizmos() {
        // calculate the angles for drawin the cone
        Quaternion shifted1 = Quaternion.AngleAxis(-properties.fov * 0.5f, transform.right);
        Quaternion shifted2 = Quaternion.AngleAxis(properties.fov * 0.5f, transform.right);

        Vector3 shifted_forward1 = shifted1 * transform.forward;
        Vector3 shifted_forward2 = shifted2 * transform.forward;

        Gizmos.DrawRay(transform.position, shifted_forward1 * properties.length);
        Gizmos.DrawRay(transform.position, shifted_forward2 * properties.length);
        // draw ray to player
        if (canSeePlayer) {
            Gizmos.DrawLine(transform.position, levelCtrl.playerPosition);
        }
    }
#endregion
#region INNER CLASS LOSPROPERTIES
    [System.Serializable]
    public class LOSProperties { 
        public LayerMask collisionLayer; // for raycasting
        public float fov = 45f;   // field of view of the cone
        public float length = 5f; // how long is the cone
        /// <summary>
        /// Offset along forward of the point from which distance and angle are measured.
        /// </summary>
        public float minDistance = 1f; // at what distance from the origin do we start checking for player?
    }
#endregion
}
