// Stand-in for the Unity engine (UnityEngine): Coroutine and the yield instructions (null, WaitForSeconds,
// WaitForEndOfFrame, nested IEnumerator/Coroutine, CustomYieldInstruction or anything with a bool isDone, e.g. WWW).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
public class YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction {
	internal readonly float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public abstract class CustomYieldInstruction : IEnumerator {
	public abstract bool keepWaiting { get; }
	public object Current => null;
	public bool MoveNext() => keepWaiting;
	public void Reset() { }
}

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait;
	internal float until;
	internal int frame;
	internal bool done;
	static readonly Dictionary<Type, PropertyInfo> isDone = new Dictionary<Type, PropertyInfo>();

	internal void Stop() { done = true; EngineHost.coroutines.Remove(this); }
	internal void Run() {
		while (!done && stack.Count > 0) {
			var e = stack.Peek(); bool more;
			try { more = e.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); break; }
			if (done) return;
			if (!more) { stack.Pop(); continue; }
			var y = e.Current;
			if (y is IEnumerator n && !(y is CustomYieldInstruction)) { stack.Push(n); continue; }
			wait = y; frame = Time.frameCount;
			if (y is WaitForSeconds w) until = Time.time + w.seconds;
			return;
		}
		Stop();
		foreach (var c in EngineHost.coroutines.FindAll(c => c.wait == this)) c.Run();
	}
	internal bool Ready(bool endOfFrame) {
		if (wait is WaitForEndOfFrame) return endOfFrame;
		if (endOfFrame || Time.frameCount <= frame) return false;
		switch (wait) {
			case WaitForSeconds _: return Time.time >= until;
			case Coroutine c: return c.done;
			case CustomYieldInstruction c: return !c.keepWaiting;
			case null: return true;
		}
		// An object of any other type is awaited one frame at a time until it has a bool isDone
		// property that reads true; if it has no such property, it resumes next frame. Unity
		// treats any unknown yielded object like null.
		var t = wait.GetType();
		if (!isDone.TryGetValue(t, out var p)) isDone[t] = p = t.GetProperty("isDone");
		return p == null || p.PropertyType != typeof(bool) || (bool)p.GetValue(wait);
	}
}
}
