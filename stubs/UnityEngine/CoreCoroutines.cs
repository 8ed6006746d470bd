// Stand-in for the Unity engine: Time, coroutines with their yield kinds, and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static float scaledDelta;
        private static float unscaledDelta;

        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        /// <summary>
        /// Unity returns fixedTime for time while FixedUpdate runs; this stub keeps the frame's
        /// time there, because only deltaTime looks at inFixedStep.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity gives wall-clock time here. In this stub it is only the sum of the frame lengths
        /// the host passed to BeginFrame, so WaitForSecondsRealtime counts simulated unscaled
        /// seconds, not real ones.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            unscaledDelta = seconds;
            scaledDelta = Mathf.Min(seconds, maximumDeltaTime) * timeScale;
            time += scaledDelta;
            unscaledTime += seconds;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            scaledDelta = 0f;
            unscaledDelta = 0f;
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                {
                    until = Time.realtimeSinceStartup + seconds;
                }
                if (Time.realtimeSinceStartup < until)
                {
                    return true;
                }
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>A running operation: done when isDone turns true (a scene load, a web request).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck;
        internal Func<float> progressCheck;
        private bool allowActivation = true;

        public virtual bool isDone { get { return doneCheck == null || doneCheck(); } }
        public virtual float progress { get { return progressCheck == null ? (isDone ? 1f : 0f) : progressCheck(); } }
        public bool allowSceneActivation { get { return allowActivation; } set { allowActivation = value; } }
        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void RaiseCompleted()
        {
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime = -1f;
        internal Func<bool> resumeWhen;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>Runs the coroutine until its next wait.</summary>
        private static void Advance(Coroutine c)
        {
            c.resumeTime = -1f;
            c.resumeWhen = null;
            c.resumeFrame = 0;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (top is CustomYieldInstruction)
                {
                    c.resumeFrame = Time.frameCount + 1;
                    return;
                }
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    c.resumeTime = Time.time + wait.seconds;
                    return;
                }
                if (current is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    c.resumeWhen = () => other.done;
                    return;
                }
                if (current is AsyncOperation op)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    c.resumeWhen = () => op.isDone;
                    return;
                }
                // Every other yield value resumes in the next frame's coroutine step, after
                // Update; that includes null, WaitForEndOfFrame and WaitForFixedUpdate. Unity
                // differs: WaitForEndOfFrame resumes at the end of the same frame, and
                // WaitForFixedUpdate resumes after the next fixed step.
                c.resumeFrame = Time.frameCount + 1;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void Step()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.resumeTime >= 0f && Time.time < c.resumeTime)
                {
                    continue;
                }
                if (c.resumeWhen != null && !c.resumeWhen())
                {
                    continue;
                }
                if (c.resumeFrame > Time.frameCount)
                {
                    continue;
                }
                Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner)
            {
                Finish(routine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.owner == owner && c.routine == routine)
                {
                    Finish(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    Finish(c);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in running.ToArray())
            {
                c.done = true;
            }
            running.Clear();
        }
    }

    internal static class Invokes
    {
        private sealed class Timer
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        private static readonly List<Timer> timers = new List<Timer>();

        internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
        {
            timers.Add(new Timer { target = target, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            timers.RemoveAll(t => ReferenceEquals(t.target, target) && (method == null || t.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return timers.Exists(t => ReferenceEquals(t.target, target) && t.method == method);
        }

        internal static void Step()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.due > Time.time || !timers.Contains(t))
                {
                    continue;
                }
                if (t.repeat > 0f)
                {
                    t.due += t.repeat;
                }
                else
                {
                    timers.Remove(t);
                }
                if (!t.target.isDestroyed)
                {
                    Engine.CallMethod(t.target, t.method);
                }
            }
        }

        internal static void Clear()
        {
            timers.Clear();
        }
    }
}
