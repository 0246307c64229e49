// Small working replacement for NGUI (input: UICamera, UIEventListener), written from the game's calls;
// no part of the game. There is no pointer or raycast: the host names the object it clicks or drags.
using UnityEngine;

/// <summary>
/// The UI's input switch. UI input is on while a live, active, enabled UICamera has useMouse or useTouch on.
/// The host-side Click/Drag are the one way clicks, presses and drags reach an object: only while input is on,
/// only to an active object whose collider exists and is enabled, as OnPress(bool)/OnClick/OnDrag(Vector2)
/// messages to every script on that object.
/// </summary>
public class UICamera : MonoBehaviour
{
	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	/// <summary>Host: a tap on `go` (OnPress(true), OnPress(false), OnClick). False (and logged) when not delivered.</summary>
	public static bool Click(GameObject go)
	{
		if (!CanReach(go, "click")) return false;
		Send(go, "OnPress", true);
		Send(go, "OnPress", false);
		Send(go, "OnClick", null);
		return true;
	}

	/// <summary>Host: a drag of `go` by `delta` pixels (OnPress(true), OnDrag(delta), OnPress(false)).</summary>
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!CanReach(go, "drag")) return false;
		Send(go, "OnPress", true);
		Send(go, "OnDrag", delta);
		Send(go, "OnPress", false);
		return true;
	}

	static bool CanReach(GameObject go, string what)
	{
		string why = null;
		if (go == null) why = "the object is gone";
		else if (!InputOn()) why = "UI input is off";
		else if (!go.activeInHierarchy) why = "the object is inactive";
		else if (go.collider == null) why = "the object has no collider";
		else if (!go.collider.enabled) why = "its collider is disabled";
		if (why != null) Debug.Log("UICamera: " + what + " on " + (go == null ? "null" : go.name) + " not delivered: " + why);
		return why == null;
	}

	static bool InputOn()
	{
		foreach (UICamera cam in FindObjectsOfType<UICamera>())
			if (cam.enabled && (cam.useMouse || cam.useTouch)) return true;
		return false;
	}

	static void Send(GameObject go, string message, object arg) { go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); }
}

/// <summary>Forwards the OnClick its object receives to `onClick`.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	/// <summary>The object's listener, added if it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
}
