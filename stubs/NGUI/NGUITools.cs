// Small working replacement for NGUI (NGUITools helpers), written from the game's calls; no part of the game.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of the UI's own sounds (the game keeps it at its effects volume).</summary>
	public static float soundVolume = 1f;

	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	/// <summary>The T on `go` or on the nearest of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>The first live camera whose culling mask includes `layer`.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int bit = 1 << layer;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & bit) != 0) return cam;
		return null;
	}
}
