// The host's scene-building helpers: what a scene file would hold, made in code. No part of the game.
using UnityEngine;

public static class Build
{
	public const int UILayer = 5, TriggerLayer = 2, PlayerLayer = 8, EnemyLayer = 9, ProjectileLayer = 10;

	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static T Add<T>(this GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>A solid box (ground, wall) or, with trigger, a trigger volume on the Ignore Raycast layer.</summary>
	public static BoxCollider Box(GameObject go, float w, float h, bool trigger = false)
	{
		var box = go.Add<BoxCollider>();
		box.size = new Vector3(w, h, 2);
		box.isTrigger = trigger;
		if (trigger) go.layer = TriggerLayer;
		return box;
	}

	public static UIPanel Panel(string name, GameObject parent, float alpha = 1)
	{
		var panel = Obj(name, parent).Add<UIPanel>();
		panel.alpha = alpha;
		return panel;
	}

	public static UILabel Label(string name, GameObject parent, string text = "")
	{
		var label = Obj(name, parent).Add<UILabel>();
		label.text = text;
		return label;
	}

	public static UISprite Sprite(string name, GameObject parent)
	{
		return Obj(name, parent).Add<UISprite>();
	}

	/// <summary>A clickable button: collider, sprite and NGUI button colours.</summary>
	public static GameObject Button(string name, GameObject parent, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		go.Add<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.1f);
		go.Add<UISprite>();
		go.Add<UIButton>();
		return go;
	}

	public static UIToggle Toggle(string name, GameObject parent, bool value = true)
	{
		GameObject go = Button(name, parent);
		var toggle = go.Add<UIToggle>();
		toggle.value = value;
		return toggle;
	}

	public static UISlider Slider(string name, GameObject parent, float value = 1)
	{
		GameObject go = Button(name, parent);
		var slider = go.Add<UISlider>();
		slider.value = value;
		return slider;
	}

	/// <summary>The UI camera: orthographic, sees the UI layer, and is how clicks reach the widgets.</summary>
	public static Camera UICam(string name, GameObject parent = null)
	{
		GameObject go = Obj(name, parent, 0, 0, -10);
		go.layer = UILayer;
		var cam = go.Add<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 1;
		cam.cullingMask = 1 << UILayer;
		go.Add<UICamera>();
		return cam;
	}

	/// <summary>A silent clip of the given length (the art and sound are blank placeholders).</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false);
	}
}
