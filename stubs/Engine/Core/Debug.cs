// Part of the engine stand-in (stands in for Unity's Debug): prints to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static ILogger unityLogger { get; } = new Logger();
		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
		public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace);
		public static void LogException(Exception e, Object context) => LogException(e);
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { } // no scene view here
		public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0) { } // no scene view here

		internal static void Write(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			lock (typeof(Debug))
			{
				if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
				else Console.Error.WriteLine(prefix + text + (stack != null ? "\n" + stack : ""));
			}
			Application.RaiseLog(text, stack ?? "", type);
		}
	}

	public interface ILogger { bool logEnabled { get; set; } void Log(LogType logType, object message); }
	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public void Log(LogType logType, object message) { if (logEnabled) Debug.Write(logType, message, null); }
	}
}
