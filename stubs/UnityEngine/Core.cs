// Stand-in for the Unity engine (UnityEngine): not the engine and no part of the game. It holds the
// object model (objects, game objects, components, transforms), the messages the engine sends to
// scripts in the engine's order, Instantiate, scenes, time, input, prefs and the host's API
// (Engine), so that the game's scripts run as they would in the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return _id; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return World.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)World.Clone(original, null, null); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) World.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) World.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return World.Find(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return World.Find(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindSceneObjectsOfType(Type type)
		{
			List<Object> found = World.Find(type).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isTemplate, keep;
		bool _active = true;

		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			this.name = name;
			isTemplate = World.templateDepth > 0;
			if (!isTemplate) World.objects.Add(this);
			transform = (Transform)World.Create(typeof(Transform), this);
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool live { get { return !isTemplate && !destroyed; } }

		public void SetActive(bool value)
		{
			if (value == _active) return;
			List<GameObject> tree = World.Tree(this, true);
			bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
			_active = value;
			if (!live || World.building) return;
			for (int i = 0; i < tree.Count; i++)
			{
				if (before[i] == tree[i].activeInHierarchy) continue;
				foreach (Component c in tree[i].components.ToArray())
				{
					if (value) World.Wake(c);
					else World.Disable(c);
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = World.Create(type, this);
			if (live && !World.building && activeInHierarchy) World.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return World.Tree(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed) received |= World.Call(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		/// <summary>
		/// An undefined tag just compares unequal in this stub, whereas Unity reports an error that
		/// the tag is not defined.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		/// <summary>
		/// Only the exact object name is compared here, so a "parent/child" path finds nothing,
		/// whereas Unity's GameObject.Find resolves such hierarchy paths.
		/// </summary>
		public static GameObject Find(string name) { return World.Objects().FirstOrDefault(g => g.name == name); }
		/// <summary>
		/// An undefined tag gives null in this stub, whereas Unity reports an error that the tag is
		/// not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return World.Objects().FirstOrDefault(g => g.tag == tag); }
	}

	public class Component : Object
	{
		internal bool awake, started, enableSent;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public bool CompareTag(string t) { return gameObject.tag == t; }

		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Collider collider { get { return gameObject.collider; } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>Called once a frame, after LateUpdate, on engine-side components of active objects.</summary>
		internal virtual void OnEngineFrame() { }
		/// <summary>Instantiate copies an engine-side component's fields shallowly, then calls this on the copy.</summary>
		internal virtual void OnCloned(Component source) { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!awake || !gameObject.live || !gameObject.activeInHierarchy) return;
				if (value) World.Wake(this); else World.Disable(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { World.invokes.Add(new World.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate }); }

		/// <summary>
		/// On an inactive object, Step drops the routine without running it and without a message,
		/// whereas Unity logs an error that the coroutine couldn't be started because the game
		/// object is inactive.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { owner = this, routine = routine };
			World.routines.Add(co);
			World.Step(co);
			return co;
		}
		public void StopAllCoroutines() { World.routines.RemoveAll(c => c.owner == this); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Unlike Unity, which sends Awake and OnEnable to a new ScriptableObject, this stub only
		/// fills its serialized fields and calls neither method.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Activator.CreateInstance(typeof(T), true);
			World.InitSerialized(so, 0);
			return so;
		}
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
		}
		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulerAngles);
			else rotation = Quaternion.Euler(eulerAngles) * rotation;
		}
		public void LookAt(Transform target)
		{
			if (target == null) return;
			Vector3 dir = target.position - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir);
		}
	}

	public sealed class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame { }
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal float until;
	}

	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { }

	/// <summary>The engine's loop and object registry (internal to the stand-in).</summary>
	internal static class World
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float due, rate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int templateDepth;
		internal static bool building;
		internal static string pendingLoad;
		static readonly Dictionary<string, MethodInfo[]> _methods = new Dictionary<string, MethodInfo[]>();

		internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed && g.activeInHierarchy); }
		internal static IEnumerable<Object> Find(Type type)
		{
			return Objects().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).Cast<Object>();
		}

		/// <summary>The object and its descendants, depth first (inactive branches only when asked).</summary>
		internal static List<GameObject> Tree(GameObject root, bool includeInactive)
		{
			var list = new List<GameObject>();
			Action<GameObject> walk = null;
			walk = g =>
			{
				if (!includeInactive && !g.activeInHierarchy) return;
				list.Add(g);
				foreach (Transform c in g.transform.children.ToArray()) walk(c.gameObject);
			};
			walk(root);
			return list;
		}

		internal static Component Create(Type type, GameObject go)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			InitSerialized(c, 0);
			return c;
		}

		// ---- messages --------------------------------------------------------------------------

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo[] found;
			if (!_methods.TryGetValue(key, out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
				_methods[key] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls the most-derived method of that name, logging what it throws, as the engine does.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = null;
			foreach (MethodInfo candidate in Methods(mb.GetType(), name))
			{
				ParameterInfo[] ps = candidate.GetParameters();
				if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))
					|| ps.Length == 0) { m = candidate; break; }
			}
			if (m == null) return false;
			try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
			return true;
		}

		/// <summary>Awake (once) and OnEnable for a component whose object became active.</summary>
		internal static void Wake(Component c)
		{
			if (c.destroyed || !c.gameObject.live) return;
			var mb = c as MonoBehaviour;
			if (!c.awake)
			{
				c.awake = true;
				if (mb != null) Call(mb, "Awake");
			}
			var b = c as Behaviour;
			if (b != null && b.enabled && !b.enableSent && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				b.enableSent = true;
				if (mb != null) Call(mb, "OnEnable");
			}
		}

		internal static void Disable(Component c)
		{
			if (!c.enableSent) return;
			c.enableSent = false;
			if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnDisable");
		}

		/// <summary>Components of live active objects in creation order (the order the engine calls them in).</summary>
		internal static Component[] Active()
		{
			return objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.ToArray())
				.OrderBy(c => c.GetInstanceID()).ToArray();
		}

		static IEnumerable<MonoBehaviour> Running() { return Active().OfType<MonoBehaviour>().Where(mb => mb.started && mb.enabled).ToArray(); }

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Running())
				if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, message);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				MonoBehaviour[] due = Active().OfType<MonoBehaviour>().Where(mb => mb.awake && !mb.started && mb.enabled).ToArray();
				if (due.Length == 0) return;
				foreach (MonoBehaviour mb in due)
				{
					if (mb.destroyed || mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
					mb.started = true;
					Call(mb, "Start");
				}
			}
		}

		// ---- the frame ---------------------------------------------------------------------

		internal static void Frame()
		{
			Input.NewFrame();
			Time.Advance();
			RunStarts();
			while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
			{
				Time.fixedTimeD += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			foreach (Invocation inv in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
				if (!Call(inv.owner, inv.method)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
			foreach (Coroutine co in routines.ToArray())
				if (!(co.wait is WaitForEndOfFrame) && Ready(co)) Step(co);
			Broadcast("LateUpdate");
			foreach (Component c in Active())
				if (!c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)) c.OnEngineFrame();
			// OnGUI gets exactly one call a frame here, whereas Unity may call it several times a
			// frame, once for each GUI event such as layout and repaint.
			Broadcast("OnGUI");
			EndOfFrame();
		}

		/// <summary>WaitForSeconds waits in scaled time; anything else yielded (null) waits a frame.</summary>
		static bool Ready(Coroutine co) { return co.wait is WaitForSeconds ? Time.time >= co.until : Time.frameCount > co.frame; }

		/// <summary>Runs a coroutine to its next yield; it ends with its routine, its object or an exception.</summary>
		internal static void Step(Coroutine co)
		{
			bool more = false;
			if (!co.owner.destroyed && co.owner.gameObject.activeInHierarchy)
				try { more = co.routine.MoveNext(); }
				catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
			if (!more) { routines.Remove(co); return; }
			co.wait = co.routine.Current;
			co.frame = Time.frameCount;
			if (co.wait is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)co.wait).seconds;
		}

		static void EndOfFrame()
		{
			foreach (Coroutine co in routines.ToArray())
				if (co.wait is WaitForEndOfFrame) Step(co);
			DestroyDue();
			if (pendingLoad != null)
			{
				string scene = pendingLoad;
				pendingLoad = null;
				Load(scene);
			}
			objects.RemoveAll(g => g.destroyed);
		}

		static void DestroyDue()
		{
			Object[] due = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object obj in due) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			var c = obj as Component;
			if (c is Transform) go = c.gameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component comp in go.components.ToArray()) if (!(comp is Transform)) DestroyNow(comp);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.transform.destroyed = go.destroyed = true;
				return;
			}
			if (c != null)
			{
				if (c.gameObject.live) Disable(c);
				if (c.awake && c is MonoBehaviour) Call((MonoBehaviour)c, "OnDestroy");
				c.gameObject.components.Remove(c);
				invokes.RemoveAll(i => i.owner == (object)c);
			}
			obj.destroyed = true;
		}

		internal static void Load(string scene)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.keep) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			Application.loadedLevelName = scene;
			int first = objects.Count;
			building = true;
			try { scenes[scene](); }
			finally { building = false; }
			foreach (Component c in objects.Skip(first).SelectMany(g => g.components).OrderBy(c => c.GetInstanceID()).ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
			// What the scene's Awakes destroyed is gone before any Start, as in the engine.
			DestroyDue();
		}

		// ---- Instantiate -------------------------------------------------------------------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject)
			{
				var so = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, so, new Dictionary<Object, Object>());
				so.name = original.name + "(Clone)";
				return so;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
					if (pair.Key is Behaviour) ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
				}
			if (copy.live && !building)
				foreach (GameObject g in Tree(copy, false))
					foreach (Component c in g.components.ToArray()) Wake(c);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = Create(c.GetType(), go);
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine"; }

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					yield return f;
		}

		static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType()) && !t.GetElementType().IsArray;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}

		static bool Element(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && IsEngineType(t)) || (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		}

		/// <summary>Like the engine's serializer: serialized class fields and arrays/lists are never null.</summary>
		internal static void InitSerialized(object target, int depth)
		{
			if (depth > 6 || IsEngineType(target.GetType())) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				if (!Serialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(string) || !f.FieldType.IsClass) continue;
				if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else
				{
					object v = Activator.CreateInstance(f.FieldType, true);
					InitSerialized(v, depth + 1);
					f.SetValue(target, v);
				}
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			bool engine = IsEngineType(from.GetType());
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				if (engine) f.SetValue(to, Remap(f.GetValue(from), map));
				else if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
			if (engine && to is Component) ((Component)to).OnCloned((Component)from);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object mapped;
			return (object)o != null && map.TryGetValue(o, out mapped) ? mapped : v;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return Remap(v, map);
			if (v is Array)
			{
				var a = (Array)v;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList)
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in (IList)v) list.Add(CopyValue(item, map));
				return list;
			}
			object obj = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, obj, map);
			return obj;
		}

		internal static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
			objects.Clear();
			invokes.Clear();
			routines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			resources.Clear();
			pendingLoad = null;
			building = false;
			templateDepth = 0;
		}
	}

	/// <summary>The host's side of the engine: scenes, prefabs, the frame loop and application events.</summary>
	public static class Engine
	{
		/// <summary>Real seconds per simulated frame (30 frames a second, a phone's pace).</summary>
		public static float frameDelta = 1f / 30f;
		public static bool quitRequested;
		public static bool echo = true;
		public static readonly List<string> log = new List<string>();

		public static void AddScene(string name, Action build) { World.scenes[name] = build; }
		public static void AddResource(string path, Object asset) { World.resources[path] = asset; }
		public static bool HasScene(string name) { return World.scenes.ContainsKey(name); }
		/// <summary>Any live object of the scene by name, inactive ones too (active ones first).</summary>
		public static GameObject Find(string name)
		{
			return World.objects.Where(g => !g.destroyed && g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
		}

		/// <summary>Builds a prefab template: outside the scene, no callbacks, only Instantiate makes it live.</summary>
		public static GameObject Template(Func<GameObject> build)
		{
			World.templateDepth++;
			try { return build(); }
			finally { World.templateDepth--; }
		}

		public static void LoadScene(string name) { World.Load(name); }
		public static void Frames(int count) { for (int i = 0; i < count && !quitRequested; i++) World.Frame(); }

		public static void PauseApplication(bool paused)
		{
			foreach (MonoBehaviour mb in World.Active().OfType<MonoBehaviour>())
				if (mb.awake && !mb.destroyed) World.Call(mb, "OnApplicationPause", paused);
		}

		/// <summary>Ends every object and forgets scenes and resources (a fresh engine for the next run).</summary>
		public static void Reset()
		{
			World.Reset();
			log.Clear();
			quitRequested = false;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			AudioListener.volume = 1f;
			Random.seed = 1;
			PlayerPrefs.Reload();
		}

		internal static void Write(string line)
		{
			if (log.Count >= 20000) log.RemoveRange(0, 10000);
			log.Add(line);
			if (echo) Console.WriteLine(line);
		}
	}

	public static class Time
	{
		internal static double timeD, fixedTimeD, realD;
		internal static bool inFixedStep;
		static float _deltaTime;

		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get { return (float)realD; } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			frameCount++;
			realD += Engine.frameDelta;
			_deltaTime = Engine.frameDelta * timeScale;
			timeD += _deltaTime;
		}

		internal static void Reset() { timeScale = 1f; fixedTimeD = timeD; inFixedStep = false; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
		Mouse0, Mouse1
	}

	public struct Touch { public Vector2 position; }

	public static class Input
	{
		static readonly HashSet<KeyCode> _host = new HashSet<KeyCode>();
		static HashSet<KeyCode> _now = new HashSet<KeyCode>(), _before = new HashSet<KeyCode>();
		static Vector2[] _hostTouches = new Vector2[0], _touches = new Vector2[0];
		static bool _reset;

		public static bool multiTouchEnabled = true;

		/// <summary>Host: a key goes down or up; the game sees it from the next frame.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) _host.Add(key); else _host.Remove(key); }
		/// <summary>Host: the points (screen pixels) being touched from the next frame; none lifts every finger.</summary>
		public static void SetTouches(params Vector2[] points) { _hostTouches = points ?? new Vector2[0]; }

		internal static void NewFrame()
		{
			_before = _now;
			_now = new HashSet<KeyCode>(_host);
			_reset = false;
			_touches = _hostTouches;
		}

		internal static void Reset() { _host.Clear(); _now.Clear(); _before.Clear(); _hostTouches = _touches = new Vector2[0]; }

		public static bool GetKey(KeyCode key) { return !_reset && _now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !_reset && _now.Contains(key) && !_before.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_reset && !_now.Contains(key) && _before.Contains(key); }

		static KeyCode[] Keys(string name)
		{
			switch (name)
			{
				case "Horizontal": return new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D };
				case "Jump": return new[] { KeyCode.Space };
				default: throw new ArgumentException("Input Button " + name + " is not setup.");
			}
		}

		public static float GetAxisRaw(string axisName)
		{
			KeyCode[] k = Keys(axisName);
			return (GetKey(k[1]) || GetKey(k[3]) ? 1f : 0f) - (GetKey(k[0]) || GetKey(k[2]) ? 1f : 0f);
		}
		public static bool GetButtonDown(string buttonName) { return Keys(buttonName).Any(GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return Keys(buttonName).Any(GetKeyUp); }
		public static void ResetInputAxes() { _reset = true; }

		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return new Touch { position = _touches[index] }; }
	}

	public enum ScreenOrientation { LandscapeLeft, LandscapeRight }

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 480 pixels in this stub, whereas Unity reports the actual screen or
		/// window size.
		/// </summary>
		public static int width { get; } = 800;
		public static int height { get; } = 480;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, WindowsEditor, Android }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>True by default: the game then reads the keyboard; the host may play a device instead.</summary>
		public static bool isEditor = true;
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;

		public static void LoadLevel(string name)
		{
			if (!World.scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			World.pendingLoad = name;
		}

		public static void Quit()
		{
			// No OnApplicationQuit message goes to scripts here, unlike Unity. The flag only makes
			// Engine.Frames stop before its next frame, and the current frame runs to its end.
			PlayerPrefs.Save();
			Engine.quitRequested = true;
			Debug.Log("Application.Quit");
		}

		internal static void Reset() { loadedLevelName = ""; isEditor = true; platform = RuntimePlatform.WindowsEditor; }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			return World.resources.TryGetValue(path, out asset) ? asset : null;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// A null message logs an empty line here, because Convert.ToString gives "" for null,
		/// whereas Unity prints "Null".
		/// </summary>
		public static void Log(object message) { Engine.Write(Convert.ToString(message)); }
		public static void LogWarning(object message) { Engine.Write("[warning] " + message); }
		public static void LogError(object message) { Engine.Write("[error] " + message); }
		/// <summary>
		/// Empty in this stub, whereas Unity draws the line in the Scene view for one frame.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class SystemInfo
	{
		/// <summary>Stable on one machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				// Hashes the machine name and user name in this stub, so the value changes with
				// the user, whereas Unity derives the identifier from the device's hardware.
				byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	/// <summary>Kept in memory, loaded from and saved to one file (path from STEAL_PLAYERPREFS).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("STEAL_PLAYERPREFS");
				return string.IsNullOrEmpty(path)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".steal", "playerprefs.txt")
					: path;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), value = Unescape(p[2]);
						if (p[0] == "i") _values[key] = int.Parse(value);
						else if (p[0] == "f") _values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
						else _values[key] = value;
					}
				return _values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		internal static void Reload() { _values = null; }

		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Writes each key as one line of type tag, key and value, separated by tabs, to a plain
		/// file. Unity writes to the platform's own preference store instead, such as the registry
		/// on Windows.
		/// </summary>
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(kv.Value);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, sb.ToString());
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>The game names this namespace (SignPost.cs) but uses nothing from it.</summary>
	internal static class Namespace { }
}
