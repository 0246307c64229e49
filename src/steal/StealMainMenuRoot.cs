/*
 * Creates and starts the menu context on Awake, with this object as its view.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;

namespace steal
{
	public class StealMainMenuRoot : ContextView
	{
		void Awake()
		{
			context = new MainMenuContext(this, true);
			context.Start();
		}
	}
}
