// Small working replacement for StrangeIoC (event dispatcher and signals), written from the game's calls; no part of the game.
using System;
using System.Collections.Generic;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace strange.extensions.dispatcher.eventdispatcher.api
{
	public interface IEvent
	{
		object type { get; }
		object data { get; }
	}

	public interface IEventDispatcher
	{
		void AddListener(object evt, Action callback);
		void AddListener(object evt, Action<IEvent> callback);
		void RemoveListener(object evt, Action callback);
		void RemoveListener(object evt, Action<IEvent> callback);
		void Dispatch(object evt);
		void Dispatch(object evt, object data);
	}
}

namespace strange.extensions.dispatcher.eventdispatcher.impl
{
	/// <summary>Listeners per event key (keys compare by Equals: strings, boxed enums); each callback once per key.</summary>
	public class EventDispatcher : IEventDispatcher
	{
		class DispatchedEvent : IEvent
		{
			public object type { get; set; }
			public object data { get; set; }
		}

		readonly Dictionary<object, List<Delegate>> _listeners = new Dictionary<object, List<Delegate>>();

		public void AddListener(object evt, Action callback) { Add(evt, callback); }
		public void AddListener(object evt, Action<IEvent> callback) { Add(evt, callback); }
		public void RemoveListener(object evt, Action callback) { Remove(evt, callback); }
		public void RemoveListener(object evt, Action<IEvent> callback) { Remove(evt, callback); }

		void Add(object evt, Delegate callback)
		{
			List<Delegate> list;
			if (!_listeners.TryGetValue(evt, out list)) _listeners[evt] = list = new List<Delegate>();
			if (!list.Contains(callback)) list.Add(callback);
		}

		void Remove(object evt, Delegate callback)
		{
			List<Delegate> list;
			if (_listeners.TryGetValue(evt, out list)) list.Remove(callback);
		}

		public void Dispatch(object evt) { Dispatch(evt, null); }

		/// <summary>Calls the listeners of evt in the order they were added; one removed by an earlier listener
		/// of this dispatch is not called, one added during it waits for the next dispatch.</summary>
		public void Dispatch(object evt, object data)
		{
			List<Delegate> list;
			if (!_listeners.TryGetValue(evt, out list)) return;
			var e = new DispatchedEvent { type = evt, data = data };
			foreach (Delegate d in list.ToArray())
			{
				if (!list.Contains(d)) continue;
				if (d is Action) ((Action)d)();
				else ((Action<IEvent>)d)(e);
			}
		}
	}
}

namespace strange.extensions.signal.impl
{
	/// <summary>The listener list shared by the signals; same dispatch rules as the event dispatcher.</summary>
	public abstract class BaseSignal<TCallback> where TCallback : Delegate
	{
		readonly List<TCallback> _listeners = new List<TCallback>();

		public void AddListener(TCallback callback) { if (!_listeners.Contains(callback)) _listeners.Add(callback); }
		public void RemoveListener(TCallback callback) { _listeners.Remove(callback); }

		protected void Each(Action<TCallback> call)
		{
			foreach (TCallback l in _listeners.ToArray())
				if (_listeners.Contains(l)) call(l);
		}
	}

	public class Signal : BaseSignal<Action>
	{
		public void Dispatch() { Each(l => l()); }
	}

	public class Signal<T> : BaseSignal<Action<T>>
	{
		public void Dispatch(T a) { Each(l => l(a)); }
	}

	public class Signal<T, U> : BaseSignal<Action<T, U>>
	{
		public void Dispatch(T a, U b) { Each(l => l(a, b)); }
	}
}
