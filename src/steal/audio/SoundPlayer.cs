/*
 * Plays one clip, looked up by soundID from the injected SoundManager, on the GameObject's
 * AudioSource; Awake adds an AudioSource if there is none. Start unmutes the source, tracks the
 * manager's volume events, sets looping from playMode and plays immediately only when playOnStart
 * is set. Play can restart the clip later.
 */
using steal.audio;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace steal.audio
{
	public class SoundPlayer : EventView
	{
        public enum PlayMode { Once, Loop };

		[Inject]
        public SoundManager soundMgr { get; set; }

	    public string soundID;
        public bool playOnStart = true;
	    public PlayMode playMode;

	    private AudioSource _audioSrc;

        void Awake()
	    {
	        _audioSrc = GetComponent<AudioSource>();
	        if (_audioSrc == null)
	        {
	            _audioSrc = gameObject.AddComponent<AudioSource>();
	        }
	    }

        // Use this for initialization
        void Start()
	    {
            base.Start();
            soundMgr.OnSoundFxVolumeChanged.AddListener(OnVolumeChange);
            // Mute is only cleared here; no mute event is subscribed.
            OnMute(false);

            _audioSrc.loop = (playMode == PlayMode.Loop);
            SoundManager.SoundDesc desc = soundMgr.GetSoundDescByName(soundID);
            // An unknown ID logs a warning and returns before the clip, the volume and autoplay
            // are set. The volume listener is already added at this point.
            if (desc == null)
            {
                Debug.LogWarning(gameObject.name + " SoundPlayer warning, soundId " + soundID + " not found in SoundManager");
                return;
            }
            _audioSrc.clip = desc.audioClip;
            _audioSrc.volume = soundMgr.soundVolume;

            if (playOnStart)
                _audioSrc.Play();
        }

        void OnDestroy()
        {
            // Removes the only listener that Start added.
            soundMgr.OnSoundFxVolumeChanged.RemoveListener(OnVolumeChange);
        }

        public void Play()
        {
            _audioSrc.Play();
        }

	    void OnMute(bool isMuted)
	    {
	        _audioSrc.mute = isMuted;
	    }

	    void OnVolumeChange(float v)
	    {
	        _audioSrc.volume = v;
	    }
	}
}
