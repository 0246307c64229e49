using UnityEngine;
using System;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using steal.game;

namespace steal.character.controller {
        /*
         * Simple pathfinding class using simple navigation graph
         * The client can control the NPC via the methods exposed by this class
         */
    public class Navigator2 : EventView {

        [Inject]
        public LevelController levelCtrl {get; set;}

        // serialized public members
        [NonSerialized] public float speed = 10.0f;
        [NonSerialized] public float gravity = 25f;
        [NonSerialized] public float maxJumpHeight = 4f;
        // keep facing to the player during the different states?
        [NonSerialized] public bool faceToPlayer = true;
        [NonSerialized] public float stopDistance = 1.0f;
        // exposed signals
        public Signal<int> controllerMoved = new Signal<int>();

	    /* Public
	     */
        public bool isGrounded {
	        // Grounding comes from the motor built in Awake, so this must not be read before
	        // Awake.
	        get {return _motor.isGrounded;}
	    }
	    public float sqrDistanceToTarget {
		    // Measured to the requested destination, not to the nearest graph node.
		    get {return (_tr.position - _path.endPoint).sqrMagnitude;}
	    }
	    public bool pathFinished {
		    get {return _path.finished;}
	    }
	    public bool waypointReached {get; private set;}
        public bool isPaused {
            get {return _isPaused;}
        }
        public enum PatrolMode { Loop, PingPong }

	    /* Private
	     */
        enum NavState { ChasePlayer, Escape, Random, PatrolWaypoints, GoToWaypoint }

        ICharacterMotor         _motor;
        Transform _tr;
        NavigationGraph         _graph;
        Vector3                 _velocity = Vector3.zero;
        NavPath                 _path = new NavPath();
        bool                    _useAdjustedSpeed = false;
        float                   _adjustedSpeed = 1.0f;
        bool                    _stopped = true;
        NavState                _state = NavState.PatrolWaypoints;
        Transform[]             _waypointList;
        int                     _currentWaypointIdx = 0;
        bool                    _isPaused = false;
        bool                    _increasingWaypointIdx = true;
        PatrolMode              _patrolMode = PatrolMode.PingPong;

        /// <summary>
        /// Copies of the initial state and stop flag, taken in Start and restored by Restart.
        /// </summary>
        bool                    _wasStopped = false;
        NavState                _wasState = NavState.PatrolWaypoints;
        

        // ALWAYS CALL Awake() and Start() in a POOLED version!
        void Awake() {
            base.Awake();
            _tr = transform;
            var collider     = GetComponentInChildren<CapsuleCollider>();
            _motor           = new CharacterMotor(collider);
        }

        void Start() {
            base.Start();
            GetNavigationGraph();
            // Whatever state and stop flag hold at Start become the values Restart returns to.
            _wasState = _state;
            _wasStopped = _stopped;
        }

        public void Restart() {
            _currentWaypointIdx = 0;
            _increasingWaypointIdx = true;
            _motor.Restart();
            _velocity = Vector3.zero;
            _path = new NavPath();
             // A fresh NavPath is assigned rather than cleared, dropping any route in progress.
             _stopped = _wasStopped;
            _state = _wasState;
            _isPaused = false;
        }

        public void OnVisibleOn() {
            _isPaused = false;
        }

        public void OnVisibleOff() {
            _isPaused = true;
        }

        /* Make sure to always call the Navigator2 methods on the fixed update, otherwise
         * you may run into bugs
         */
        void FixedUpdate() {
            // While paused the whole step is skipped: no gravity, no motion and no movement
            // events.
            if (!_isPaused) {
                UpdateAI();
            }
        }

        void UpdateAI() {
            // New paths and steps are chosen only on the ground; while airborne the current
            // velocity simply carries on under gravity.
            if (_motor.isGrounded && !_stopped) {
                if (!_path.finished) {
                    MoveAlongPath();
                } else {
                    ProcessState();
                }
            }

            MoveAI();

            if (_motor.isGrounded) {
                // The 0.01 dead zone keeps tiny residual velocity from switching the animation
                // between standing and moving.
                if (_velocity.x < -0.01f) {
                    controllerMoved.Dispatch(CharacterEvents.OnMoveLeft);
                } else if(_velocity.x > 0.01f) {
                    controllerMoved.Dispatch(CharacterEvents.OnMoveRight);
                } else {
                    controllerMoved.Dispatch(CharacterEvents.OnStand);
                }
            } else{
                if(_velocity.y > 0.01f) {
                    controllerMoved.Dispatch(CharacterEvents.OnJump);
                } else {
                    controllerMoved.Dispatch(CharacterEvents.OnFalling);
                }
            }
        }

