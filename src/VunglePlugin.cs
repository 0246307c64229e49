using System;
using UnityEngine;

/// <summary>
/// Must be initialised through Init before DisplayAdvert or IsVideoAvailable, which call _instance
/// without checking _initialized.
/// </summary>
public class VunglePlugin : MonoBehaviour
{
    AndroidJavaObject _instance = null;    // Instance of Vungle plugin Java class
    bool _initialized = false;             // Whether the Vungle plugin has been initialized

	// adStarted/Ended callbacks
    public static event Action videoAdStartedEvent;
    /// <summary>
    /// Static, so subscribers get events from whichever object receives the callbacks.
    /// </summary>
    public static event Action videoAdEndedEvent;

    private void Awake()
    {
        // Set the name of this gameObject so we can make calls to it from Java
        gameObject.name = "VunglePlugin";
        // Keeps this object across scene loads, so callbacks sent to the "VunglePlugin" name still
        // find a receiver.
        DontDestroyOnLoad(gameObject);

        // Ensure the script instance is not destroyed, so it not getting callbacks
        // Note: Unity only creates one instance of this class
    }

    /// <summary>
    /// Handle the device being paused and resumed
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        // Are we paused
        if (_initialized)
        {
            
            // Yes, Inform Vungle of the change
            // Note: This is needed to ensure that we do not over-report ad displays
            //       e.g. if we pause while watching an ad
            _instance.Call<bool>("Pause", paused);	
        
        }
    }
	
    /// <summary>
    /// Initialize the Vungle Plugin
    /// </summary>
    public void Init(string appId)
	{
        // Only allow a single initialisation
        if (_initialized == false)
        {
            // Load the Java code for the helper plugin
            AndroidJavaClass objVungle = new AndroidJavaClass("com.brivarex.vungleplugin.Main");
            // The Java side exposes a static "instance" field; it is fetched once here, while
            // InitVungle below runs on every call to Init.
            _instance = objVungle.GetStatic<AndroidJavaObject>("instance");

            // Mark as initialized
            _initialized = true;
        }		

        // Initialize Vungle.
		_instance.Call("InitVungle", appId);	
	}

    /// <summary>
    /// Display a video ad (if one is ready)
    /// </summary>
	public void DisplayAdvert()
	{
        // Show the Vungle ad screen.
        _instance.Call("PlayVideoAd");		
	}

	/// <summary>
	/// Check if a video ad is available and ready to be played back.
	/// </summary>
	/// <returns>true if an ad is available, false otherwise</returns>
    public bool IsVideoAvailable()
	{
		// Call the plugin for the status of whether a Vungle ad is available.
		return _instance.Call<bool>("IsVideoAvailable");
	}
	

	/// <summary>
	/// Callback for when a video ad starts playing.
	/// </summary>
	public void OnVungleAdStart() {
        // Called by name from the Java side; renaming these methods stops the events from firing.
        Debug.Log("OnVungleAdStart callback");

        // Trigger the start event
        if (videoAdStartedEvent != null)
            videoAdStartedEvent();
	}
	
	/// <summary>
    /// Callback for when a video ad has finished playing.
	/// </summary>
	public void OnVungleAdEnd() {
        Debug.Log("OnVungleAdEnd callback");

        // Trigger the ended event
        if (videoAdEndedEvent != null)
            videoAdEndedEvent();
	}

	/// <summary>
	/// A view callback is treated as the end of an ad, so listeners get videoAdEndedEvent for it as
	/// well.
	/// </summary>
	public void OnVungleView() {
		OnVungleAdEnd();
	}
}
