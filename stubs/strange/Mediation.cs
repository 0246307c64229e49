// Small working replacement for StrangeIoC (views and mediators), written from the game's calls; no part of the game.
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;

namespace strange.extensions.mediation.impl
{
	/// <summary>
	/// A view registers once with a context: at Awake, else at Start (views that hide Awake call base.Start()).
	/// Its context is the one of the nearest ContextView on its object or above it, once that context has
	/// started; with no ContextView above, the first live context.
	/// </summary>
	public class View : MonoBehaviour
	{
		bool _registered;
		Mediator _mediator;

		protected virtual void Awake() { Register(false); }
		protected virtual void Start() { Register(true); }

		protected virtual void OnDestroy()
		{
			if (_mediator != null) _mediator.OnRemove();
		}

		void Register(bool lastTry)
		{
			if (_registered) return;
			MVCSContext context = MVCSContext.first;
			for (Transform t = transform; t != null; t = t.parent)
			{
				var root = t.GetComponent<ContextView>();
				if (root == null) continue;
				context = root.context as MVCSContext;
				break;
			}
			if (context == null || !context.isLive)
			{
				if (lastTry) Debug.LogWarning(GetType().Name + " on " + name + " found no context to register with.");
				return;
			}
			_registered = true;
			_mediator = context.Register(this);
		}
	}

	/// <summary>A view with its own dispatcher, there from construction (others subscribe to it in their Start).</summary>
	public class EventView : View
	{
		public IEventDispatcher dispatcher { get; set; } = new EventDispatcher();
	}

	public class Mediator : MonoBehaviour
	{
		/// <summary>Called once the mediator is injected (its view included).</summary>
		public virtual void OnRegister() { }
		/// <summary>Called when its view is destroyed.</summary>
		public virtual void OnRemove() { }
	}

	public class EventMediator : Mediator
	{
		/// <summary>The context dispatcher.</summary>
		[Inject(ContextKeys.CONTEXT_DISPATCHER)]
		public IEventDispatcher dispatcher { get; set; }
	}

	/// <summary>Which mediator a view type gets (exact type).</summary>
	public class MediationBinder
	{
		readonly Dictionary<Type, Type> _mediators = new Dictionary<Type, Type>();

		public MediationBinding Bind<TView>() where TView : View { return new MediationBinding(_mediators, typeof(TView)); }

		internal Type MediatorOf(Type viewType)
		{
			Type m;
			return _mediators.TryGetValue(viewType, out m) ? m : null;
		}
	}

	public class MediationBinding
	{
		readonly Dictionary<Type, Type> _mediators;
		readonly Type _view;

		internal MediationBinding(Dictionary<Type, Type> mediators, Type view) { _mediators = mediators; _view = view; }

		public MediationBinding To<TMediator>() where TMediator : Mediator { _mediators[_view] = typeof(TMediator); return this; }
	}
}