        void MoveAI() {
            // move
            // gravity control
            if (_stopped && _motor.isGrounded) {
                // A stopped NPC on the ground keeps only its vertical velocity, so it halts
                // horizontally at once.
                _velocity.x = 0f;
            }
           _velocity.y -= gravity*Time.deltaTime;
            Vector3 prevPos = _tr.position;
           CollisionFlags flags = _motor.Move(_velocity * Time.deltaTime);
           Vector3 prevVel = _velocity;
           // Velocity is rebuilt from the actual displacement, so collisions that blocked the move
           // also cancel that part of the velocity.
           _velocity = (_tr.position - prevPos) / Time.deltaTime;
           // Stops a climb that only comes from the motor pushing the body up, such as on a slope
           // or step, from reading as a jump.
           if (prevVel.y <= 0.0f  && _velocity.y > 0.0f) _velocity.y = 0.0f;
           
            // rotate
           float direction = Mathf.Sign(_velocity.x);
            if (faceToPlayer) {
                // With no horizontal motion, Sign(0) is 1, so the facing is taken from the
                // player's side instead.
                if (_velocity.x == 0 )
                    direction = Mathf.Sign(levelCtrl.playerPosition.x-_tr.transform.position.x);
                // Yaw of ±90° turns the model to face +x or -x along the scrolling axis.
                rigidbody.MoveRotation(Quaternion.Euler(0, direction * 90f, 0));
            }
            else if(Mathf.Abs(_velocity.x) >= 0.01f) {
                rigidbody.MoveRotation(Quaternion.Euler(0, direction * 90f, 0));
            }

            if ((flags & CollisionFlags.Above) != 0) {
                Debug.Log("Navigator2 hit the ceiling!");
            }
        }

        void MoveAlongPath() {
            // first check
           if (!_motor.isGrounded) {
               Debug.LogError("Navigator2 is not grounded, error!");
           }
           
           // check if we are standing on the end node
           if (collider.bounds.Contains(_path.endPoint) || IsWithinStopDistance()) {
               _velocity.x = 0;
               ProcessState();
               return;
           }
           
           // see if an edge node was reached
           PathEdge.EdgeType edge              = _path.edgeType();
           Vector3 targetNode = _path.peek();
           
           // The edge type is read before nodeReached advances the path, so it describes the edge
           // just finished, used to choose a jump.
           if (TargetNodeReached()) {
               _path.nodeReached();
               _useAdjustedSpeed = false;

               if (edge == PathEdge.EdgeType.Jump) {
                   ProcessJumpEdge(targetNode);
               } else {
                    // Chase and escape replan at each node because their targets keep moving.
                    if (_state == NavState.ChasePlayer || _state == NavState.Escape) {
                       ProcessState();
                   }
                   MoveTowardsNextPoint();
               }
           } else {
               MoveTowardsNextPoint();
           }
        }

        bool IsWithinStopDistance() {
            Vector3 endPointOnZ = _tr.position;
            endPointOnZ.y = _path.endPoint.y;
            // Uses the NPC's own position at the destination's height, so only the x gap within
            // stopDistance decides.
            return collider.bounds.Contains(endPointOnZ) && Mathf.Abs(_tr.position.x - _path.endPoint.x) <= stopDistance;
        }

        bool TargetNodeReached() {
            // Before a jump edge the NPC must stand within 0.01 of the takeoff x, so the arc
            // starts at the planned point.
            if (_path.NextEdgeType() == PathEdge.EdgeType.Jump) {
                float dist = Mathf.Abs(_path.targetNode().x - _tr.position.x);
                return dist <= 0.01f;
            }

            return collider.bounds.Contains(_path.targetNode());
        }

        void ProcessJumpEdge(Vector3 landingPoint) {
            Vector3 actualLanding = landingPoint;
            // Start point is the bottom of the capsule, its feet.
            Vector3 startPoint = _tr.position + _motor.center - Vector3.up * _motor.height * 0.5f;
            
            // Only an upward landing needs a ballistic jump; landings at the same height or lower
            // are reached by walking off the edge at an adjusted speed.
            if (startPoint.y < actualLanding.y) {
                // Aims at the bottom of the landing node rather than its centre.
                actualLanding.y -= _graph.nodeRadius;
                
                Vector3 jumpPre, jumpTrajectory;
                PhysicsUtils.trajectory(startPoint, actualLanding, maxJumpHeight, gravity, 
                                        out jumpPre, out jumpTrajectory);
                _velocity = jumpTrajectory;      
            } else {
                _useAdjustedSpeed = true;
                MoveTowardsNextPoint();
            }
        }
        
