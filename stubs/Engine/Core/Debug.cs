// Part of the engine stand-in (stands in for Unity's Debug): prints to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace);

		internal static void Write(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			lock (typeof(Debug))
			{
				// Plain logs go to standard output and the rest to standard error, not to a player
				// log.
				if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
				else Console.Error.WriteLine(prefix + text + (stack != null ? "\n" + stack : ""));
			}
			Application.RaiseLog(text, stack ?? "", type);
		}
	}
}
