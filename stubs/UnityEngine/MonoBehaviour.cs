// Stand-in for UnityEngine.MonoBehaviour and Unity's coroutine types: messages are found by name
// (private ones too) and sent by EngineHost's player loop; coroutines resume as Unity resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<EngineHost.Invocation> _invokes = new List<EngineHost.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.MoveNext();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in _coroutines.ToArray()) if (c.Root == routine) c.Stop();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            _invokes.Add(new EngineHost.Invocation { Method = methodName, At = Time.time + time, Rate = repeatRate });
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float WaitUntilTime;
        public bool IsDone { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Root = routine; _stack.Push(routine); }

        internal void Stop()
        {
            IsDone = true;
            Owner._coroutines.Remove(this);
        }

        /// <summary>True while the coroutine waits; resumes it when its wait is over.</summary>
        internal bool Ready()
        {
            switch (Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= WaitUntilTime;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= WaitUntilTime;
                case Coroutine c: return c.IsDone;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void MoveNext()
        {
            while (!IsDone)
            {
                if (_stack.Count == 0) { Stop(); return; }
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more) { _stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { _stack.Push(nested); continue; }
                Waiting = y;
                if (y is WaitForSeconds w) WaitUntilTime = Time.time + w.Seconds;
                if (y is WaitForSecondsRealtime wr) WaitUntilTime = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly float _until;
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    /// <summary>Unity's asynchronous operation; the stand-in completes it over frames (see EngineHost).</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Only handlers added before Complete runs are called in this stub. Unity also calls a
        /// handler that is added after the operation has already finished, right when it is added.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal virtual bool Tick() => true;
        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
