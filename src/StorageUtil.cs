using UnityEngine;

/// <summary>
/// Keeps Rects and Vector3s in PlayerPrefs, one float per component; a key can hold a Rect and a
/// Vector3 at once.
/// </summary>
public static class StorageUtil {

	public static void SetRect(string key, Rect r) {
		PlayerPrefs.SetFloat(key + "_rect_x", r.x);
		PlayerPrefs.SetFloat(key + "_rect_y", r.y);
		PlayerPrefs.SetFloat(key + "_rect_w", r.width);
		PlayerPrefs.SetFloat(key + "_rect_h", r.height);
		PlayerPrefs.Save();
	}

	public static Rect GetRect(string key) {
		return new Rect(PlayerPrefs.GetFloat(key + "_rect_x"), PlayerPrefs.GetFloat(key + "_rect_y"),
		                PlayerPrefs.GetFloat(key + "_rect_w"), PlayerPrefs.GetFloat(key + "_rect_h"));
	}

	public static bool HasRect(string key) {
		return PlayerPrefs.HasKey(key + "_rect_x");
	}

	public static void SetVector3(string key, Vector3 v) {
		PlayerPrefs.SetFloat(key + "_vec_x", v.x);
		PlayerPrefs.SetFloat(key + "_vec_y", v.y);
		PlayerPrefs.SetFloat(key + "_vec_z", v.z);
		PlayerPrefs.Save();
	}

	public static Vector3 GetVector3(string key) {
		return new Vector3(PlayerPrefs.GetFloat(key + "_vec_x"), PlayerPrefs.GetFloat(key + "_vec_y"),
		                   PlayerPrefs.GetFloat(key + "_vec_z"));
	}
}
