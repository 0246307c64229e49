// Small working replacement for StrangeIoC (injection: [Inject], binders and bindings), written from the game's calls; no part of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.context.impl;
using strange.extensions.injector.api;

/// <summary>Marks a property or field (any visibility) to be filled by the context's injector, optionally by name.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
	public InjectAttribute() { }
	public InjectAttribute(object name) { this.name = name; }
	public object name { get; private set; }
}

namespace strange.extensions.injector.api
{
	public interface IInjectionBinder
	{
		IInjectionBinding Bind<T>();
	}

	public interface IInjectionBinding
	{
		/// <summary>A new injected instance of T for every injection (unless ToSingleton).</summary>
		IInjectionBinding To<T>();
		/// <summary>Always this instance; it is injected itself the first time it is handed out.</summary>
		IInjectionBinding To(object instance);
		IInjectionBinding ToSingleton();
		IInjectionBinding ToName(object name);
		/// <summary>Seen by every live context (after that context's own bindings).</summary>
		IInjectionBinding CrossContext();
	}

	public class InjectionException : Exception
	{
		public InjectionException(string message) : base(message) { }
	}
}

namespace strange.extensions.injector.impl
{
	public class InjectionBinding : IInjectionBinding
	{
		readonly InjectionBinder _binder;
		internal readonly Type key;
		internal object name, value;
		internal bool cross;
		Type _type;
		bool _hasValue, _singleton, _injected;

		internal InjectionBinding(InjectionBinder binder, Type key) { _binder = binder; this.key = key; _type = key; }

		public IInjectionBinding To<T>() { _type = typeof(T); return this; }
		public IInjectionBinding To(object instance) { value = instance; _hasValue = true; return this; }
		public IInjectionBinding ToSingleton() { _singleton = true; return this; }
		public IInjectionBinding ToName(object name) { this.name = name; return this; }
		public IInjectionBinding CrossContext() { cross = true; return this; }

		internal object GetInstance()
		{
			if (_hasValue)
			{
				if (!_injected && value != null) { _injected = true; _binder.Inject(value); }
				return value;
			}
			object o = Activator.CreateInstance(_type, true);
			if (_singleton) { value = o; _hasValue = _injected = true; }
			_binder.Inject(o);
			return o;
		}
	}

	public class InjectionBinder : IInjectionBinder
	{
		readonly List<InjectionBinding> _bindings = new List<InjectionBinding>();

		public IInjectionBinding Bind<T>()
		{
			var b = new InjectionBinding(this, typeof(T));
			_bindings.Add(b);
			return b;
		}

		InjectionBinding Find(Type type, object name, bool crossOnly)
		{
			return _bindings.LastOrDefault(b => b.key == type && Equals(b.name, name) && (b.cross || !crossOnly));
		}

		/// <summary>This binder's own binding first, then the cross-context ones of the live contexts.</summary>
		public object GetInstance(Type type, object name)
		{
			InjectionBinding b = Find(type, name, false)
				?? MVCSContext.liveBinders.Where(o => o != this).Select(o => o.Find(type, name, true)).FirstOrDefault(f => f != null);
			if (b == null)
				throw new InjectionException("No binding for type " + type.FullName + (name == null ? " (unnamed)" : " named " + name));
			return b.GetInstance();
		}

		public void Inject(object target) { Inject(target, null, null); }

		/// <summary>Fills every [Inject] property and field of the target, declared anywhere in its class chain;
		/// an unnamed member of type extraType gets extra (a mediator's view).</summary>
		internal void Inject(object target, Type extraType, object extra)
		{
			const BindingFlags all = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (MemberInfo m in t.GetMembers(all))
				{
					var attr = m.GetCustomAttribute<InjectAttribute>();
					if (attr == null) continue;
					var p = m as PropertyInfo;
					var f = m as FieldInfo;
					Type type = p != null ? p.PropertyType : f != null ? f.FieldType : null;
					if (type == null) continue;
					object value;
					try { value = attr.name == null && type == extraType ? extra : GetInstance(type, attr.name); }
					catch (InjectionException e) { throw new InjectionException(e.Message + ", injecting " + t.Name + "." + m.Name); }
					if (p != null) p.SetValue(target, value); else f.SetValue(target, value);
				}
		}
	}
}
