// Part of the engine stand-in (stands in for UnityEngine.SceneManagement): scenes are registered by the host with a build() that creates their objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene : IEquatable<Scene>
	{
		internal SceneManager.Entry m_Entry;
		public int buildIndex => m_Entry?.index ?? -1;
		public int handle => m_Entry?.GetHashCode() ?? 0;
		public bool Equals(Scene o) => m_Entry == o.m_Entry;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		internal sealed class Entry { public string name; public int index; public Action build; }
		static readonly List<Entry> s_Scenes = new List<Entry>();
		internal static Entry s_Active;
		static Entry s_Pending;
		static AsyncOperation s_PendingOp;
		static int s_PendingFrame;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene { m_Entry = s_Active };

		internal static void Add(string name, int buildIndex, Action build)
		{
			s_Scenes.RemoveAll(s => s.name == name);
			s_Scenes.Add(new Entry { name = name, index = buildIndex, build = build });
		}

		static Entry Lookup(string name)
		{
			var e = s_Scenes.FirstOrDefault(s => s.name == name || s.name == System.IO.Path.GetFileNameWithoutExtension(name ?? ""));
			if (e == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return e;
		}

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(Lookup(sceneName), null);
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(Lookup(sceneName), new AsyncOperation());

		static AsyncOperation Request(Entry e, AsyncOperation op)
		{
			if (e == null) return null;
			s_Pending = e; s_PendingOp = op; s_PendingFrame = Time.frameCount;
			return op;
		}

		// End of frame: swap in a requested scene (an async one after a frame, once activation is allowed).
		internal static void Activate()
		{
			if (s_Pending == null) return;
			var op = s_PendingOp;
			if (op != null)
			{
				if (Time.frameCount <= s_PendingFrame) return;
				// Progress jumps straight from 0 to 0.9 here, a frame after the request, whereas
				// Unity reports loading progress in between before it holds at 0.9 while
				// activation is not allowed.
				op.progress = 0.9f;
				if (!op.allowSceneActivation) return;
			}
			var e = s_Pending;
			s_Pending = null; s_PendingOp = null;
			s_Active = e;
			Time.LevelStart = Time.time;
			StandIn.Player.Build(e.build);
			Raise(() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single));
			op?.Complete();
		}
		static void Raise(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }

		internal static void Reset()
		{
			s_Scenes.Clear(); s_Active = null; s_Pending = null; s_PendingOp = null;
			sceneLoaded = null;
		}
	}
}
