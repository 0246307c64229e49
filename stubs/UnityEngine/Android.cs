// Stand-in for the Unity engine (UnityEngine): the Android Java bridge with no Java VM behind it. Every
// call is logged through Debug.Log with its class, member and arguments, and answers a default (false,
// 0, a fresh AndroidJavaObject named after the method or field, a static string field's own name,
// otherwise null); not the engine and no part of the game.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal readonly string className;

		internal AndroidJavaObject(bool quiet, string className) { this.className = className; }
		public AndroidJavaObject(string className, params object[] args) : this(true, className) { Log("new " + className + Args(args)); }

		public void Call(string methodName, params object[] args) { Log(className + "." + methodName + Args(args)); }
		public T Call<T>(string methodName, params object[] args) { Log(className + "." + methodName + Args(args)); return Answer<T>(methodName, false); }
		public T GetStatic<T>(string fieldName) { Log("static " + className + "." + fieldName); return Answer<T>(fieldName, true); }

		void Log(string what) { Debug.Log(GetType().Name + " " + what); }

		static string Args(object[] args)
		{
			return "(" + string.Join(", ", (args ?? new object[0]).Select(a =>
				a == null ? "null" : a is AndroidJavaObject ? ((AndroidJavaObject)a).className : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
		}

		static T Answer<T>(string name, bool staticField)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(true, name);
			if (typeof(T) == typeof(string)) return (T)(object)(staticField ? name : null);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(true, className) { Debug.Log("AndroidJavaClass " + className); }
	}
}
