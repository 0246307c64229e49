/*
 * Decides each frame whether any touch falls inside one on-screen button's screen rectangle and
 * tracks press and release edges. The rectangle comes from LoadBounds or from projecting the box
 * collider through cam at end of frame. UpdateState must run once per frame, since PRESSED and
 * RELEASED last one call.
 */
using UnityEngine;
using System.Collections;

public class TouchButton : MonoBehaviour {
	public UnityEngine.BoxCollider boxCollider;
	
	public float screenWidth {get;set;}
	public float screenHeight {get;set;}
	
	public bool isDown {get; private set;}
	public MidState midstate {get; private set;}
	public Camera cam{get; set;}
	private UISprite _sprite;

	public enum MidState {
		NONE = 0,
		PRESSED = 1,
		RELEASED = 2
	}
	
	private Vector3 _buttonMin;
	private Vector3 _buttonMax;
	private bool _boundsCalculated;
	
	private Rect _buttonBounds = new Rect();
	private bool _inputEnabled = true;
	private bool _visualize = false;
	
	public bool ignoreHeight = true;

	void Awake()
	{
		if (boxCollider == null)
		{
			boxCollider = GetComponent<BoxCollider>();
		}
		
		_sprite = GetComponentInChildren<UISprite>();
		isDown = false;
		midstate = MidState.NONE;
	}
	
	void Start () {
	
	}
	
	public void LoadBounds(string buttonName) {
		Rect saved = StorageUtil.GetRect(buttonName);
		float width = saved.width;
		
		_buttonBounds = new Rect(saved.x, Screen.height-saved.y, width, saved.height);
		_boundsCalculated = true;
		ignoreHeight = false;
		
		Vector3 pos = StorageUtil.GetVector3(buttonName);
		transform.localPosition = pos;
		
		_visualize = true;
		
		Debug.Log("LoadBounds "+buttonName+" Rect: "+_buttonBounds.ToString());
	}
	
	public void Show(bool state) {
		if (_sprite != null) {
			_sprite.enabled = state;
		}
		_inputEnabled = state;
		
	}
	
	public void SetAlpha(float v) {
		_sprite.alpha = v;
	}
	
	public void UpdateState(Vector3 touchPosition)
	{
		bool wasDown = isDown;
		isDown = false;
		
		// Until the bounds are known, the test runs against the default zero-width rectangle,
		// which contains no point.
		if(!_boundsCalculated)
		{
			StartCoroutine(UpdateTouchButtonBounds());
		}
		
		if (_inputEnabled) {
			isDown = IsPressedGeneric();
		}

		// figure out mid-state
		midstate = MidState.NONE;
		// Example: down last call and up now gives RELEASED; down in both gives NONE while isDown
		// stays true.
		if(!wasDown && isDown)
		{
			midstate = MidState.PRESSED;
		}
		if(wasDown && !isDown)
		{
			midstate = MidState.RELEASED;
		}
	}
	
	private bool IsPressedGeneric() {
		int numTouches = Input.touchCount;
		for (int i=0; i<numTouches; i++) {
			Touch t = Input.GetTouch(i);
			Vector3 tp = t.position;
			if (IsInsideSprite(tp, ignoreHeight)) {
				return true;
			}
		}
		
		return false;
	}
	
	private bool IsPressedWP8() {
		int numTouches = StealWinMobPlugin.StealPlugin.touches.Count;
		for (int i=0; i<numTouches; i++) {
			Vector3 tp = new Vector3(StealWinMobPlugin.StealPlugin.touches[i].x, StealWinMobPlugin.StealPlugin.touches[i].y, 0);
			if (Screen.orientation == ScreenOrientation.LandscapeRight) {
				tp.x = Screen.width - tp.x;
				tp.y = Screen.height - tp.y;
			}
			
			if (IsInsideSprite(tp, ignoreHeight)) {
				return true;
			}
		}
		
		return false;
	}
	
	private bool IsInsideSprite(Vector3 p, bool ignoreHeight = false) {
		// With the height at the largest float, any touch inside the x range with screen y at or
		// below the button's projected top counts, however far below. The change to _buttonBounds
		// is kept.
		if(ignoreHeight) {
			_buttonBounds.height = float.MaxValue;
		}
		
		p.y = Screen.height-p.y;
		return _buttonBounds.Contains(p);
	}

	IEnumerator UpdateTouchButtonBounds()
	{
		yield return new WaitForEndOfFrame();
		CalculateButtonBounds();
		_boundsCalculated = true;
	}
	
	void CalculateButtonBounds()
	{
		Vector3 min = cam.WorldToScreenPoint(boxCollider.bounds.min);
		Vector3 max = cam.WorldToScreenPoint(boxCollider.bounds.max);
		
		// Example: with Screen.height 480 and projected corner y values 40 and 120, the rect
		// starts at y 360 and is 80 tall. It is measured top-down, which is why IsInsideSprite
		// flips touch y.
		_buttonBounds = new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
		
		_boundsCalculated = true;
	}
	
} // End of class TouchButton
