// Part of the engine stand-in: the player loop (stands in for the engine's main loop), its object registry and coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static partial class Player
	{
		internal static readonly Stopwatch Clock = Stopwatch.StartNew();
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
		static readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> s_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
		static MainContext s_Context = new MainContext();   // a new one at each Reset
		static Thread s_MainThread;
		static double s_LastFrame = -1;
		internal static bool Deferring;   // a scene's build() is running: Awake/OnEnable wait for its end

		class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		sealed class MainContext : SynchronizationContext
		{
			// Continuations of a world that Reset cleared are dropped, as when play mode ends.
			public override void Post(SendOrPostCallback d, object state) { if (this == s_Context) s_Posted.Enqueue((d, state)); }
			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsMainThread) d(state);
				else { var done = new ManualResetEventSlim(); Post(_ => { try { d(state); } finally { done.Set(); } }, null); done.Wait(); }
			}
			public override SynchronizationContext CreateCopy() => this;
		}

		public static void AddScene(string name, int buildIndex, Action build) => UnityEngine.SceneManagement.SceneManager.Add(name, buildIndex, build);

		public static bool IsMainThread => s_MainThread == null || Thread.CurrentThread == s_MainThread;

		static partial void DeliverInput();
		static partial void AfterGui();
		static partial void ResetInput();
		static partial void ResetNetwork();

		// ---- registry ----
		internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
		internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
		internal static void SetRootIndex(GameObject go, int index)
		{
			if (!s_Roots.Remove(go)) return;
			s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
		}
		internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);

		public static IEnumerable<GameObject> Roots => s_Roots.Where(r => !r.m_Destroyed).ToList();

		// ---- lifecycle ----
		internal static void Refresh(GameObject go)
		{
			if (go.m_Asset) return;
			foreach (var g in go.SelfAndDescendants())
				foreach (var c in g.m_Components.ToArray()) RefreshComponent(c);
		}

		internal static void RefreshComponent(Component c)
		{
			if (Deferring || c.m_Destroyed || !(c is MonoBehaviour mb)) return;
			var go = c.gameObject;
			if (!go.IsLive)
			{
				if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Call(mb, "OnDisable"); }
				if (!go.activeInHierarchy) StopCoroutines(mb, _ => true);
				return;
			}
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Call(mb, "Awake");
				if (mb.m_Destroyed || !go.IsLive) return;
			}
			if (mb.m_Enabled && !mb.m_EnabledCalled) { mb.m_EnabledCalled = true; Messages.Call(mb, "OnEnable"); }
			else if (!mb.m_Enabled && mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Call(mb, "OnDisable"); }
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.m_EnabledCalled) { mb.m_EnabledCalled = false; Messages.Call(mb, "OnDisable"); }
				if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				StopCoroutines(mb, _ => true);
				CancelInvoke(mb, null);
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
			c.gameObject?.m_Components.Remove(c);
		}

		internal static void ScheduleDestroy(Object obj, float t) => s_Destroys.Add((obj, t <= 0 ? float.NegativeInfinity : Time.time + t));

		public static void Broadcast(string method, object arg)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.gameObject.IsLive) Messages.Send(mb, method, arg);
		}

		public static void DefineLayer(int index, string name) => LayerMask.Names[index] = name;

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { m_Routine = routine, m_Owner = owner };
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || c.m_Done)
			{
				c.m_Done = true;
				var waiter = c.m_Waiter;   // a routine waiting on this one goes on in the same frame
				if (waiter != null && !waiter.m_Done && waiter.m_Wait == c && Object.Alive(waiter.m_Owner)) Step(waiter);
				return;
			}
			var y = c.m_Routine.Current;
			c.m_Wait = y;
			c.m_YieldFrame = Time.frameCount;
			if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
			else if (y is Coroutine co) { if (co.m_Done) Step(c); else co.m_Waiter = c; }
			else if (y is IEnumerator e && !(y is CustomYieldInstruction))
			{
				var nested = new Coroutine { m_Routine = e, m_Owner = c.m_Owner, m_Waiter = c };
				s_Coroutines.Add(nested);
				c.m_Wait = nested;
				Step(nested);
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.m_Wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.m_YieldFrame >= Time.frameCount && !(c.m_Wait is Coroutine)) return false;
			try
			{
				switch (c.m_Wait)
				{
					case WaitForSeconds _: return Time.time >= c.m_ResumeAt;
					case CustomYieldInstruction y: return !y.keepWaiting;
					case AsyncOperation op: return op.isDone;
					case Coroutine n: return n.m_Done;
					default: return true;
				}
			}
			catch (Exception e) { Debug.LogException(e); c.m_Done = true; return false; }
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!Object.Alive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in s_Coroutines) if (c.m_Owner == (object)owner && match(c)) c.m_Done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
			=> s_Invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour owner, string method) => s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (var i in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(i) || Time.time < i.at) continue;
				if (i.repeat > 0) i.at += i.repeat; else s_Invokes.Remove(i);
				if (Object.Alive(i.owner)) Messages.Call(i.owner, i.method);
			}
		}

		// ---- frame ----
		static readonly ConcurrentQueue<Action> s_Next = new ConcurrentQueue<Action>();
		public static void NextFrame(Action action) => s_Next.Enqueue(action);

		static void RunPosted()
		{
			int n = s_Posted.Count;
			while (n-- > 0 && s_Posted.TryDequeue(out var p))
			{
				try { p.cb(p.state); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Each(string message, bool startedOnly)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.isActiveAndEnabled && (mb.m_Started || !startedOnly)) Messages.Call(mb, message);
		}

		public static void Frame()
		{
			s_MainThread = Thread.CurrentThread;
			var prev = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(s_Context);
			try
			{
				double now = Clock.Elapsed.TotalSeconds;
				float dt = s_LastFrame < 0 ? 1f / FrameRate : (float)(now - s_LastFrame);
				s_LastFrame = now;
				Time.unscaledTime += dt;
				// Delta time has no cap here, unlike Unity, which limits Time.deltaTime to
				// Time.maximumDeltaTime.
				Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime;
				Time.frameCount++;

				int n = s_Next.Count;
				while (n-- > 0 && s_Next.TryDequeue(out var next))
				{
					try { next(); } catch (Exception e) { Debug.LogException(e); }
				}
				DeliverInput();
				foreach (var mb in s_Behaviours.ToArray())
					if (mb.isActiveAndEnabled && !mb.m_Started)
					{
						mb.m_Started = true;
						var m = Messages.Find(mb.GetType(), "Start", 0);
						if (m != null && Messages.Invoke(m, mb, null) is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
					}
				// This loop never sends FixedUpdate, unlike Unity, which calls it on a fixed
				// timestep ahead of Update.
				Each("Update", true);
				RunInvokes();
				RunCoroutines(false);
				RunPosted();
				Each("LateUpdate", true);
				// OnGUI is sent once per frame here, whereas Unity sends it once per GUI event, so
				// at least twice a frame, for layout and for repaint.
				Each("OnGUI", false);
				AfterGui();
				RunCoroutines(true);
				RunDestroys();
				UnityEngine.SceneManagement.SceneManager.Activate();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(prev);
			}
		}

		static void RunDestroys()
		{
			foreach (var d in s_Destroys.ToArray())
			{
				if (d.at > Time.time) continue;
				s_Destroys.Remove(d);
				if (Object.Alive(d.obj)) d.obj.DestroyNow();
			}
		}

		static float FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

		public static void RunFor(float seconds) => RunUntil(() => false, seconds);

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			double end = Clock.Elapsed.TotalSeconds + timeoutSeconds;
			while (true)
			{
				if (condition()) return true;
				double start = Clock.Elapsed.TotalSeconds;
				if (start >= end) return false;
				Frame();
				double sleep = 1.0 / FrameRate - (Clock.Elapsed.TotalSeconds - start);
				if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(sleep, Math.Max(0, end - Clock.Elapsed.TotalSeconds))));
			}
		}

		// Clears every object, scene and static of the stand-in.
		public static void Reset()
		{
			foreach (var r in s_Roots.ToArray()) foreach (var g in r.SelfAndDescendants()) Forget(g);
			foreach (var mb in s_Behaviours) mb.m_Destroyed = true;
			s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
			while (s_Posted.TryDequeue(out _)) { }
			s_Context = new MainContext();
			while (s_Next.TryDequeue(out _)) { }
			s_LastFrame = -1; Deferring = false; s_MainThread = Thread.CurrentThread;
			Time.Reset(); Application.Reset(); Screen.Reset(); LayerMask.Reset();
			UnityEngine.Random.InitState(Environment.TickCount);
			UnityEngine.SceneManagement.SceneManager.Reset();
			PlayerPrefs.Reset();
			Prefabs.Reset();
			Device.Shown.Clear();
			ResetInput();
			ResetNetwork();
		}

		static void Forget(GameObject g)
		{
			g.m_Destroyed = true;
			foreach (var c in g.m_Components) c.m_Destroyed = true;
		}

		// Scene swap helper for SceneManager: drops the roots that are not kept, builds, wakes.
		internal static void Build(Action build)
		{
			foreach (var r in s_Roots.ToArray()) if (!r.m_DontDestroy) r.DestroyNow();
			Deferring = true;
			try { build?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Deferring = false; }
			foreach (var r in s_Roots.ToArray()) if (!r.m_Destroyed) Refresh(r);
		}
	}
}
