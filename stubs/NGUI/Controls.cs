// Small working replacement for NGUI (controls: UIButton, UIToggle, UISlider), written from the game's calls;
// no part of the game.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Colours the widget on its object for the enabled or disabled state.</summary>
public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color disabledColor = Color.grey;

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = shouldBeEnabled ? defaultColor : disabledColor;
	}
}

/// <summary>A checkbox: a click flips the value; a changed value runs onChange.</summary>
public class UIToggle : MonoBehaviour
{
	[SerializeField] bool _value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return _value; }
		set { if (_value == value) return; _value = value; EventDelegate.Execute(onChange); }
	}

	// Added to the object before the game's UIEventListener, so the listener reads the flipped value.
	void OnClick() { if (enabled) value = !value; }
}

/// <summary>A 0..1 slider; a changed value runs onChange.</summary>
public class UISlider : MonoBehaviour
{
	[SerializeField] float _value = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (_value == v) return;
			_value = v;
			EventDelegate.Execute(onChange);
		}
	}
}
