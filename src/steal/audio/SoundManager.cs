/*
 * Keeps one persistent sound manager that plays pooled positional effects and one looping music
 * track, and keeps volume and mute settings in PlayerPrefs. The first instance to wake becomes the
 * static instance, survives scene loads and builds the pool and the music source; later copies
 * destroy themselves. Music volume is kept as a value from 0 to 1 and scaled by maxMusicVolume on
 * the AudioSource, and each mute saves the level it replaced so unmuting can restore it. Music
 * mute also follows the platform plugin, which forces silence while the game lacks media control.
 */
using System.Collections.Generic;
using UnityEngine;
using steal;
using strange.extensions.signal.impl;

namespace steal.audio
{
	public class SoundManager : MonoBehaviour
	{
		[System.Serializable]
		public class SoundDesc
		{
			public string soundId;
			public AudioClip audioClip;
		}

		/// <summary>
		/// character matching names to sound/effect/whatever
		/// </summary>
		public List<SoundDesc> effectList;
		public List<SoundDesc> musicList;

		private Pool _pool;
		private AudioSource _musicPlayer;
		/// <summary>
		/// Set only in Awake; any later instance sees it set and destroys itself.
		/// </summary>
		private static SoundManager _instance;

		public readonly string SoundFxMutedKey = "sound_fx_muted";
		public readonly string MusicMutedKey = "music_muted";
		public readonly string SoundFxVolumeKey = "sound_fx_volume";
		public readonly string MusicVolumeKey = "music_volume";

		public Signal OnLevelRestart = new Signal();
		public Signal<float> OnSoundFxVolumeChanged = new Signal<float>();
		public Signal<bool> OnSoundFxMute = new Signal<bool>();
		public Signal<bool> OnMusicMute = new Signal<bool>();

		/// <summary>
		/// Also changed by the volume setters, which treat a volume of 0 as muted.
		/// </summary>
		public bool isSoundFxMuted { get; private set; }
		public bool isMusicMuted { get; private set; }

		public readonly float maxMusicVolume = 0.2f;
		float _musicPlayerDefaultVolume = 0.15f;
		float _prevMusicVolume = 0.2f;
		float _prevSoundFxVolume = 1f;

		/// <summary>
		/// A player volume of 0.1 reads as 0.5. This needs _musicPlayer, which exists only after
		/// InitializeSoundMgr.
		/// </summary>
		public float musicVolume { get { return _musicPlayer.volume / maxMusicVolume; } }
		public float soundVolume { get; private set; }


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// MonoBehaviour lifecycles
		////////////////////////////////////////////////////////////////////////////////////////////////////
		#region MonoBehaviour lifecycles
		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
				DontDestroyOnLoad (_instance.gameObject);
				InitializeSoundMgr();
			}
			else
			{
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
		}
		
		void OnApplicationPause( bool gamePaused )
		{
			// when coming back from break we should try to play the stored track again
			if( !gamePaused )
			{
				SetMusicMute( isMusicMuted );
			}
		}
		#endregion
		

		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// Public
		////////////////////////////////////////////////////////////////////////////////////////////////////
		void InitializeSoundMgr()
		{
			// The template starts inactive, so copies made from it start disabled until they are
			// used.
			var pooledGameObject = new GameObject("PooledSoundObjectInstance");
			pooledGameObject.transform.parent = transform;
			var audioSource = pooledGameObject.AddComponent<AudioSource>();
			var so = pooledGameObject.AddComponent<SoundObject>();
			so.audioSource = audioSource;
			so.soundMgr = this;
			pooledGameObject.SetActive(false);
			_pool = new Pool(2, pooledGameObject, transform);

			// Adds one ready instance per effect, with its clip and volume 0; SpawnSoundFxInstance
			// sets the clip and volume again on reuse.
			var count = effectList.Count;
			for (var i = 0; i < count; i++)
			{
				var obj = Instantiate(pooledGameObject) as GameObject;
				obj.SetActive(true);
				var objAudioSource = obj.GetComponent<AudioSource>();
				var soundObj = obj.GetComponent<SoundObject>();
				soundObj.soundMgr = this;
				objAudioSource.clip = effectList[i].audioClip;
				objAudioSource.volume = 0;
				_pool.AddInstance(obj);
			}

			_musicPlayer = gameObject.AddComponent<AudioSource>();

			// read previously stored levels
			var musicVol = PlayerPrefs.GetFloat( MusicVolumeKey, 1 );
			var soundVol = PlayerPrefs.GetFloat( SoundFxVolumeKey, 1 );
			_prevMusicVolume = musicVol;
			_prevSoundFxVolume = soundVol;
			SetMusicVolume( musicVol );
			SetSoundVolume( soundVol );

			// The stored mute states are applied over the stored levels.
			isSoundFxMuted = PlayerPrefs.GetInt( SoundFxMutedKey, 0 ) == 1;
			SetSoundFxMute( isSoundFxMuted );
			isMusicMuted = PlayerPrefs.GetInt( MusicMutedKey, 0 ) == 1;
			SetMusicMute( isMusicMuted );

			// Any media-state change from the plugin reapplies the music mute, which also checks
			// whether the game has control.
			StealWinMobPlugin.StealPlugin.mediaStateChanged += StealPlugin_mediaStateChanged;
		}

		void StealPlugin_mediaStateChanged (object sender, System.EventArgs e)
		{
			SetMusicMute( isMusicMuted );
		}

