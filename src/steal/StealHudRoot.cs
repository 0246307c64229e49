/*
 * Creates and starts the HUD context when this root object wakes.
 */
using strange.extensions.context.impl;
using UnityEngine;

namespace steal {
	public class StealHudRoot : ContextView {
		private void Awake() {
			context = new HudContext(this, true);
			context.Start();
		}
	}
}
