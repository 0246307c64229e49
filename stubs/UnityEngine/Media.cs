// Stand-in for the Unity engine (UnityEngine): audio, legacy animation, particles, renderers, IMGUI and
// gizmos that make no sound and draw nothing, but keep the state the game reads back (an audio source
// plays for its clip's length in real time, animation states and particle systems advance with the
// frames); not the engine and no part of the game.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// ---- audio -------------------------------------------------------------------------------------

	public enum AudioRolloffMode { Logarithmic, Linear }

	public sealed class AudioClip : Object
	{
		AudioClip() { }
		/// <summary>Seconds: samples / frequency.</summary>
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	/// <summary>Plays its clip silently: isPlaying holds until the clip's length has passed in real time.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, loop;
		// 3D settings: stored only.
		public float dopplerLevel = 1f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float minDistance = 1f, maxDistance = 500f;

		bool _running, _paused;
		float _played, _since;  // seconds played before the last (re)start, real time of that start

		float elapsed { get { return _played + (_running ? Time.realtimeSinceStartup - _since : 0f); } }
		public bool isPlaying { get { return _running && clip != null && (loop || elapsed < clip.length); } }

		/// <summary>Resumes a paused source; otherwise starts the clip from its beginning.</summary>
		public void Play()
		{
			if (!_paused) _played = 0f;
			_paused = false;
			_running = true;
			_since = Time.realtimeSinceStartup;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			_played = elapsed;
			_running = false;
			_paused = true;
		}
		public void Stop() { _running = _paused = false; _played = 0f; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	// ---- legacy animation --------------------------------------------------------------------------

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum PlayMode { StopSameLayer }
	public enum AnimationBlendMode { Blend }
	public enum AnimationCullingType { BasedOnClipBounds }

	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds; set by the host (the stand-in has no curves to measure).</summary>
		public float length;
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

		public string name;
		public AnimationClip clip { get; private set; }
		public WrapMode wrapMode;
		public int layer;
		public AnimationBlendMode blendMode;
		public float speed = 1f;
		public bool enabled;
		public float time;
		public float length { get { return clip != null ? clip.length : 0f; } }

		/// <summary>Nothing is posed, so there is nothing to mix.</summary>
		public void AddMixingTransform(Transform mix, bool recursive = true) { }

		internal void Stop() { enabled = false; time = 0f; }

		/// <summary>Loop wraps; ClampForever runs past the end; Once (and Default) stop at the end.</summary>
		internal void Advance(float dt)
		{
			time += dt * speed;
			if (wrapMode == WrapMode.Loop) { if (length > 0f) time -= length * Mathf.FloorToInt(time / length); }
			else if (wrapMode != WrapMode.ClampForever && time >= length) Stop();
		}

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	/// <summary>Legacy animation component: named states that advance each frame; nothing is posed.</summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();

		public bool animatePhysics;
		public AnimationCullingType cullingType;

		public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState(clip, newName));
		}

		/// <summary>The state plays from time 0 at once (no blending is computed).</summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			foreach (AnimationState s in _states)
				if (s != state && s.layer == state.layer) s.Stop();
			state.enabled = true;
			state.time = 0f;
		}

		public void Stop() { foreach (AnimationState s in _states) s.Stop(); }
		public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }

		internal override void OnEngineFrame()
		{
			foreach (AnimationState s in _states)
				if (s.enabled) s.Advance(Time.deltaTime);
		}

		internal override void OnCloned(Component source) { _states = _states.Select(s => s.Copy()).ToList(); }
	}

	// ---- particles ---------------------------------------------------------------------------------

	/// <summary>
	/// Emits nothing; plays for `duration` seconds of game time. With playOnAwake it is playing from
	/// creation (an instantiated copy starts afresh).
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		/// <summary>Seconds; set by the host (read-only in the engine).</summary>
		public float duration = 1f;
		public bool playOnAwake = true;
		public bool enableEmission = true;

		bool _begun, _playing;
		float _time;

		void Begin() { if (!_begun) { _begun = true; _playing = playOnAwake; } }

		public bool isPlaying { get { Begin(); return _playing; } }
		public float time { get { return _time; } set { _time = value; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.Begin();
				if (!p._playing) p._time = 0f;
				p._playing = true;
			}
		}
		public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Systems(withChildren)) { p._begun = true; p._playing = false; } }
		/// <summary>Removes the (nonexistent) particles: nothing to do.</summary>
		public void Clear(bool withChildren = true) { }

		/// <summary>Advances the time by t (from 0 when restart).</summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.Begin();
				if (restart) p._time = 0f;
				p.Advance(t);
			}
		}

		void Advance(float dt)
		{
			_time += dt;
			if (_time >= duration) _playing = false;
		}

		internal override void OnEngineFrame()
		{
			Begin();
			if (_playing) Advance(Time.deltaTime);
		}

		internal override void OnCloned(Component source) { _begun = _playing = false; _time = 0f; }
	}

	// ---- rendering (nothing is drawn) ----------------------------------------------------------------

	public sealed class Material : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public sealed class MeshRenderer : Renderer { }

	/// <summary>Keeps its vertices for the host to read (widths and colours: nothing reads them).</summary>
	public sealed class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];

		public bool useWorldSpace = true;
		public int positionCount { get { return _positions.Length; } }

		public float startWidth, endWidth;
		public Color startColor, endColor;

		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetVertexCount(int count) { System.Array.Resize(ref _positions, Mathf.Max(count, 0)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			_positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return _positions[index]; }

		internal override void OnCloned(Component source) { _positions = (Vector3[])_positions.Clone(); }
	}

	/// <summary>Nothing draws it, so it keeps no pixels.</summary>
	public sealed class Texture2D : Object
	{
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	// ---- immediate-mode GUI and gizmos (draw nothing) --------------------------------------------

	public sealed class GUIStyleState
	{
		public Texture2D background;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;
		public static void Box(Rect position, string text, GUIStyle style) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
