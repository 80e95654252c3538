// Part of the engine stand-in: what a phone would show (native alerts, vibration, share sheets) is printed and kept here.
using System;
using System.Collections.Generic;

namespace StandIn
{
	public static class Device
	{
		public static List<string> Shown = new List<string>();
		public static void Show(string kind, string text)
		{
			var line = "[device:" + kind + "] " + text;
			lock (Shown) Shown.Add(line);
			Console.Out.WriteLine(line);
		}
	}
}
