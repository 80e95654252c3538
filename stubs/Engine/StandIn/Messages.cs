// Part of the engine stand-in: finds and calls Unity's script messages (Awake, Update, ...) by reflection, private and inherited ones included.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name, int paramCount)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue((type, name, paramCount), out var m)) return m;
				for (var t = type; t != null && m == null && t != typeof(UnityEngine.Object); t = t.BaseType)
					foreach (var mi in t.GetMethods(Flags))
						if (mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
				s_Cache[(type, name, paramCount)] = m;
				return m;
			}
		}

		// Calls a parameterless message; exceptions are logged. Returns what the method returned.
		internal static object Call(object target, string name)
		{
			var m = Find(target.GetType(), name, 0);
			return m == null ? null : Invoke(m, target, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		// SendMessage: a method with one parameter taking the value, or one without parameters.
		internal static bool Send(object target, string name, object value)
		{
			var m = Find(target.GetType(), name, 1);
			if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{ Invoke(m, target, new[] { value }); return true; }
			m = Find(target.GetType(), name, 0);
			if (m != null) { Invoke(m, target, null); return true; }
			return false;
		}
	}
}
