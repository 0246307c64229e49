// Small working replacement for StrangeIoC (contexts and commands), written from the game's calls; no part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.impl;

namespace strange.extensions.context.api
{
	public interface IContext
	{
		void Start();
		void Launch();
	}

	/// <summary>Names of what every context binds for itself.</summary>
	public enum ContextKeys { CONTEXT, CONTEXT_VIEW, CONTEXT_DISPATCHER }

	public enum ContextEvent { START }
}

namespace strange.extensions.context.impl
{
	/// <summary>Root of a context in the scene; destroying it ends its context (and that context's cross-context bindings).</summary>
	public class ContextView : MonoBehaviour
	{
		public IContext context { get; set; }

		protected virtual void OnDestroy()
		{
			var c = context as MVCSContext;
			if (c != null) c.End();
		}
	}

	public class MVCSContext : IContext
	{
		/// <summary>Started contexts not yet ended, earliest first.</summary>
		internal static readonly List<MVCSContext> live = new List<MVCSContext>();

		readonly MonoBehaviour _view;
		readonly bool _autoStartup;
		readonly InjectionBinder _injector = new InjectionBinder();
		readonly EventDispatcher _dispatcher = new EventDispatcher();

		public IInjectionBinder injectionBinder { get { return _injector; } }
		public MediationBinder mediationBinder { get; private set; }
		public CommandBinder commandBinder { get; private set; }

		public MVCSContext() : this(null, true) { }
		public MVCSContext(MonoBehaviour view, bool autoStartup)
		{
			_view = view;
			_autoStartup = autoStartup;
			mediationBinder = new MediationBinder();
			commandBinder = new CommandBinder(_dispatcher, _injector);
		}

		/// <summary>Binds the context keys and an unnamed IEventDispatcher (a new one per injection), maps the
		/// game's bindings, goes live, and launches if auto-starting.</summary>
		public virtual void Start()
		{
			_injector.Bind<IContext>().To(this).ToName(ContextKeys.CONTEXT);
			_injector.Bind<GameObject>().To(_view == null ? null : _view.gameObject).ToName(ContextKeys.CONTEXT_VIEW);
			_injector.Bind<IEventDispatcher>().To(_dispatcher).ToName(ContextKeys.CONTEXT_DISPATCHER);
			_injector.Bind<IEventDispatcher>().To<EventDispatcher>();
			mapBindings();
			live.Add(this);
			if (_autoStartup) Launch();
		}

		/// <summary>Dispatches ContextEvent.START on the context dispatcher (runs the commands bound to it).</summary>
		public virtual void Launch() { _dispatcher.Dispatch(ContextEvent.START); }

		protected virtual void mapBindings() { }

		internal bool isLive { get { return live.Contains(this); } }
		internal static MVCSContext first { get { return live.Count > 0 ? live[0] : null; } }

		internal void End() { live.Remove(this); }

		/// <summary>The injection binders of the live contexts, earliest started first.</summary>
		internal static IEnumerable<InjectionBinder> liveBinders { get { return live.Select(c => c._injector); } }

		/// <summary>Injects the view; a view type bound in the mediation binder gets its mediator added to its
		/// object, injected (with the view bound under its type) and registered.</summary>
		internal Mediator Register(View view)
		{
			_injector.Inject(view);
			Type mediatorType = mediationBinder.MediatorOf(view.GetType());
			if (mediatorType == null) return null;
			var mediator = (Mediator)view.gameObject.AddComponent(mediatorType);
			_injector.Inject(mediator, view.GetType(), view);
			mediator.OnRegister();
			return mediator;
		}
	}
}

namespace strange.extensions.command.impl
{
	public class EventCommand
	{
		public virtual void Execute() { }
	}

	/// <summary>Runs commands on events of the context dispatcher.</summary>
	public class CommandBinder
	{
		readonly IEventDispatcher _dispatcher;
		readonly InjectionBinder _injector;

		internal CommandBinder(IEventDispatcher dispatcher, InjectionBinder injector) { _dispatcher = dispatcher; _injector = injector; }

		public CommandBinding Bind(object evt) { return new CommandBinding(evt, _dispatcher, _injector); }
	}

	public class CommandBinding
	{
		readonly object _evt;
		readonly IEventDispatcher _dispatcher;
		readonly InjectionBinder _injector;

		internal CommandBinding(object evt, IEventDispatcher dispatcher, InjectionBinder injector) { _evt = evt; _dispatcher = dispatcher; _injector = injector; }

		/// <summary>Each dispatch of the event creates a TCommand, injects it and executes it.</summary>
		public CommandBinding To<TCommand>() where TCommand : EventCommand
		{
			_dispatcher.AddListener(_evt, () =>
			{
				var command = (EventCommand)Activator.CreateInstance(typeof(TCommand), true);
				_injector.Inject(command);
				command.Execute();
			});
			return this;
		}
	}
}
