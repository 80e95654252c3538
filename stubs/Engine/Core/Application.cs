// Part of the engine stand-in (stands in for Unity's Application, Time, Screen, SystemInfo, Handheld, LayerMask, AndroidJavaClass).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Action<bool> focusChanged;

		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isFocused = true;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string version = "1.0";
		public static string identifier = "com.studio.colouring";
		public static string productName = "Colouring";
		public static string companyName = "Studio";
		public static string unityVersion => "2019.4.0f1";
		public static bool QuitRequested;

		static string s_Data;
		public static string persistentDataPath { get { if (s_Data == null) ReadDataPath(); Directory.CreateDirectory(s_Data); return s_Data; } }
		public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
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

		public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);
		public static void Quit() { QuitRequested = true; quitting?.Invoke(); Console.Out.WriteLine("[Quit]"); }
		[ThreadStatic] static bool s_InLog;
		internal static void RaiseLog(string text, string stack, LogType type)
		{
			if (s_InLog) return; // a log from inside a log handler is printed only
			s_InLog = true;
			try { Raise(text, stack, type); } finally { s_InLog = false; }
		}
		static void Raise(string text, string stack, LogType type)
		{
			logMessageReceivedThreaded?.Invoke(text, stack, type);
			var h = logMessageReceived;
			if (h == null) return;
			if (StandIn.Player.IsMainThread) h(text, stack, type);
			else StandIn.Player.NextFrame(() => h(text, stack, type));
		}
		internal static void RaiseFocus(bool f) { isFocused = f; focusChanged?.Invoke(f); }
		internal static void Reset()
		{
			logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; focusChanged = null;
			platform = RuntimePlatform.Android; isFocused = true; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1; QuitRequested = false; ReadDataPath();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad => time - LevelStart;
		public static float realtimeSinceStartup => (float)StandIn.Player.Clock.Elapsed.TotalSeconds;
		public static float fixedDeltaTime = 0.02f;
		public static float smoothDeltaTime => deltaTime;
		internal static float LevelStart;
		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = LevelStart = 0; timeScale = 1; frameCount = 0; }
	}

	public struct Resolution { public int width, height, refreshRate; }

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 420;
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool fullScreen = true;
		public static int sleepTimeout;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { width = 1080; height = 1920; dpi = 420; orientation = ScreenOrientation.Portrait; }
	}

	public static class SystemInfo
	{
		public static string deviceModel = "StandIn Phone";
		public static string deviceName = "StandIn";
		public static string deviceUniqueIdentifier = "standin-device-0001";
		public static string operatingSystem = "Android OS 11 / API-30";
		public static DeviceType deviceType = DeviceType.Handheld;
		public static int systemMemorySize = 4096;
		public static int graphicsMemorySize = 1024;
		public static string graphicsDeviceName = "StandIn GPU";
		public static int maxTextureSize = 8192;
		public static bool supportsVibration = true;
	}

	public static class Handheld
	{
		public static void Vibrate() => StandIn.Device.Show("vibrate", "");
		public static void StartActivityIndicator() => StandIn.Device.Show("activity", "start");
		public static void StopActivityIndicator() => StandIn.Device.Show("activity", "stop");
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
		internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
		internal static void Reset() { Names.Clear(); Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI"; }
		static LayerMask() { Reset(); }
		public static int NameToLayer(string name) { foreach (var kv in Names) if (kv.Value == name) return kv.Key; return -1; }
		public static string LayerToName(int layer) => Names.TryGetValue(layer, out var n) ? n : "";
		public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	// Java bridge: answers only what a phone's Build.VERSION would; every other call prints and returns default.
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
		public T Get<T>(string field) => default;
		public void Call(string method, params object[] args) => StandIn.Device.Show("java", m_Class + "." + method);
		public T Call<T>(string method, params object[] args) { StandIn.Device.Show("java", m_Class + "." + method); return default; }
		public void CallStatic(string method, params object[] args) => StandIn.Device.Show("java", m_Class + "." + method);
		public T CallStatic<T>(string method, params object[] args) { StandIn.Device.Show("java", m_Class + "." + method); return default; }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
