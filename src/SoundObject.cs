/*
 * A one-shot sound wrapper. Start subscribes to its SoundManager's restart, mute and volume
 * events, and OnDestroy unsubscribes from them. Once the AudioSource is no longer playing, the
 * object hands itself back through ReleaseSoundObject, or it destroys its GameObject when no
 * manager is set. soundMgr must be assigned before Start.
 */
using UnityEngine;
using steal.audio;

public class SoundObject : MonoBehaviour
{
    public AudioSource audioSource;
    public SoundManager soundMgr { get; set; }

    private void Awake()
    {
    }

    void Start()
    {
        soundMgr.OnLevelRestart.AddListener(OnLevelRestart);
        soundMgr.OnSoundFxMute.AddListener(OnMute);
        soundMgr.OnSoundFxVolumeChanged.AddListener(OnVolumeChange);
    }

    void OnDestroy()
    {
        // Release destroys an object that has no manager, and then there is nothing to leave.
        if (soundMgr == null)
            return;
        soundMgr.OnLevelRestart.RemoveListener(OnLevelRestart);
        soundMgr.OnSoundFxMute.RemoveListener(OnMute);
        soundMgr.OnSoundFxVolumeChanged.RemoveListener(OnVolumeChange);
    }

    private void Update()
    {
        // Also fires if playback never started, so Play must begin before the first Update.
        if (!audioSource.isPlaying)
            Release();
    }

    void Release()
    {
        if (soundMgr != null)
            soundMgr.ReleaseSoundObject(this);
        else
        {
            Debug.LogWarning("SoundMgr is null, using GameObject.Destroy()");
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// A level restart stops playback and releases the object at once, without waiting for the clip
    /// to end.
    /// </summary>
    void OnLevelRestart()
    {
        audioSource.Stop();
        Release();
    }

    void OnMute(bool isMuted)
    {
        audioSource.mute = isMuted;
    }

    void OnVolumeChange(float v)
    {
        audioSource.volume = v;
    }
}
