// Part of the engine stand-in (a stand-in, not the engine): UnityEngine.Events — UnityEvent with
// runtime listeners and inspector ("persistent") calls, plus StandIn.Wiring for scene builders.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>One inspector call. argKind: 0 the event's own arguments, 1 none, 2 object, 3 int, 4 float, 5 string, 6 bool.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
		public string argString;
		public float argFloat;
		public int argInt;
		public bool argBool;
		public Object argObject;
		public int argKind;

		internal void Invoke(object[] eventArgs)
		{
			if (target == null || string.IsNullOrEmpty(method)) return;
			object[] args = argKind switch
			{
				1 => new object[0],
				2 => new object[] { argObject },
				3 => new object[] { argInt },
				4 => new object[] { argFloat },
				5 => new object[] { argString },
				6 => new object[] { argBool },
				_ => eventArgs,
			};
			var m = Find(target.GetType(), method, args.Length) ?? (argKind == 0 ? Find(target.GetType(), method, 0) : null);
			if (m == null) { Debug.LogError("UnityEvent: no method " + method + " on " + target.GetType().Name); return; }
			var ps = m.GetParameters();
			if (ps.Length == 0) args = new object[0];
			else if (ps[0].ParameterType.IsEnum && args[0] is int n) args = new object[] { Enum.ToObject(ps[0].ParameterType, n) };
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		internal static MethodInfo Find(Type t, string name, int argc)
		{
			for (; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((m.Name == name || m.Name == "set_" + name) && m.GetParameters().Length == argc) return m;
			return null;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> m_Listeners;

		internal List<PersistentCall> Persistent => m_PersistentCalls ??= new List<PersistentCall>();
		private List<Delegate> Listeners => m_Listeners ??= new List<Delegate>();

		protected void Add(Delegate d) { if (d != null) Listeners.Add(d); }
		/// <summary>
		/// Removes only the last matching registration, while Unity's RemoveListener removes every
		/// registration of that delegate.
		/// </summary>
		protected void Remove(Delegate d) { int i = Listeners.LastIndexOf(d); if (i >= 0) Listeners.RemoveAt(i); }

		protected void Raise(params object[] args)
		{
			foreach (var call in Persistent.ToArray()) call.Invoke(args);
			foreach (var d in Listeners.ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}

		/// <summary>Called by the prefab loader for each {"target","method","arg"} entry of an event field.</summary>
		internal void AddPersistentJson(Object target, string method, JsonElement? arg)
		{
			var call = new PersistentCall { target = target, method = method };
			if (arg == null || arg.Value.ValueKind == JsonValueKind.Null || arg.Value.ValueKind == JsonValueKind.Undefined) call.argKind = 0;
			else
			{
				var a = arg.Value;
				switch (a.ValueKind)
				{
					case JsonValueKind.String: call.argKind = 5; call.argString = a.GetString(); break;
					case JsonValueKind.True: case JsonValueKind.False: call.argKind = 6; call.argBool = a.GetBoolean(); break;
					case JsonValueKind.Number:
						var m = target == null ? null : PersistentCall.Find(target.GetType(), method, 1);
						var pt = m?.GetParameters()[0].ParameterType;
						if (pt == typeof(int) || (pt != null && pt.IsEnum)) { call.argKind = 3; call.argInt = a.GetInt32(); }
						else { call.argKind = 4; call.argFloat = a.GetSingle(); }
						break;
					default: call.argKind = 1; break;
				}
			}
			Persistent.Add(call);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { Raise(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { Raise(arg0); }
	}
}

namespace StandIn
{
	using UnityEngine.Events;

	/// <summary>Inspector wiring for scene builders: an event calls target.method (with arg, or the event's arguments when arg is null).</summary>
	public static class Wiring
	{
		public static void AddPersistent(UnityEventBase ev, UnityEngine.Object target, string method, object arg = null)
		{
			var call = new PersistentCall { target = target, method = method };
			switch (arg)
			{
				case null: call.argKind = 0; break;
				case UnityEngine.Object o: call.argKind = 2; call.argObject = o; break;
				case int i: call.argKind = 3; call.argInt = i; break;
				case Enum e: call.argKind = 3; call.argInt = Convert.ToInt32(e); break;
				case float f: call.argKind = 4; call.argFloat = f; break;
				case double d: call.argKind = 4; call.argFloat = (float)d; break;
				case string s: call.argKind = 5; call.argString = s; break;
				case bool b: call.argKind = 6; call.argBool = b; break;
				default: throw new ArgumentException("Wiring: unsupported argument " + arg.GetType().Name);
			}
			ev.Persistent.Add(call);
		}
	}
}
