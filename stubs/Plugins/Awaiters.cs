// Stand-in for the async/await helpers the scripts use (Awaiters, WaitForUpdate, and GetAwaiter for the
// engine's yield instructions and operations), written from the callers: every await resumes on the main
// thread inside a frame, from a coroutine on a hidden runner object or from AsyncOperation.completed.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Awaiters
{
	public static WaitForUpdate NextFrame => new WaitForUpdate();
	public static WaitForEndOfFrame EndOfFrame => new WaitForEndOfFrame();
	public static WaitForSeconds Seconds(float seconds) => new WaitForSeconds(seconds);
	public static WaitUntil Until(Func<bool> predicate) => new WaitUntil(predicate);
}

// Resumes at the next frame's update.
public class WaitForUpdate : CustomYieldInstruction
{
	public override bool keepWaiting => false;
}

public sealed class InstructionAwaiter<T> : INotifyCompletion
{
	readonly Func<T> m_Result;
	Action m_Continuation;
	internal InstructionAwaiter(Func<T> result) { m_Result = result; }
	public bool IsCompleted { get; private set; }
	public T GetResult() => m_Result();
	public void OnCompleted(Action continuation) { if (IsCompleted) continuation(); else m_Continuation += continuation; }
	internal void Finish()
	{
		IsCompleted = true;
		var c = m_Continuation; m_Continuation = null;
		c?.Invoke();
	}
}

public static class AwaitExtensions
{
	static AwaitRunner s_Runner;

	public static InstructionAwaiter<object> GetAwaiter(this YieldInstruction instruction) => Yield(instruction);
	public static InstructionAwaiter<object> GetAwaiter(this CustomYieldInstruction instruction) => Yield(instruction);
	public static InstructionAwaiter<AsyncOperation> GetAwaiter(this AsyncOperation operation) => Done(operation, () => operation);
	public static InstructionAwaiter<AssetBundle> GetAwaiter(this AssetBundleCreateRequest request) => Done(request, () => request.assetBundle);
	public static InstructionAwaiter<Object> GetAwaiter(this AssetBundleRequest request) => Done(request, () => request.asset);

	static InstructionAwaiter<T> Done<T>(AsyncOperation operation, Func<T> result)
	{
		var a = new InstructionAwaiter<T>(result);
		operation.completed += _ => a.Finish();
		return a;
	}

	static InstructionAwaiter<object> Yield(object instruction)
	{
		var a = new InstructionAwaiter<object>(() => null);
		if (!s_Runner)
		{
			var go = new GameObject("Awaiters");
			Object.DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<AwaitRunner>();
		}
		s_Runner.StartCoroutine(Run(instruction, a));
		return a;
	}

	static IEnumerator Run(object instruction, InstructionAwaiter<object> a)
	{
		yield return instruction;
		a.Finish();
	}
}

// Runs the waits' coroutines; re-created when destroyed (e.g. by StandIn.Player.Reset).
internal sealed class AwaitRunner : MonoBehaviour { }
