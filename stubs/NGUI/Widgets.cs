// Small working replacement for NGUI (panels and widgets: UIPanel, UIWidget, UILabel, UISprite, UIRoot),
// written from the game's calls; no part of the game. Nothing is drawn: the widgets only hold their state.
using UnityEngine;

/// <summary>A group of widgets; its alpha (0..1) fades all of them.</summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] float _alpha = 1f;
	public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
}

/// <summary>Base of everything visible: a colour whose a is the widget's alpha.</summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Filled }
	public enum FillDirection { Horizontal }

	public Type type = Type.Simple;
	public FillDirection fillDirection;
	[SerializeField] float _fillAmount = 1f;
	/// <summary>How much of a Filled sprite shows, 0..1.</summary>
	public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
}

/// <summary>Top of a UI hierarchy (scaling is not modelled).</summary>
public class UIRoot : MonoBehaviour { }
