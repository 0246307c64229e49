// Small working replacement for HOTween (tweens of a transform's position, the HOTween static API and the
// editor-made HOTweenComponent), written from the game's calls; no part of the game. Tweens move linearly and
// advance each frame with scaled time (Time.deltaTime) through a driver on a kept GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum LoopType { Restart, Yoyo }

	/// <summary>Moves a transform from where it was when the tween was made to a position, over duration seconds
	/// per loop; loops -1 = forever, Yoyo loops go back and forth.</summary>
	public class Tweener
	{
		public string id;
		public int intId;
		public bool isPaused { get; private set; }

		internal readonly Transform target;
		readonly Vector3 _from, _to;
		readonly float _duration;
		readonly int _loops;
		readonly LoopType _loopType;
		float _time;

		internal Tweener(Transform target, Vector3 to, float duration, int loops, LoopType loopType)
		{
			this.target = target;
			_from = target.position;
			_to = to;
			_duration = duration;
			_loops = loops;
			_loopType = loopType;
			HOTween.Add(this);
		}

		public void Play() { isPaused = false; }
		public void Pause() { isPaused = true; }

		/// <summary>Rewinds to the start and plays.</summary>
		public void Restart()
		{
			_time = 0f;
			Apply();
			isPaused = false;
		}

		bool complete { get { return _loops >= 0 && _time >= _duration * _loops; } }

		internal void Advance(float dt)
		{
			if (isPaused || complete) return;
			_time += dt;
			Apply();
		}

		void Apply()
		{
			int loop = complete ? _loops - 1 : (int)(_time / _duration);
			float t = complete ? 1f : _time / _duration - loop;
			if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			target.position = Vector3.Lerp(_from, _to, t);
		}
	}

	public static class HOTween
	{
		static readonly List<Tweener> _tweens = new List<Tweener>();
		static HOTweenDriver _driver;

		/// <summary>Kills every tween (they no longer advance).</summary>
		public static void Kill() { _tweens.Clear(); }

		internal static void Add(Tweener tweener)
		{
			if (_driver == null)
			{
				var go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_driver = go.AddComponent<HOTweenDriver>();
			}
			_tweens.Add(tweener);
		}

		/// <summary>Tweens whose target was destroyed are dropped.</summary>
		internal static void Update(float dt)
		{
			_tweens.RemoveAll(t => t.target == null);
			foreach (Tweener t in _tweens.ToArray()) t.Advance(dt);
		}
	}

	internal class HOTweenDriver : MonoBehaviour
	{
		void Update() { HOTween.Update(Time.deltaTime); }
	}
}

namespace Holoville.HOTween.Core
{
	/// <summary>One tween as set up in the editor: move the component's transform to `to`, playing at once.</summary>
	[System.Serializable]
	public class HOTweenData
	{
		public Vector3 to;
		public float duration = 1f;
		/// <summary>-1 = forever.</summary>
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
	}

	/// <summary>At Start makes one Tweener per data into generatedTweeners, then removes itself if destroyAfterSetup.</summary>
	public class HOTweenComponent : MonoBehaviour
	{
		public List<HOTweenData> tweenDatas = new List<HOTweenData>();
		public bool destroyAfterSetup = true;
		public List<Tweener> generatedTweeners = new List<Tweener>();

		void Start()
		{
			foreach (HOTweenData d in tweenDatas)
				generatedTweeners.Add(new Tweener(transform, d.to, d.duration, d.loops, d.loopType));
			if (destroyAfterSetup) Destroy(this);
		}
	}
}
