// Stand-in for More Effective Coroutines (MEC, namespace MovementEffects), written for this
// project from its callers in src/. Coroutines are IEnumerator<float> whose yielded value is the
// simulated time at which to go on; the first step runs at once, the rest once per frame from the
// engine's frame loop (Engine.FrameUpdate).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace MovementEffects
{
    public enum Segment
    {
        Update
    }

    /// <summary>Names a running coroutine; the default value names none.</summary>
    public struct CoroutineHandle
    {
        internal readonly int Id;

        internal CoroutineHandle(int id)
        {
            Id = id;
        }
    }

    public static class Timing
    {
        /// <summary>Slack for float time sums, far below one frame.</summary>
        private const float Epsilon = 1e-3f;

        private static readonly List<Routine> Routines = new List<Routine>();
        private static Func<bool> _pendingWait;
        private static int _lastId;
        private static int _ticks;

        static Timing()
        {
            Engine.FrameUpdate += Tick;
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return RunCoroutine(coroutine, Segment.Update);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment)
        {
            if (coroutine == null) return default(CoroutineHandle);
            var routine = new Routine { Id = ++_lastId, Body = coroutine };
            Routines.Add(routine);
            Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        /// <summary>yield return this: go on once the simulated clock has advanced by seconds.</summary>
        public static float WaitForSeconds(float seconds)
        {
            return Engine.Time + seconds;
        }

        /// <summary>yield return this: go on once operation.isDone (a bool property or field, as on WWW) is true.</summary>
        public static float WaitUntilDone(object operation)
        {
            var type = operation?.GetType() ?? throw new ArgumentNullException(nameof(operation));
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            var property = type.GetProperty("isDone", flags);
            var field = type.GetField("isDone", flags);
            if (property?.PropertyType == typeof(bool)) _pendingWait = () => (bool)property.GetValue(operation);
            else if (field?.FieldType == typeof(bool)) _pendingWait = () => (bool)field.GetValue(operation);
            else throw new ArgumentException(type.Name + " has no bool isDone", nameof(operation));
            return float.NaN;
        }

        public static void KillCoroutines(CoroutineHandle handle)
        {
            var routine = Routines.FirstOrDefault(r => r.Id == handle.Id);
            if (routine != null) End(routine);
        }

        private static void Tick()
        {
            foreach (var routine in Routines.ToList())
            {
                // Started or stepped earlier in this frame (same tick count and clock): next frame.
                if (routine.Done || (routine.SteppedTick == _ticks && routine.SteppedTime == Engine.Time)) continue;
                if (routine.Until != null)
                {
                    var done = false;
                    if (!Guarded(() => done = routine.Until()))
                    {
                        End(routine);
                        continue;
                    }
                    if (!done) continue;
                    routine.Until = null;
                }
                else if (routine.ResumeAt > Engine.Time + Epsilon)
                {
                    continue;
                }
                Step(routine);
            }
            _ticks++;
        }

        /// <summary>One step; an exception is logged and ends the coroutine.</summary>
        private static void Step(Routine routine)
        {
            var more = false;
            _pendingWait = null;
            routine.SteppedTick = _ticks;
            routine.SteppedTime = Engine.Time;
            if (!Guarded(() => more = routine.Body.MoveNext())) more = false;
            routine.Until = _pendingWait;
            _pendingWait = null;
            if (routine.Done) return;
            if (!more) End(routine);
            else routine.ResumeAt = routine.Body.Current;
        }

        private static void End(Routine routine)
        {
            routine.Done = true;
            Routines.Remove(routine);
        }

        private static bool Guarded(Action action)
        {
            var ok = false;
            Engine.Guard(() =>
            {
                action();
                ok = true;
            });
            return ok;
        }

        private sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public float ResumeAt;
            public Func<bool> Until;
            public int SteppedTick;
            public float SteppedTime;
            public bool Done;
        }
    }

    public static class CoroutineExtensions
    {
        /// <summary>The coroutine ends (before its next step) once gameObject has been destroyed.</summary>
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && coroutine.MoveNext())
                yield return coroutine.Current;
        }
    }
}
