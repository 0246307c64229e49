using strange.extensions.context.impl;

namespace steal {
	/// <summary>
	/// Root of the level context: binds it in Awake but launches it (START spawns the player) only
	/// in Start, once every root of the scene has bound its context.
	/// </summary>
	public class StealLevelRoot : ContextView {
		private void Awake() {
			context = new LevelContext(this, false);
			context.Start();
		}

		private void Start() {
			context.Launch();
		}
	}
}
