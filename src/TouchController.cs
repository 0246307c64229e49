/*
 * Holds the on-screen button list and, on Awake, gives each button its camera, screen size and any
 * saved layout. In LateUpdate it advances every enabled button's state once. The query methods
 * look a key up and report held, just pressed or just released, returning false when no entry or
 * button matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TouchController : MonoBehaviour {
	
	public Camera cam;
	
	[Serializable]
	public class TouchButtonDesc {
		public TouchKey name;
		public TouchButton button;
	}
	
	public enum TouchKey {
		Left = 0,
		Right = 1,
		Jump = 2,
		Shoot = 3
	}
	
	[SerializeField]
	public List<TouchButtonDesc> buttons;
	
	public float screenWidth = 800;
	public float screenHeight = 480;
	
	void Awake() {
		Input.multiTouchEnabled = true;
		InitializeButtons();
	}

	void Start () {
		Input.ResetInputAxes();
	}
	
	void LateUpdate() {
		UpdateButtonStates();
	}
	
	public void ShowControlButtons(bool state) {
		foreach(TouchButtonDesc tbd in buttons) {
			if (tbd.button != null) {
				tbd.button.Show(state);
			}
		}
	}
	
	public void SetButtonAlpha(TouchKey button, float alpha) {
		TouchButton tb = GetButtonByName(button);
		if (tb != null) {
			tb.SetAlpha(alpha);
		}
	}
	
	public bool GetButton(TouchKey name) {
		TouchButton tb = GetButtonByName(name);
		if (tb != null) {
			return tb.isDown;
		}
		return false;
	}
	
	public bool GetButtonDown(TouchKey name) {
		TouchButton tb = GetButtonByName(name);
		if (tb != null) {
			return tb.midstate == TouchButton.MidState.PRESSED;
		}
		return false;
	}
	
	public bool GetButtonUp(TouchKey name) {
		TouchButton tb = GetButtonByName(name);
		if (tb != null) {
			return tb.midstate == TouchButton.MidState.RELEASED;
		}
		return false;
	}
	
	private void UpdateButtonStates() {
		// Because this runs in LateUpdate, states read during Update reflect the previous frame's
		// touches. UpdateState doesn't read the position argument.
		for (int i=0; i<buttons.Count; i++) {
			if (buttons[i].button != null && buttons[i].button.enabled) {
				buttons[i].button.UpdateState(Vector3.zero);
			}
		}
	}
	
	private TouchButton GetButtonByName(TouchKey name)
	{
		// Returns the first match, so a later entry with the same key is never used.
		for(int i = 0; i < buttons.Count; i++)
		{
			if(buttons[i].name == name)
			{
				return buttons[i].button;
			}
		}
		
		return null;
	}
	
	private void InitializeButtons()
	{
		for (int i=0; i<buttons.Count; i++) {
			if (buttons[i].button != null) {
				buttons[i].button.cam = cam;
				buttons[i].button.screenWidth = screenWidth;
				buttons[i].button.screenHeight = screenHeight;
				
				// A saved rect under these names replaces the collider-based bounds and also turns
				// off ignoreHeight for that button.
				if (buttons[i].name == TouchKey.Jump && StorageUtil.HasRect("JUMP")) {
					buttons[i].button.LoadBounds("JUMP");
				}
				if (buttons[i].name == TouchKey.Shoot && StorageUtil.HasRect("SHOOT")) {
					buttons[i].button.LoadBounds("SHOOT");
				}
				if (buttons[i].name == TouchKey.Left && StorageUtil.HasRect("LEFT")) {
					buttons[i].button.LoadBounds("LEFT");
				}
				if (buttons[i].name == TouchKey.Right && StorageUtil.HasRect("RIGHT")) {
					buttons[i].button.LoadBounds("RIGHT");
				}
			}
		}
	}
	
	
} // End of class TouchController
