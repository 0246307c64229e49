/*
 * A draggable control button that reports its collider's screen rectangle and draws its assigned
 * touch area as a translucent grey box. The view sets the area through SetAreaRect and reads it
 * back, and OnGUI paints it on every GUI pass. _cam and _collider are only found in Start, so both
 * rect getters need Start to have run first.
 */
using UnityEngine;

public class EditableButton : MonoBehaviour {

	private EditControlsView _view;
	private Camera _cam;
	private bool _pressed;
	private BoxCollider _collider;
	private int _height;
	private int _width;
	private Vector3 _origPos;
	private Vector3 _origPosScreen;
	private float _topMargin;
	private UIRoot _root;
	private Texture2D _areaTexture;
	private GUIStyle _areaStyle;

	private Rect _areaRect = new Rect(0, 0, 10, 10);

	public Rect rectBounds { get { return GetRectBounds(); }}


	void Awake()
	{
		_areaTexture = new Texture2D(1, 1);
		_areaTexture.SetPixel(0, 0,  Color.grey);
		_areaTexture.Apply();
	}

	void Start() 
	{
		_view = NGUITools.FindInParents<EditControlsView>(this.gameObject);
		_cam = NGUITools.FindCameraForLayer(this.gameObject.layer);
		_collider = this.GetComponent<BoxCollider>();
		_root = NGUITools.FindInParents<UIRoot>(this.gameObject);
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Converts the position to screen space, offsets it by the drag delta in pixels and converts
	/// it back. This keeps the screen depth, so the button stays in its plane.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		Vector3 conv = _cam.WorldToScreenPoint(transform.position);
		conv += new Vector3(delta.x, delta.y);

		transform.position = _cam.ScreenToWorldPoint(conv);
	}

	void OnPress(bool pressed)
	{
		_pressed = pressed;
	}

	public Rect areaRect
	{
		get { return _areaRect; }
	}

	public void SetAreaRect(Rect r)
	{
		_areaRect = r;
	}

	public Rect GetColliderRect()
	{
		Vector3 submin = _cam.WorldToScreenPoint(_collider.bounds.min);
		Vector3 submax = _cam.WorldToScreenPoint(_collider.bounds.max);
		float w = _collider.size.x;
    	// Width and height here are the collider's local size, not screen pixels.
    	Rect r = new Rect(submin.x, submax.y, w, _collider.size.y);
    	return r;
	}

	public Vector3 GetSpritePosition()
	{
		return transform.localPosition;
	}

	void OnGUI()
	{
		_areaStyle = new GUIStyle(GUI.skin.box);
		_areaStyle.normal.background = _areaTexture;


		float adjust = 0.9f;
		GUI.color = new Color(adjust, adjust, adjust, 0.40f);
		
		float adjustedWidth = _areaRect.width;
		// GUI space has y pointing down, so Screen.height - y turns the stored top edge into a GUI
		// top coordinate.
		GUI.Box(new Rect(_areaRect.x, Screen.height - _areaRect.y, adjustedWidth, _areaRect.height), 
					string.Empty, _areaStyle);

	}

	private Rect GetRectBounds()
	{
		Vector3 submin = _cam.WorldToScreenPoint(_collider.bounds.min);
		Vector3 submax = _cam.WorldToScreenPoint(_collider.bounds.max);
    	Rect r = new Rect(submin.x, submin.y, submax.x - submin.x, submax.y - submin.y);
    	return r;
	}
}