        void ProcessState() {
            switch (_state) {
                case NavState.ChasePlayer:
                    SetPlayerAsTarget();
                    break;
                case NavState.Escape:
                    SetEscapeTarget();
                    break;
                case NavState.Random:
                    SetRandomTarget();
                    break;
                case NavState.PatrolWaypoints:
                    ContinuePatrolWaypoints();
                    break;
                case NavState.GoToWaypoint:
                    ProcessGotoWaypoint();
                    break;
                default:
                    Debug.LogError("wtf, unsupported navstate?!?!");
                    break;
            }
        }

        void SetPlayerAsTarget() {
            if (levelCtrl.isPlayerGrounded) {
                SetDestination(levelCtrl.playerPosition);
            }
        }

        void SetEscapeTarget() {
            PathNode escapeNode = _graph.GetEscapeNode(levelCtrl.playerPosition);
            // A graph with no node near either corner of its bounds has no escape node.
            if (escapeNode != null)
                SetDestination(escapeNode.Position);
        }

        void SetRandomTarget() {
            PathNode randNode = _graph.GetRandomNode();
            SetDestination(randNode.Position);
        }

        void MoveTowardsNextPoint() {
            Vector3 targetPoint = _path.targetNode();
            Vector3 directionVec = targetPoint - _tr.position;
            
            if (_useAdjustedSpeed) {
                // need to adjust horizontal speed to make it to the platform in time
                // assume that mario is at edge of the platform and then fall with jumpSpeed as the initial speed
                // assume that gravity is applied for a straight line trajectory, clearly wrong but it will do
                
                Vector3 startPoint = _tr.position + _motor.center - Vector3.up * _motor.height * 0.5f;
                float jumpSpeed;
                float jumpTime;
                // height difference is reducing to a node vs node height py
                // this is not accurate at the edges of a platform, but ok for now
                float vertDist = targetPoint.y - startPoint.y - _graph.nodeRadius;
                PhysicsUtils.timeToReachHeight(vertDist, 0.0f, gravity, out jumpSpeed, out jumpTime);

                // Horizontal speed chosen to cover the x gap over the computed fall time.
                _adjustedSpeed = Mathf.Abs((targetPoint.x - _tr.position.x) / jumpTime);
                _velocity.x = (Mathf.Sign(directionVec.x) * _adjustedSpeed);
            } else {
                // walk as fast as possible
                _velocity.x = Mathf.Sign(directionVec.x) * speed;

                // adjust speed if going above targetNode
                if (_path.NextEdgeType() == PathEdge.EdgeType.Jump) {
                    float targetDist = Mathf.Abs(targetPoint.x - _tr.position.x);
                    float xStep = Mathf.Abs(_velocity.x * Time.deltaTime);
                    // Clamps the last step before a jump edge so the NPC stops exactly on the
                    // takeoff x instead of overshooting it.
                    if (xStep >= targetDist) {
                        _velocity.x = Mathf.Sign(directionVec.x) * (targetDist/Time.deltaTime);
                    }
                }
            }
        }
        
        // plan for simple AI
        public void SetDestination (Vector3 dest) {
            // Nodes are looked up within 1.0; if either end is outside the graph the request is
            // ignored and the current path is kept.
            PathNode startNode = _graph.GetNearestNode (_tr.position, 1.0f);
            PathNode endNode   = _graph.GetNearestNode (dest, 1.0f);
            
            if (startNode == null || endNode == null) {
                return;
            }
            
            if (_path.path.Count != 0) {
                // path[0] holds the end node, so a request to the same end node is ignored and the
                // current path is not rebuilt.
                if (endNode == _path.path[0]) {
                    // we are already heading to the same end node
                    return;
                }
            }
                
            // When no path is found the navigator stops until a command such as ChasePlayer or
            // Resume clears the stop.
            if (!_graph.FindPath (startNode, endNode, ref _path.path)) {
                _path.finished = true;
                _stopped = true;
                Debug.Log("Path not found, stopping AI Navigator");
                return;
            }
            
            // endPoint keeps the exact requested position, which can differ from the end node's
            // position.
            _path.endPoint = dest;
            _path.Reset();
            _path.path[0].CalculateG();
        }

