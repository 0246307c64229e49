// Plain stand-in for the Daikon Forge GUI label (named by the unused HUDView): an empty component. Not part of the game.
using UnityEngine;

public class dfLabel : MonoBehaviour {
}
