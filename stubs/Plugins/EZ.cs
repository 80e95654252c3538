// Stand-in for the publisher's SDK (namespace EZ) members the scripts call: region check, error log file,
// cross promotion and support conversation. Plain: the services print what a phone would show.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace EZ
{
	public static class CalroRexLocalization
	{
		public static bool WeAreInKorea() => RegionInfo.CurrentRegion.TwoLetterISORegionName == "KR";
	}

	public class ExceptionHandler
	{
		public static ExceptionHandler Instance { get; } = new ExceptionHandler();

		// Errors and exceptions logged from now on are appended to a file in persistentDataPath.
		public void Initialize()
		{
			Application.logMessageReceived -= OnLog;
			Application.logMessageReceived += OnLog;
		}

		void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Error || type == LogType.Exception)
				File.AppendAllText(Path.Combine(Application.persistentDataPath, "exceptions.log"), $"{DateTime.UtcNow:u} {type}: {condition}\n{stackTrace}\n");
		}
	}

	public static class CalroRexUtils
	{
		public static void ShowCrossPromotion() { StandIn.Device.Show("crosspromo", "cross promotion"); }
	}

	public static class CalroRexZendesk
	{
		public enum CalroRexZendeskTheme { teal }
		public static void ShowConversation(CalroRexZendeskTheme theme) { StandIn.Device.Show("support", "conversation (" + theme + ")"); }
	}
}