        /* Waypoints are defined as an array of Transform objects
         * which define the respective world positions that the AI must visit
         */
        void ContinuePatrolWaypoints() {
            // Pingpong is a back and forth pattern, while Loop will reset the index after reaching the max point
            if(_currentWaypointIdx == _waypointList.Length-1) {
                // At the last index the direction flips for PingPong and the index goes back to 0;
                // with the flipped direction the same waypoints are then visited in reverse order
                // through the mirrored index. Loop goes back to -1, so the next step is waypoint 0.
                // A single waypoint has nowhere else to go: the NPC stays there.
                if (_patrolMode == PatrolMode.PingPong)
                    _increasingWaypointIdx = !_increasingWaypointIdx;
                _currentWaypointIdx = _patrolMode == PatrolMode.Loop ? -1 : 0;
                if (_waypointList.Length > 1)
                    ProcessState();
            } else {
                _state = NavState.PatrolWaypoints;
                _stopped = false;
                _currentWaypointIdx++;
                int nextWaypointIdx = _currentWaypointIdx;
                if (!_increasingWaypointIdx) {
                    // Mirrors the index when going backwards: with 4 waypoints, index 1 maps to
                    // waypoint 2.
                    nextWaypointIdx = (_waypointList.Length - 1) - _currentWaypointIdx;
                }
                SetDestination(_waypointList[nextWaypointIdx].position);
            }
        }

        void ProcessGotoWaypoint() {
            // AI has moved to the single destination and reached, stop the AI
            waypointReached = true;
            Stop();
        }

        // Will start moving the AI through the list of specified waypoints
        public void PatrolWaypoints(Transform[] waypoints, PatrolMode patrolMode = PatrolMode.PingPong) {
            _state = NavState.PatrolWaypoints;
            _stopped = false;
            _waypointList = waypoints; 
            _patrolMode = patrolMode;
            _increasingWaypointIdx = true;
            _currentWaypointIdx = 0;
            // Starts at the first waypoint; waypoints must hold at least one element or this index
            // throws.
            SetDestination(_waypointList[_currentWaypointIdx].position);
        }

        /* Will start moving the AI to the specified waypoint.
         */
        public void GotoWaypoint(Transform waypoint) {
            _state = NavState.GoToWaypoint;
            _stopped = false;
            waypointReached = false;
            SetDestination(waypoint.position);
        }

        public void ChasePlayer() {
            _state = NavState.ChasePlayer;
            _stopped = false;
            // A path still in progress is kept; the new state takes over when the path finishes or
            // at the next node.
            if (_path.finished) {
                ProcessState();
            }
        }

        public void Escape() {
            _state = NavState.Escape;
            _stopped = false;
            if (_path.finished) {
                ProcessState();
            }
        }

        public void RandomWalk() {
            _state = NavState.Random;
            _stopped = false;
            if (_path.finished) {
                ProcessState();
            }
        }

        public void Stop() {
            _stopped = true;
        }

        public void Resume() {
            _stopped = false;
        }

        // to be called on Start
        void GetNavigationGraph() {
            // make sure to iterate through all navigation graphs in order to properly find the correct one
            // it's quite wasteful but will run once, and only if you have more than 1 nav graph in the scene
            NavigationGraph[] allScripts = FindSceneObjectsOfType(typeof(NavigationGraph)) as NavigationGraph[];
            // A graph whose bounds contain the NPC wins; otherwise the graph with the nearest node
            // within 10 units is used, and _graph stays null if none has one.
            for (int i = 0; i < allScripts.Length; i++) {
                if (allScripts[i].bounds.Contains(_tr.position)) {
                    _graph = allScripts[i];
                    return;
                }
            }

            // otherwise, if we are outside of all navigation graphs, lets find the minimum distance to a point
            NavigationGraph nearestGraph = null;
            float sqrDist = float.MaxValue;
            for (int i = 0; i < allScripts.Length; i++) {
                PathNode n = allScripts[i].GetNearestNode(_tr.position, 10.0f);
                if (n != null) {
                    float sqrDistTmp = (_tr.position - n.Position).sqrMagnitude;
                    if (sqrDistTmp < sqrDist) {
                        sqrDist = sqrDistTmp;
                        nearestGraph = allScripts[i];
                    }
                }
            }

            _graph = nearestGraph;
        }

        void OnDrawGizmos() {
            if (_path.path.Count != 0) {
                for (int i = _path.path.Count - 1; i > 0; i--) {
                    Debug.DrawLine(_path.path[i].Position, _path.path[i-1].Position, Color.cyan);
                }
                Debug.DrawLine(_path.path[0].Position, _path.endPoint, Color.green);
            }
        }
    }
}
