/*
 * Unity component carrying a name tag and an animation set name.
 */
using UnityEngine;

public class WeaponMeshView : MonoBehaviour
{
	public string nameTag;
	public string targetAnimationSet;
	
	void Start ()
	{
	}
}
