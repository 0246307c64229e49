/*
 * Makes the menu's sound manager available for injection. mapBindings reuses an instance already
 * in the scene or instantiates the SoundManager resource prefab, binds that instance as a
 * singleton, then starts the menu music.
 */
using UnityEngine;
using strange.extensions.injector.api;
using strange.extensions.context.api;
using steal.audio;

namespace steal
{	
	public class MainMenuContext : strange.extensions.context.impl.MVCSContext
	{
	    public MainMenuContext() : base () 
		{
		}
		
	    public MainMenuContext(MonoBehaviour view, bool autoStartup) : base (view, autoStartup)
		{
		}
		
		protected override void mapBindings()
		{
			// Sound manager
			SoundManager soundManager = GameObject.FindObjectOfType<SoundManager>();
			if(soundManager == null)
			{
				GameObject soundManager_instance = GameObject.Instantiate(Resources.Load("SoundManager")) as GameObject;
				soundManager = soundManager_instance.GetComponent<steal.audio.SoundManager>();
			}
			
			// Binding the existing instance means every injection receives this same object.
			injectionBinder.Bind<SoundManager>().To(soundManager).ToSingleton();
			
			soundManager.PlayMusic("menu");
		}
	}
}
