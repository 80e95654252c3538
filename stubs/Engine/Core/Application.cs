// Part of the engine stand-in (stands in for Unity's Application, Time, Screen, SystemInfo, Handheld, LayerMask, AndroidJavaClass).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>
		/// The platform starts as Android whatever the host is, while Unity reports the platform
		/// the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		/// <summary>
		/// isEditor is always false and isPlaying always true here, where Unity reports the real
		/// editor and play state.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;
		// Offline (no STANDIN_HOSTS) the device reports no internet; tests may set it.
		public static NetworkReachability internetReachability = Reachability();
		static NetworkReachability Reachability() => string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_HOSTS")) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;

		static string s_Data;
		/// <summary>
		/// The folder comes from STANDIN_DATA or ./data and is created on every read, instead of
		/// Unity's per-application folder.
		/// </summary>
		public static string persistentDataPath { get { if (s_Data == null) ReadDataPath(); Directory.CreateDirectory(s_Data); return s_Data; } }
		public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		internal static void ReadDataPath() => s_Data = Path.GetFullPath(Environment.GetEnvironmentVariable("STANDIN_DATA") ?? "./data");

		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = CultureInfo.CurrentUICulture;
				if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				if (c.Name == "") return SystemLanguage.English;
				foreach (SystemLanguage l in Enum.GetValues(typeof(SystemLanguage)))
					if (l.ToString() == c.Parent.EnglishName || l.ToString() == c.EnglishName.Split(' ')[0]) return l;
				return SystemLanguage.Unknown;
			}
		}

		/// <summary>
		/// The address is only printed, where Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);
		[ThreadStatic] static bool s_InLog;
		internal static void RaiseLog(string text, string stack, LogType type)
		{
			if (s_InLog) return; // a log from inside a log handler is printed only
			s_InLog = true;
			try { Raise(text, stack, type); } finally { s_InLog = false; }
		}
		static void Raise(string text, string stack, LogType type)
		{
			var h = logMessageReceived;
			if (h == null) return;
			if (StandIn.Player.IsMainThread) h(text, stack, type);
			else StandIn.Player.NextFrame(() => h(text, stack, type));
		}
		internal static void Reset()
		{
			logMessageReceived = null;
			platform = RuntimePlatform.Android; internetReachability = Reachability();
			targetFrameRate = -1; ReadDataPath();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale = 1;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad => time - LevelStart;
		public static float realtimeSinceStartup => (float)StandIn.Player.Clock.Elapsed.TotalSeconds;
		internal static float LevelStart;
		internal static void Reset() { time = deltaTime = unscaledTime = LevelStart = 0; timeScale = 1; frameCount = 0; }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		/// <summary>
		/// safeArea is always the whole screen here, while Unity leaves out notches and other
		/// cutouts.
		/// </summary>
		public static Rect safeArea => new Rect(0, 0, width, height);
		internal static void Reset() { width = 1080; height = 1920; }
	}

	public static class SystemInfo
	{
		public static string deviceModel = "StandIn Phone";
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() => StandIn.Device.Show("activity", "start");
		public static void StopActivityIndicator() => StandIn.Device.Show("activity", "stop");
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
		internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
		internal static void Reset() { Names.Clear(); Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI"; }
		static LayerMask() { Reset(); }
		public static int NameToLayer(string name) { foreach (var kv in Names) if (kv.Value == name) return kv.Key; return -1; }
	}

	// Java bridge: answers only what a phone's Build.VERSION would; any other field reads as default.
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_Class;
		public AndroidJavaObject(string className, params object[] args) { m_Class = className; }
		public T GetStatic<T>(string field)
		{
			if (m_Class == "android.os.Build$VERSION" && field == "SDK_INT") return (T)(object)30;
			if (m_Class == "android.os.Build$VERSION" && field == "RELEASE") return (T)(object)"11";
			return default;
		}
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
