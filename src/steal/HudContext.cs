/*
 * Sets up the HUD's StrangeIoC bindings. The TouchController found in the scene is bound as a
 * cross-context singleton, and each HUDViewNGUI is given a HUDViewMediator.
 */
using strange.extensions.context.impl;
using steal.hud;

namespace steal {
	public class HudContext : MVCSContext {
		public HudContext(): base() {
		}

		public HudContext(UnityEngine.MonoBehaviour view, bool autoStartup): base(view, autoStartup) {
		}
		
		protected override void mapBindings() {
			var ctrl = UnityEngine.Object.FindObjectOfType(typeof(TouchController)) as TouchController;
			injectionBinder.Bind<TouchController>().To(ctrl).ToSingleton().CrossContext();
			
			mediationBinder.Bind<HUDViewNGUI>().To<HUDViewMediator>();
		}
	}
}