		public void SaveSettings()
		{
			// A muted level is saved as the volume unmuting returns to, beside the mute state.
			PlayerPrefs.SetFloat( SoundFxVolumeKey, isSoundFxMuted ? _prevSoundFxVolume : soundVolume );
			PlayerPrefs.SetInt( SoundFxMutedKey, isSoundFxMuted ? 1 : 0 );
			PlayerPrefs.SetFloat( MusicVolumeKey, musicVolume == 0 ? _prevMusicVolume : musicVolume );
			PlayerPrefs.SetInt( MusicMutedKey, isMusicMuted ? 1 : 0 );
			PlayerPrefs.Save();
		}

		public void PauseMusic( bool isPaused )
		{
			if( isPaused )
			{
				_musicPlayer.Pause();
			}
			else
			{
				_musicPlayer.Play();
			}
		}

		public void PlayMusic( string musicId )
		{
			PlayMusicImpl( musicId );
		}

		public void SpawnSound( string soundId, Vector3 position )
		{
			SpawnSoundFxInstance( soundId, position );
		}

		public void ReleaseSoundObject(SoundObject obj)
		{
			_pool.Release(obj.gameObject);
		}

		public SoundDesc GetSoundDescByName( string soundId )
		{
			// Returns the first match by id, so with duplicate ids the earliest one is used;
			// returns null if none match.
			foreach (var soundDesc in effectList)
			{
				if (soundDesc.soundId == soundId)
				{
					return soundDesc;
				}
			}
			return null;
		}

		public SoundDesc GetMusicDescByName( string musicID )
		{
			// Find returns null when no entry matches, which PlayMusicImpl checks.
			return musicList.Find( (x) => x.soundId == musicID );
		}

		public void StopAll()
		{
			OnLevelRestart.Dispatch ();
		}

		public void SetSoundFxMute( bool isMuted )
		{
			if( isMuted )
			{
				// Saves the current level before zeroing so unmuting can restore it.
				_prevSoundFxVolume = soundVolume;
				SetSoundVolume( 0f );
			}
			else
			{
				SetSoundVolume( _prevSoundFxVolume );
			}
		}

		public void SetMusicMute( bool isMuted )
		{
			// Muted either on request or when the plugin reports that the game lacks media
			// control.
			bool muteNow = isMuted || !StealWinMobPlugin.StealPlugin.gameHasControl;

			if( muteNow )
			{
				// Saves the normalised volume so unmuting scales it back by maxMusicVolume; music
				// that is silent already keeps the volume saved before.
				if( musicVolume > 0 )
					_prevMusicVolume = musicVolume;
				SetMusicVolume( 0f );
			}
			else
			{
				SetMusicVolume( _prevMusicVolume );
			}
			// Written after SetMusicVolume, which also sets this flag, so the requested state
			// wins and is applied again once control returns.
			isMusicMuted = isMuted;
			// Listeners get the state actually applied, not the one requested.
			OnMusicMute.Dispatch( muteNow );
		}

		public void SetMusicVolume( float v )
		{
			_musicPlayer.volume = v * maxMusicVolume;
			// Any volume of 0 counts as muted, whether set here or through a mute.
			isMusicMuted = v == 0;
		}

		public void SetSoundVolume( float v )
		{
			soundVolume = v;
			// Keeps NGUI's own sound volume in step with this manager.
			NGUITools.soundVolume = v;
			isSoundFxMuted = v == 0;
			OnSoundFxVolumeChanged.Dispatch( v );
		}


		////////////////////////////////////////////////////////////////////////////////////////////////////
		/// Private
		////////////////////////////////////////////////////////////////////////////////////////////////////
		void SpawnSoundFxInstance( string soundId, Vector3 position )
		{
			var sd = GetSoundDescByName( soundId );

			// An unknown id does nothing and takes no instance from the pool.
			if (sd!= null)
			{
				var obj = _pool.GetInstance();
				obj.SetActive(true);
				obj.transform.position = position;
				var so = obj.GetComponent<SoundObject>();
				so.soundMgr = this;
				var audioScr = obj.GetComponent<AudioSource>();
				audioScr.clip = sd.audioClip;
				audioScr.dopplerLevel = 0f;
				// Linear rolloff: full volume within 0.5 units, falling to silence at 21.
				audioScr.rolloffMode = AudioRolloffMode.Linear;
				audioScr.minDistance = 0.5f;
				audioScr.maxDistance = 21f;
				// Uses the current effect volume, so a muted manager plays effects at 0.
				audioScr.volume = soundVolume;
				audioScr.Play();
			}
		}

		void PlayMusicImpl( string musicId )
		{
			var musicDesc = GetMusicDescByName( musicId );
			if (musicDesc == null )
			{
				Debug.LogWarning (gameObject.name + " no musicId  " + musicId + " found!");
				return;
			}

			// A new clip replaces and restarts the track; the same clip is left alone while
			// playing, so repeated calls don't restart it.
			if( _musicPlayer.clip != musicDesc.audioClip )
			{
				_musicPlayer.Stop();
				_musicPlayer.clip = musicDesc.audioClip;
				_musicPlayer.loop = true;
				_musicPlayer.Play();
			}
			else
			{
				if( !_musicPlayer.isPlaying )
				{
					_musicPlayer.loop = true;
					_musicPlayer.Play();
					// The mute flag is cleared only in this branch.
					_musicPlayer.mute = false;
				}
			}
		}
	}
}
