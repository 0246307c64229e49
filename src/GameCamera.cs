/*
 * Makes the camera follow a target in the x-y plane from a fixed z distance, and can shake it.
 * FixedUpdate builds a per-second velocity in force. Its x part always springs toward the target
 * plus XOffset, and its y part depends on mode. UpdateCameraPosition then turns that velocity into
 * nextPosition, one physics step ahead. LateUpdate moves the transform toward nextPosition with
 * SmoothDamp and passes force as the SmoothDamp velocity, so force is rewritten there as well.
 * Shake runs separately in Update and adds random offsets to localPosition.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

    public enum CameraMode
    {
        KeepWithinMargins,
        CenterBetweenMargins,
        IgnoreMargins
    };

    /// <summary>
    /// Chooses how force.y is computed in FixedUpdate. The x spring is the same in every mode.
    /// </summary>
    public CameraMode mode = CameraMode.IgnoreMargins;
    public bool drawMargins = false;
    public bool alwaysTargetPlayer = true;
    public Transform target;

    public float ZDistance = 25;
    public float XOffset = 3;

    /// <summary>
    /// Margins are fractions of the screen height: topMargin is measured down from the top and
    /// bottomMargin up from the bottom. With 0.2 and 0.3, the band runs from viewport y 0.3 to 0.8.
    /// </summary>
    public float topMargin = 0.2f;
    public float bottomMargin = 0.3f;
    public float horizontalSpringSpeed = 3;
    public float verticalSpringSpeed = 2;
    /// <summary>
    /// These are lerp rates for KeepPlayerWithinMargins. Each is multiplied by deltaTime and capped
    /// at 1; the up rate applies above the top line and the down rate below the bottom line.
    /// </summary>
    public float speedUpWhenKeepingWithinMargins = 2;
    public float speedDownWhenKeepingWithinMargins = 10.0f;

    Camera activeCamera;
    Transform cameraTransform;
    /// <summary>
    /// This is the position LateUpdate moves toward. Start and UpdateCameraPosition write it.
    /// </summary>
    Vector3 nextPosition = Vector3.zero;
    /// <summary>
    /// Used only in CenterBetweenMargins mode. It becomes true once the target is within the dead
    /// zone of the band's center, and it stays true, with no vertical correction, until the target
    /// leaves the margins.
    /// </summary>
    bool isCentered = false;
    /// <summary>
    /// Copies of the inspector margins, taken in Start, which ResetMargins restores.
    /// </summary>
    float _defaultTopMargin;
    float _defaultBottomMargin;

    /// <summary>
    /// A velocity in units per second. FixedUpdate writes it, and SmoothDamp in LateUpdate
    /// overwrites it through ref.
    /// </summary>
    Vector3 force = (Vector3.zero);

    void Start()
    {
        activeCamera = GetComponent<Camera>();
        cameraTransform = transform;

        // With no target, x and y stay at their initial zero.
        if (isValidTarget())
        {
            nextPosition.x = target.position.x;
            nextPosition.y = target.position.y;
        }
        nextPosition.z = -ZDistance;
        cameraTransform.position = nextPosition;
        cameraTransform.LookAt(target);

        _defaultTopMargin = topMargin;
        _defaultBottomMargin = bottomMargin;
    }

    void FixedUpdate()
    {
        if (isValidTarget())
        {
            // Cleared every step so that a mode which leaves y unset, such as an already-centered
            // camera, adds no vertical motion.
            force = Vector3.zero;
            // Example: horizontalSpringSpeed 3, target x 10, XOffset 3 and camera x 11 give
            // force.x = 3 * (13 - 11) = 6 units per second.
            force.x = horizontalSpringSpeed * (target.position.x + XOffset - cameraTransform.position.x);

            if (mode == CameraMode.KeepWithinMargins)
            {
                KeepPlayerWithinMargins();
            }
            else if (mode == CameraMode.CenterBetweenMargins)
            {
                // Leaving the band clears isCentered, so centering starts again.
                if (!isWithinMargins())
                {
                    isCentered = false;
                }
                if (!isCentered)
                {
                    isCentered = CenterBetweenMargins();
                }
            }
            else if (mode == CameraMode.IgnoreMargins)
            {
                force.y = verticalSpringSpeed * (target.position.y - cameraTransform.position.y);
            }
        }
        // Runs even without a target. In that case force is not recomputed, and the value left by
        // SmoothDamp still moves nextPosition.
        UpdateCameraPosition();
    }

    bool _isShaking = false;
    Vector3 _startLocalPos;
    float _shakeStartTime;
    float _shakePowerX;
    float _shakePowerY;
    float _shakeDuration;

    /// <summary>
    /// Restarts the shake even if one is already running. Shake strength fades linearly from powerX
    /// and powerY to zero over duration seconds.
    /// </summary>
    public void StartShake(float duration, float powerX, float powerY)
    {
        _startLocalPos = cameraTransform.localPosition;
        _shakeStartTime = Time.time;
        _shakePowerX = powerX;
        _shakePowerY = powerY;
        _shakeDuration = duration;
        _isShaking = true;
    }

    void UpdateShake()
    {
        float elaspedTime = Time.time - _shakeStartTime;
        // This is the fraction of the duration still remaining. With duration 2 and 0.5 seconds
        // elapsed it is 0.75, so cx = 0.75 * powerX.
        float cx = _shakePowerX * Mathf.Clamp((_shakeDuration - elaspedTime) / _shakeDuration, 0.0f, 1.0f);
        float cy = _shakePowerY * Mathf.Clamp((_shakeDuration - elaspedTime) / _shakeDuration, 0.0f, 1.0f);
        if (elaspedTime < _shakeDuration)
        {
            Vector3 p = cameraTransform.localPosition;
            p.x += Random.insideUnitCircle.x * cx;
            p.y += Random.insideUnitCircle.y * cy;
            cameraTransform.localPosition = p;
        }
        else
        {
            _isShaking = false;
        }
    }
    void Update()
    {
        // Releasing S starts a 2-second shake.
        if(Input.GetKeyUp(KeyCode.S))
        {
            StartShake(2f, 2f, 2.5f);
        }
        if (_isShaking)
        {
            UpdateShake();
        }
    }

    public void OnPlayerSpawn(GameObject player)
    {
        if (alwaysTargetPlayer)
        {
            target = player.transform;
        }
    }

    void DrawMargins()
    {
        // Only the z of this screen point is used, so the lines are drawn at the target's depth.
        Vector3 position = activeCamera.WorldToScreenPoint(target.position);

        // Draw top margin
        Vector3 startPoint = new Vector3(0, activeCamera.pixelHeight * (1 - topMargin), position.z);
        Vector3 endPoint = new Vector3(activeCamera.pixelWidth, activeCamera.pixelHeight * (1 - topMargin), position.z);

        Vector3 startPointInWorld = activeCamera.ScreenToWorldPoint(startPoint);
        Vector3 endPointInWorld = activeCamera.ScreenToWorldPoint(endPoint);

        Debug.DrawLine(startPointInWorld, endPointInWorld, Color.red);

        // Draw bottom margin
        startPoint = new Vector3(0, activeCamera.pixelHeight * bottomMargin, position.z);
        endPoint = new Vector3(activeCamera.pixelWidth, activeCamera.pixelHeight * bottomMargin, position.z);

        startPointInWorld = activeCamera.ScreenToWorldPoint(startPoint);
        endPointInWorld = activeCamera.ScreenToWorldPoint(endPoint);

        Debug.DrawLine(startPointInWorld, endPointInWorld, Color.red);
    }

    bool isWithinMargins()
    {
        // Viewport y runs from 0 at the bottom to 1 at the top. The comparisons are strict, so a
        // target exactly on a line counts as outside.
        Vector3 position = activeCamera.WorldToViewportPoint(target.position);

        if ((1 - topMargin > position.y) && (bottomMargin < position.y))
        {
            return true; // Player within margins
        }
        else
        {
            return false; // Player not within margins
        }
    }

    void UpdateCameraPosition()
    {
        // force is per second, so it is scaled by the fixed step. For example, force.x 6 with a
        // 0.02 step moves nextPosition 0.12 units.
        Vector3 posFinal = force * Time.fixedDeltaTime;
        nextPosition = cameraTransform.position + posFinal;
        // z is pinned every step, whatever force.z holds.
        nextPosition.z = -ZDistance;
    }

    void LateUpdate()
    {
        // The smooth time equals the frame time. force is passed by ref and becomes SmoothDamp's
        // current velocity.
        cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, nextPosition, ref force, Time.deltaTime);
    }

    void KeepPlayerWithinMargins()
    {
        // Works in pixels. A target 10 px above the top line gives correctiveSpeed 8; a target 10
        // px below the bottom line gives -12.
        float extraOffset = 2;
        float correctiveSpeed = 0;
        // This is the rate inside the band, where correctiveSpeed stays 0, so force.y becomes 0.
        float lerpSpeed = Mathf.Min(1, verticalSpringSpeed * Time.deltaTime);

        Vector3 position = activeCamera.WorldToScreenPoint(target.position);
        if (position.y > ScreenTopMargin())
        {
            correctiveSpeed = position.y - ScreenTopMargin() - extraOffset;
            lerpSpeed = Mathf.Min(1, speedUpWhenKeepingWithinMargins * Time.deltaTime);
        }
        else if (position.y < ScreenBottomMargin())
        {
            correctiveSpeed = position.y - ScreenBottomMargin() - extraOffset;
            lerpSpeed = Mathf.Min(1, speedDownWhenKeepingWithinMargins * Time.deltaTime);
        }
        // Lerp from 0 gives correctiveSpeed * lerpSpeed, for example 8 * min(1, 2 * 0.02) = 0.32.
        // The pixel offset is used directly as force.y.
        force.y = Mathf.Lerp(0.0f, correctiveSpeed, lerpSpeed);
    }

    bool CenterBetweenMargins()
    {
        float deadZone = 1.5f;
        Vector3 position = activeCamera.WorldToScreenPoint(target.position);
        // This is the pixel midpoint of the band. With a 1000 px screen and margins of 0.2 and
        // 0.3, bottom is 300, top is 800 and center is 550.
        float centerProportion = (ScreenBottomMargin() + ((ScreenTopMargin() - ScreenBottomMargin()) / 2));
        float correctiveSpeed = (position.y) - (centerProportion);

        force.y = Mathf.Lerp(0.0f, correctiveSpeed, (verticalSpringSpeed * Time.deltaTime));
        // Returns true within 1.5 px of the center, which stops vertical correction in
        // FixedUpdate.
        return (Mathf.Abs(correctiveSpeed) <= deadZone);
    }

    bool isValidTarget()
    {
        return target != null;
    }

    /// <summary>
    /// This is the pixel y of the top line, for example 1000 * (1 - 0.2) = 800.
    /// </summary>
    float ScreenTopMargin()
    {
        return activeCamera.pixelHeight * (1 - topMargin);
    }

    float ScreenBottomMargin()
    {
        return activeCamera.pixelHeight * bottomMargin;
    }

    /// <summary>
    /// Restores the values captured in Start. If called before Start, both margins become 0.
    /// </summary>
    public void ResetMargins()
    {
        topMargin = _defaultTopMargin;
        bottomMargin = _defaultBottomMargin;
    }
}
