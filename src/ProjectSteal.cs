/*
 * PlayMaker state actions for the game's levels and NPCs: camera shake near a hotspot, laser trap
 * switching, NPC shooting, line-of-sight events, navigator commands and speed, sound playback, and
 * turning toward the player within angle limits. Each action finds its components on the FSM's
 * owner GameObject through FsmOwnerDefault and keeps them in private fields, some only on first
 * entry and some on every entry. Some actions act once when the state is entered; EnemyShoot,
 * LOSConeIsVisible, NavigatorGotoWaypoint and RotateTowardsTarget also work every frame in
 * OnUpdate. Only NavigatorAction and NavigatorSetSpeed call Finish.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using steal.game;
using steal.character.controller;
using steal.character.model;
using steal.levelmechanics;
using steal.audio;

[ActionCategory("ProjectSteal")]
[Tooltip("CameraShake action")]
public class CameraShakeByDistance : FsmStateAction
{
	[Tooltip("Radius must be equal or higher than 1")]
	public float hotspotRadius = 10f;
	public float duration = 1.5f;
	public float shakePowerX = 2f;
	public float shakePowerY = 1.5f;
	public FsmGameObject hotspot;

	private LevelController _levelCtrl;
	/// <summary>
	/// Cached square of hotspotRadius, so the distance test needs no square root.
	/// </summary>
	private float _squaredRadius;

	public override void OnEnter()
	{
		// Both the controller and the squared radius are set only on the first entry, so a later
		// change to hotspotRadius is not picked up.
		if(_levelCtrl==null)
		{
			_levelCtrl = UnityEngine.Object.FindObjectOfType<LevelController>();
			_squaredRadius = hotspotRadius * hotspotRadius;
		}

		// The shake only happens when the hotspot is inside the game camera's view.
		if(_levelCtrl.IsPointInGameCamera(hotspot.Value.transform.position))
		{
			float sqrDistance = (_levelCtrl.playerPosition-hotspot.Value.transform.position).sqrMagnitude;

			// Squared distances are compared: radius 10 gives 100, so a player 8 units away (64)
			// shakes the camera and one 11 units away (121) does not.
			if(sqrDistance<=_squaredRadius)
			{
				_levelCtrl.ShakeCamera(duration, shakePowerX, shakePowerY);
			}
		}
	}
}

[ActionCategory("ProjectSteal")]
[Tooltip("LaserBeam control")]
public class LaserBeamAction : FsmStateAction
{
	[RequiredField]
	[CheckForComponent(typeof(LaserTrap))]
	[Tooltip("The GameObject with an SoundPlayer component.")]
	public FsmOwnerDefault gameObject;
	public bool laserActivated;
	
	/// <summary>
	/// Looked up on the first entry and then reused, so the laser target is fixed after that.
	/// </summary>
	private LaserTrap _laser;
	
	public override void OnEnter()
	{
		if(_laser == null)
		{
			_laser = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<LaserTrap>();
		}
		
		_laser.SetLaserState(laserActivated);
	}
	
}

[ActionCategory("ProjectSteal/NPC")]
[Tooltip("Shoot with weapon assigned to EnemyManager")]
public class EnemyShoot : FsmStateAction
{
    public FsmOwnerDefault gameObject;
    public FsmInt weaponSlot;
    private NPCController _npcController;

    public override void OnEnter()
    {
        // Clearing the cache on each entry makes DoShooting look up the NPCController again,
        // picking up a changed owner target.
        _npcController = null;
        DoShooting();
    }

    public override void OnUpdate()
    {
        // Shoot is called once on entry and again on every frame the state stays active.
        DoShooting();
	}

    private void DoShooting()
    {
        if (_npcController == null)
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            _npcController = go.GetComponent<NPCController>();
        }
        _npcController.Shoot();
    }
	
}


[ActionCategory("ProjectSteal/NPC")]
[Tooltip("Check if theres a direct view to target")]
public class LOSConeIsVisible : FsmStateAction
{
    public FsmOwnerDefault gameObject;

    [Tooltip("Event to send if target is in the sight.")]
    public FsmEvent trueEvent;

    [Tooltip("Event to send if target is NOT in the sight.")]
    public FsmEvent falseEvent;

    [Tooltip("Register sighting only if we are grounded.")]
    public FsmBool onlyIfGrounded;

    [Tooltip("Distance to player must be less than this.")]
    public FsmFloat distanceLessThan;

    [HasFloatSlider(0, 100)]
    [Tooltip("Delay in seconds between events after first sighting.")]
    public FsmFloat frequency;

    [UIHint(UIHint.Variable)]
    [Tooltip("Sore the result in a bool variable.")]
    public FsmBool storeResult;

    LineOfSightCone _los;
    Navigator2 _nav;

    /// <summary>
    /// Earliest time the next trueEvent or falseEvent may fire; it starts at 0, so the first
    /// sighting fires at once.
    /// </summary>
    float _nextCheckTime;

    public override void OnEnter()
    {
        if (_los == null)
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            _los = go.GetComponent<LineOfSightCone>();
            _nav = go.GetComponent<Navigator2>();
        }
    }

    public override void OnUpdate()
    {
        if (_los != null)
        {
            // The stored result follows the raw sight flag every frame, without the distance and
            // grounded checks.
            storeResult.Value = _los.isPlayerOnSight;
            // With frequency 2 and a sighting at time 5, trueEvent fires at 5 and not again before
            // 7 while the player stays in sight.
            if (InDistanceAndGrounded() && _los.isPlayerOnSight && Time.time >= _nextCheckTime)
            {
                _nextCheckTime = Time.time + frequency.Value;
                Fsm.Event(trueEvent);
            }

            if (!_los.isPlayerOnSight && Time.time >= _nextCheckTime)
            {
                // Resetting to 0 lets a new sighting fire trueEvent immediately, and keeps this
                // condition true on later frames while the player stays unseen.
                _nextCheckTime = 0;
                Fsm.Event(falseEvent);
            }
        }
        else
        {
            // Until a LineOfSightCone is found, the lookup is retried on every frame and no events
            // are sent.
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            _los = go.GetComponent<LineOfSightCone>();
            _nav = go.GetComponent<Navigator2>();
        }
    }

    private bool NavIsGrounded()
    {
        // With no Navigator2 on the owner, the NPC counts as grounded.
        return _nav != null ? _nav.isGrounded : true;
    }

    private bool InDistanceAndGrounded()
    {
        if (onlyIfGrounded.Value)
        {
            // The comparison is strict: a distance exactly equal to distanceLessThan fails.
            return NavIsGrounded() && _los.distanceToPlayer < distanceLessThan.Value;
        }
        else
        {
            return _los.distanceToPlayer < distanceLessThan.Value;
        }
    }
}


[ActionCategory("ProjectSteal/NPC")]
[Tooltip("AI Navigator Actions")]
public class NavigatorAction : FsmStateAction
{
    public FsmOwnerDefault gameObject;
    public Action action;
    public Navigator2.PatrolMode waypointPatrolMode;

    public enum Action
    {
        ChasePlayer,
        Escape,
        RandomWalk,
        Stop,
        Resume,
        PatrolWaypoints,
    }

    Navigator2 _navigator;

    public override void OnEnter()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        _navigator = go.GetComponent<Navigator2>();
        // The model is only used by PatrolWaypoints, which reads its waypoint list.
        NPCModel model = go.GetComponent<NPCModel>();

        switch (action)
        {
			case Action.ChasePlayer:
				_navigator.ChasePlayer();
			break;
			case Action.Escape:
				_navigator.Escape();
			break;
			case Action.RandomWalk:
				_navigator.RandomWalk();
			break;
			case Action.Stop:
				_navigator.Stop();
			break;
			case Action.Resume:
				_navigator.Resume();
			break;
			case Action.PatrolWaypoints:
				_navigator.PatrolWaypoints(model.waypointList.waypoints, waypointPatrolMode);
			break;
			default:
			break;
        }

        // The action finishes right after issuing the command; the navigator carries it out on its
        // own.
        Finish();
    }
}

[ActionCategory("ProjectSteal/NPC")]
[Tooltip("AI Navigator Actions")]
public class NavigatorGotoWaypoint : FsmStateAction
{
    public FsmOwnerDefault gameObject;
    public Transform targetWaypoint;
    public string onFinishEvent;

    Navigator2 _navigator;
    /// <summary>
    /// Ensures onFinishEvent fires once per state entry; OnEnter clears it.
    /// </summary>
    bool _eventSent=false;

    public override void OnEnter()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        _navigator = go.GetComponent<Navigator2>();
        _navigator.GotoWaypoint(targetWaypoint);
        _eventSent = false;
    }

    public override void OnUpdate()
    {
        // Polled every frame; nothing is sent when onFinishEvent is empty, and the action never
        // calls Finish.
        if(_navigator.waypointReached && _eventSent==false && !string.IsNullOrEmpty(onFinishEvent))
        {
            Fsm.Event(onFinishEvent);
            _eventSent=true;
        }
    }
}

[ActionCategory("ProjectSteal/NPC")]
[Tooltip("Set Navigator2 walking speed")]
public class NavigatorSetSpeed : FsmStateAction
{
    public FsmOwnerDefault gameObject;
    [Tooltip("Navigator walking speed.")]
    public FsmFloat speed;

    private Navigator2 _navigator;

    public override void Reset()
    {
        gameObject = null;
        // Clearing the cached navigator here forces a fresh lookup on the next entry.
        _navigator = null;
    }

    public override void OnEnter()
    {
        SetNavigatorSpeed();

        Finish();
    }

    private void SetNavigatorSpeed()
    {
        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        
        // Once cached, the navigator is reused and the owner target found above is ignored.
        if (_navigator == null)
        {
            _navigator = go.GetComponent<Navigator2>();
        }
        _navigator.speed = speed.Value;
    }
}


[ActionCategory("ProjectSteal")]
[Tooltip("Plays sound set in SoundPlayer")]
public class PlaySoundPlayer : FsmStateAction
{
	[RequiredField]
	[CheckForComponent(typeof(SoundPlayer))]
	[Tooltip("The GameObject with an SoundPlayer component.")]
	public FsmOwnerDefault gameObject;
	
	private SoundPlayer _player;
	
	public override void OnEnter()
	{
		// The SoundPlayer is looked up again on every entry.
		_player = Fsm.GetOwnerDefaultTarget(gameObject).GetComponent<SoundPlayer>();

		// With no sound ID the action logs a warning and plays nothing.
		if(_player.soundID==null)
		{
			Debug.LogWarning("Warning! No sound ID set in SoundPlayer");
			return;
		}

		this._player.Play();
	}
}

[ActionCategory("ProjectSteal")]
[Tooltip("Rotate object around the z-axis to face the target.")]
public class RotateTowardsTarget : FsmStateAction
{
	public FsmOwnerDefault gameObject;
    public FsmGameObject target;
    public FsmEvent targetLostEvent;
	[Tooltip("Angles per second.")]
    public float rotationSpeed;
	[Tooltip("Change from original angle. Must be a positive value.")]
    public float maxClockwiseRotation;
	[Tooltip("Change from original angle. Must be a positive value.")]
	public float maxCounterClockwiseRotation;

	/// <summary>
	/// Signed sum of every rotation this action has applied, in degrees, counterclockwise positive;
	/// nothing in the class resets it, so the limits are measured from the angle the object had
	/// when this action first turned it.
	/// </summary>
	private float _changeInAngle;
    private GameObject _me;
    private Transform _tr;
	private RotateTowardsProxy _proxy;
	
	public override void OnEnter()
	{
		// Negative limits are only logged; the action still goes on.
		if(maxClockwiseRotation < 0)
		{
			Debug.LogError("Max cw rotation must be positive.");
		}
		if(maxCounterClockwiseRotation < 0)
		{
			Debug.LogError("Max ccw rotation must be positive.");
		}
        _me = Fsm.GetOwnerDefaultTarget(gameObject);
        _tr = _me.transform;
        // The proxy is cached across entries, while the transform is refreshed on each entry.
        if(_proxy == null)
        {
            _proxy = _me.GetComponent<RotateTowardsProxy>();
        }
		if(_proxy == null)
		{
			Debug.LogError(_me.gameObject + " is missing RotateTowardsProxy component!");
		}
	}
	
	public override void OnUpdate()
    {
        // While the proxy is not ready, targetLostEvent is sent on every frame instead of
        // rotating.
        if(_proxy.isReady)
        {
            Vector3 forward = _tr.forward;
            Vector3 targetDirection = _proxy.playerPosition - _tr.position;
            // Flattening to the z plane keeps the angle to the rotation about the z-axis.
            targetDirection.z = 0;

            // Acos gives an unsigned angle from 0 to 180 degrees; the cross product below gives
            // its sign.
            float angle = Mathf.Acos(Vector3.Dot(forward.normalized, targetDirection.normalized)) * Mathf.Rad2Deg;

            // Direction of rotation = cross product
            // Cross.z < 0 == cw rotation
            if(Vector3.Cross(forward, targetDirection).z < 0)
            {
                angle *= -1;
            }

            // Acos returns NaN for inputs outside -1 to 1; such frames are skipped and nothing
            // rotates.
            if(float.IsNaN(angle) == false)
            {
                 // Restrict rotation: a limit of 360 or more leaves that side free
                if(maxCounterClockwiseRotation < 360 || maxClockwiseRotation < 360)
                {
                    // Have the npc rotate towards the closest angle to the player; with one side
                    // free there is no blocked arc to go around
                    if(maxCounterClockwiseRotation < 360 && maxClockwiseRotation < 360)
                        angle = GetAngleDirection(angle);
                    // RestrictRotation picks the clockwise or counterclockwise limit by the sign
                    // of the angle.
                    angle = RestrictRotation(angle);
                }
                // The percent of the max rotation to slow down the turn speed
                angle = CalculateRotationSpeed(angle);

                // The step is recorded before rotating, so later limit checks see the new total.
                _changeInAngle += angle;
        		_tr.Rotate(Vector3.forward * angle, Space.World);
            }
        }
        else if(targetLostEvent != null)
        {
            // The event is only sent when one is set.
            Fsm.Event(targetLostEvent);
        }
	}

	private float RestrictRotation(float angle)
	{
		if(angle < 0)
		{
			return RestrictRotationCW(angle);
		}
		return RestrictRotationCCW(angle);
	}
	
	private float RestrictRotationCW(float angle)
    {
        if(maxClockwiseRotation >= 360)
        {
            return angle;
        }

        // Allowed while the running total stays at or above -maxClockwiseRotation.
        if(_changeInAngle + angle >= -maxClockwiseRotation)
        {
            return angle;
        }

        float difference = _changeInAngle + angle;
        angle -= difference;
        // The result is -maxClockwiseRotation minus _changeInAngle: with a limit of 90, a total of
        // -80 and a step of -30, it returns -10, so the total lands exactly on -90.
        angle += -maxClockwiseRotation;

        return angle;
	}
	
	private float RestrictRotationCCW(float angle)
	{
        if(maxCounterClockwiseRotation >= 360)
        {
            return angle;
        }

        // Allowed while the running total stays at or below maxCounterClockwiseRotation.
        if(_changeInAngle + angle <= maxCounterClockwiseRotation)
        {
            return angle;
        }

        float difference = _changeInAngle + angle;
        angle -= difference;
        // The result is maxCounterClockwiseRotation minus _changeInAngle: with a limit of 45, a
        // total of 40 and a step of 20, it returns 5, so the total lands exactly on 45.
        angle += maxCounterClockwiseRotation;
        
        return angle;
	}
	
	// Have the npc rotate towards the closest angle to the player
    private float GetAngleDirection(float angle)
    {
        float smallestAngle = 0;
        float largestAngle = 0;

        if(angle <= 0)
        {
            smallestAngle = GetMinimumAngleToPlayerCW(angle);
        }
        else
        {
            smallestAngle = GetMinimumAngleToPlayerCCW(angle);
        }

        // largestAngle is the arc outside both limits minus smallestAngle; when it is smaller, the
        // sign flips. With limits of 90 each, a total of -60 and an angle of -170, smallestAngle
        // is 140 and largestAngle is 40, so +170 is returned and the turn goes counterclockwise.
        largestAngle = 360 - maxClockwiseRotation - maxCounterClockwiseRotation - smallestAngle;

        if(largestAngle < smallestAngle)
        {
            return -angle;
        }
        return angle;
    }

    // Represents the minimum angle to the player if the player is on the
    // other side of the restricted cw angle
    // Formula: -angleToPlayer - (max + change)
    private float GetMinimumAngleToPlayerCW(float angle)
    {
        float differenceFromLimit = 0;

        // The clockwise room left: a limit of 90 with a total of -60 leaves 30.
        differenceFromLimit = maxClockwiseRotation + _changeInAngle;

        return -angle - differenceFromLimit;
    }

    // Represents the minimum angle to player if the player is on the
    // other side of the restricted ccw angle
    // Formula: angleToPlayer - (limit - change)
    private float GetMinimumAngleToPlayerCCW(float angle)
    {
        float differenceFromLimit = 0;
        
        // The counterclockwise room left: a limit of 90 with a total of 30 leaves 60.
        differenceFromLimit = maxCounterClockwiseRotation - _changeInAngle;

        return angle - differenceFromLimit;
    }

	private float CalculateRotationSpeed(float angle)
    {
        // The step is capped at rotationSpeed times the frame time: 90 degrees per second at 0.02
        // seconds allows 1.8 degrees per frame.
        if(angle > rotationSpeed * Time.deltaTime)
        {
            return rotationSpeed * Time.deltaTime;
		}
		if(angle < -(rotationSpeed * Time.deltaTime))
		{
			return -(rotationSpeed * Time.deltaTime);
		}
        // Because this only shrinks a step already clamped by RestrictRotation, the running total
        // stays within the limits.
        return angle;
	}
}
