using UnityEngine;

// class used exclusively for placing navigation points in scene
public class NavigationPoint : MonoBehaviour
{
	/// <summary>
	/// Yellow half-transparent sphere marking the point in the editor; the previous gizmo color is
	/// restored afterwards so other gizmos are not tinted.
	/// </summary>
	void OnDrawGizmos()
	{
		// all this, just to debug draw a sphere? yuck...
		Color old = Gizmos.color;
		Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.5f);

		// draw sphere
		Gizmos.DrawSphere(this.transform.position, 0.5f);

		Gizmos.color = old;
	}
}
