// Stand-in for the Unity engine's coroutines and yield instructions: a Coroutine runs its
// IEnumerator (and the IEnumerators, Coroutines and AsyncOperations it yields) frame by frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        internal bool done, endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator routine) { return stack.Contains(routine); }

        bool Waiting()
        {
            switch (waitingOn)
            {
                case WaitForSeconds w: return Time.time < w.until;
                case WaitForSecondsRealtime r: return r.keepWaiting;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine c: return !c.done;
                case AsyncOperation a: return !a.isDone;
                // WaitForFixedUpdate and any other unmatched object resume on the next Step like
                // yield null, whereas Unity holds WaitForFixedUpdate until after the next physics
                // step.
                default: return false;
            }
        }

        internal void Step()
        {
            endOfFrame = false;
            if (Waiting()) return;
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); } catch (System.Exception e) { Debug.LogException(e); break; }
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
                if (current is WaitForEndOfFrame) endOfFrame = true;
                waitingOn = current;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly System.Func<bool> predicate;
        public WaitWhile(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        event System.Action<AsyncOperation> _completed;
        public event System.Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else _completed += value; }
            remove { _completed -= value; }
        }
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            _completed?.Invoke(this);
        }
    }
}
