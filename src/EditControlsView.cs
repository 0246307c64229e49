/*
 * Lets the player drag the four on-screen control buttons into new places, and works out each
 * button's touch area from where its neighbours sit. Each frame, Update runs ProcessButton over
 * every button in two passes. The first pass splits the vertical gap to each overlapping neighbour
 * at its midpoint. The final pass snaps each area to the areas the neighbours got from the first
 * pass. Positions are loaded in Start and saved when leaving for the main menu, by button or by
 * Escape.
 */
using UnityEngine;

public class EditControlsView : MonoBehaviour {
	public GameObject backToMenuBtn;
	public GameObject resetControlsBtn;
	public EditableButton leftBtn;
	public EditableButton rightBtn;
	public EditableButton jumpBtn;
	public EditableButton shootBtn;

	private EditableButton[] _buttons;
	private UIRoot _root;
	public static Vector3 JUMP_BTN_DEFAULT_LOCALPOS = new Vector3(-1.233069f, 0.3268054f, 0f);
	public static Vector3 SHOOT_BTN_DEFAULT_LOCALPOS = new Vector3(-1.997f, 0.3194761f, 0f);
	public static Vector3 LEFT_BTN_DEFAULT_LOCALPOS = new Vector3(-0.6568f, 0.335f, 0f);
	public static Vector3 RIGHT_BTN_DEFAULT_LOCALPOS = new Vector3(0.1138f, 0.335f, 0f);

	// Use this for initialization
	void Awake () {
		// Passing true also collects buttons on inactive children, so every button takes part in
		// the area layout.
		_buttons = this.gameObject.GetComponentsInChildren<EditableButton>(true);
		_root = this.GetComponent<UIRoot>();

		UIEventListener.Get(resetControlsBtn).onClick += OnResetAll;
		UIEventListener.Get(backToMenuBtn).onClick += OnBackToMenu;
	}


	void Start()
	{
		LoadControls();
	}
	
	// Update is called once per frame
	void Update () {
		// The first pass must finish for all buttons before the final pass starts, because the
		// final pass reads the neighbours' areaRect values that the first pass set.
		for (int i = 0; i < _buttons.Length; ++i)
		{
			ProcessButton(_buttons[i], false);
		}

		// final process
		for (int i = 0; i < _buttons.Length; ++i)
		{
			ProcessButton(_buttons[i], true);
		}

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnBackToMenu(null);
		}
	}

	void OnResetAll(GameObject go)
	{
		jumpBtn.transform.localPosition = JUMP_BTN_DEFAULT_LOCALPOS;
		shootBtn.transform.localPosition = SHOOT_BTN_DEFAULT_LOCALPOS;
		leftBtn.transform.localPosition = LEFT_BTN_DEFAULT_LOCALPOS;
		rightBtn.transform.localPosition = RIGHT_BTN_DEFAULT_LOCALPOS;
	}

	void OnBackToMenu(GameObject go)
	{
        SaveControls();
		Input.ResetInputAxes();
		Application.LoadLevel("mainMenu");
	}

	/// <summary>
	/// Area rects use screen coordinates with y pointing up: y is the top edge and height reaches
	/// down. Worked example with Screen.height 800: the top limit starts at 760. A neighbour
	/// spanning y 300..400, above this button at y 100..200 and overlapping it in x, sets the top
	/// to 300 - 50 = 250 and becomes topBtn.
	/// </summary>
	void ProcessButton(EditableButton btn, bool finalSweep)
	{
		Rect thisRect = btn.rectBounds;
		int touchTopLimit =  Screen.height - 40;
		int touchBottomLimit = 0;
		int nextTopMargin = touchTopLimit;
		int nextBottomMargin = touchBottomLimit;

		EditableButton topBtn = null;
		EditableButton bottomBtn = null;

		for (int i = 0; i < _buttons.Length; ++i)
		{
			if (btn != _buttons[i])
			{
				Rect r = _buttons[i].rectBounds;
				if (thisRect.xMax >= r.xMin && thisRect.xMin <= r.xMax) 
				{
					if (thisRect.yMax <= r.yMin && r.yMin < touchTopLimit)
					{
						touchTopLimit = ((int)r.yMin - (int)((r.yMin - thisRect.yMax) * 0.5f));
					}
					else if (thisRect.yMax >= r.yMin && thisRect.yMax <= r.yMax) // inside targets y bounds
					{
						touchTopLimit = (int)thisRect.yMax;
					}
					else if (thisRect.yMin >= r.yMax && r.yMax > touchBottomLimit)
					{
						touchBottomLimit = ((int)r.yMax + (int)((thisRect.yMin - r.yMax) * 0.5f));
					}
					else if (thisRect.yMin <= r.yMax && thisRect.yMax >= r.yMax)
					{
						touchBottomLimit = (int)thisRect.yMin;
					}

					if (touchTopLimit < nextTopMargin)
					{
						topBtn = _buttons[i];
						nextTopMargin = touchTopLimit;
					}

					if (touchBottomLimit > nextBottomMargin)
					{
						bottomBtn = _buttons[i];
						nextBottomMargin = touchBottomLimit;
					}

				}
			}
		}

		if (finalSweep && topBtn != null)
		{
			// In the final pass the top moves to the bottom edge of the neighbour's area, but
			// never below this button's own top. The bottom likewise moves to the lower
			// neighbour's area top, but never above this button's own bottom.
			nextTopMargin = (int)(topBtn.areaRect.y - topBtn.areaRect.height);
			nextTopMargin = (int)Mathf.Max(nextTopMargin, thisRect.yMax);
		}

		if (finalSweep && bottomBtn != null)
		{
			nextBottomMargin = (int)(bottomBtn.areaRect.y);
			nextBottomMargin = (int)Mathf.Min(nextBottomMargin, thisRect.yMin);
		}

		// Only the x of the collider rect is used here, so the area lines up with the button's
		// left edge.
		Rect btnRect = btn.GetColliderRect();
		float yheight = nextTopMargin - nextBottomMargin;
		Rect newRect = new Rect(btnRect.x, nextTopMargin, thisRect.width, yheight);
		btn.SetAreaRect(newRect);
	}
	
	  
	void SaveControls()
	{
		Debug.Log("SAVED");
        StorageUtil.SetRect("JUMP", jumpBtn.areaRect);
        StorageUtil.SetVector3("JUMP", jumpBtn.GetSpritePosition());
        StorageUtil.SetRect("SHOOT", shootBtn.areaRect);
        StorageUtil.SetVector3("SHOOT", shootBtn.GetSpritePosition());
        StorageUtil.SetRect("LEFT", leftBtn.areaRect);
        StorageUtil.SetVector3("LEFT", leftBtn.GetSpritePosition());
        StorageUtil.SetRect("RIGHT", rightBtn.areaRect);
        StorageUtil.SetVector3("RIGHT", rightBtn.GetSpritePosition());
        Debug.Log("Saved pos " + jumpBtn.GetSpritePosition().ToString());
        
	}
	
	void LoadControls()
	{
        // Only the JUMP key is checked before all four positions are read. Saved area rects are
        // not read back, because Update recomputes them every frame.
        if (StorageUtil.HasRect("JUMP")) 
        {
            jumpBtn.transform.localPosition = StorageUtil.GetVector3("JUMP");
            shootBtn.transform.localPosition = StorageUtil.GetVector3("SHOOT");
            leftBtn.transform.localPosition = StorageUtil.GetVector3("LEFT");
            rightBtn.transform.localPosition = StorageUtil.GetVector3("RIGHT");
   
        }
        else
        {
            OnResetAll(null);
        }
        
	}
}
