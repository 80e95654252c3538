// Part of the engine stand-in (stands in for Unity's yield instructions, Coroutine and AsyncOperation).
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_Routine;
		internal MonoBehaviour m_Owner;
		internal object m_Wait;          // what the routine waits on
		internal float m_ResumeAt;       // for WaitForSeconds
		internal int m_YieldFrame;
		internal Coroutine m_Waiter;     // the routine that yielded this one
		internal bool m_Done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_Completed;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) Run(value); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
		void Run(Action<AsyncOperation> a)
		{
			try { a?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
		}
		// Marks the operation done and raises completed on the main thread.
		protected internal void Complete()
		{
			if (!StandIn.Player.IsMainThread) { StandIn.Player.NextFrame(Complete); return; }
			if (isDone) return;
			isDone = true; progress = 1;
			var c = m_Completed; m_Completed = null;
			Run(c);
		}
	}
}
