// Stand-in for DOTween (DG.Tweening), the tweening library, written for this project from its
// callers in src/. A tween moves a value of its target (alpha, colour, fill amount, scale,
// position, rotation) from a start to an end over simulated seconds with an ease, after a delay,
// with loops; it is ticked once per frame by the engine's frame loop (Engine.FrameUpdate).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutSine,
        OutSine,
        OutBack,
        InBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public class Tween
    {
        /// <summary>Slack for float time sums, far below one frame.</summary>
        private const float Epsilon = 1e-3f;

        private static readonly List<Tween> Running = new List<Tween>();

        /// <summary>Runs once when the tween has played all its loops (never for infinite loops).</summary>
        public TweenCallback onComplete;

        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopKind = LoopType.Restart;
        internal Ease EaseKind = Ease.OutQuad;
        internal bool AutoKill = true;
        internal bool Relative;
        internal TweenCallback OnStartCallback;

        private readonly UnityEngine.Object _target;
        private readonly Func<float[]> _get;
        private readonly Action<float[]> _set;
        private readonly float[] _given;
        private readonly int _vibrato;
        private readonly float _elasticity;
        private readonly bool _punch;
        private float[] _start;
        private float[] _end;
        private float _elapsed;
        private float _last;
        private bool _begun;
        private bool _paused;
        private bool _complete;
        private bool _killed;

        static Tween()
        {
            Engine.FrameUpdate += TickAll;
        }

        /// <summary>A tween of the values that get/set read and write, towards given (or a punch of size given).</summary>
        internal Tween(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] given, float duration,
            bool punch = false, int vibrato = 0, float elasticity = 0)
        {
            _target = target;
            _get = get;
            _set = set;
            _given = given;
            Duration = duration;
            _punch = punch;
            _vibrato = vibrato;
            _elasticity = Math.Clamp(elasticity, 0f, 1f);
            _last = Engine.Time;
            Running.Add(this);
        }

        internal void KillTween()
        {
            _killed = true;
            Running.Remove(this);
        }

        /// <summary>Back to the start value (and before the delay), paused.</summary>
        internal void RewindTween()
        {
            if (_killed) return;
            _elapsed = 0;
            _complete = false;
            _paused = true;
            if (_start != null && _target != null) Apply(0, 0f);
        }

        internal void SetPaused(bool paused)
        {
            _paused = paused;
        }

        /// <summary>From(): the target jumps to the given value now and tweens back to where it was.</summary>
        internal void StartFromGiven()
        {
            if (_target == null) return;
            _end = _get();
            _start = Relative ? Add(_end, _given) : (float[])_given.Clone();
            _set(_start);
        }

        private static void TickAll()
        {
            foreach (var tween in Running.ToList())
                if (!tween._killed) tween.Tick();
        }

        private void Tick()
        {
            var dt = Engine.Time - _last;
            _last = Engine.Time;
            if (_target == null)
            {
                KillTween();
                return;
            }
            if (_paused || _complete) return;
            _elapsed += dt;
            var t = _elapsed - Delay;
            if (t < -Epsilon) return;
            if (!_begun)
            {
                _begun = true;
                if (_start == null)
                {
                    _start = _get();
                    _end = _punch ? _start : Relative ? Add(_start, _given) : _given;
                }
                var callback = OnStartCallback;
                if (callback != null) Engine.Guard(() => callback());
                if (_killed || _target == null) return;
            }
            var total = Duration <= 0 ? 0 : Loops < 0 ? float.PositiveInfinity : Duration * Loops;
            if (t >= total - Epsilon)
            {
                Apply(Math.Max(Loops, 1) - 1, 1f);
                Finish();
                return;
            }
            t = Math.Max(t, 0);
            var loop = (int)(t / Duration);
            Apply(loop, Math.Min((t - loop * Duration) / Duration, 1f));
        }

        private void Finish()
        {
            _complete = true;
            var callback = onComplete;
            if (callback != null) Engine.Guard(() => callback());
            if (AutoKill) KillTween();
        }

        private void Apply(int loop, float p)
        {
            var value = new float[_start.Length];
            for (var i = 0; i < value.Length; i++)
            {
                var change = _end[i] - _start[i];
                if (_punch) value[i] = _start[i] + _given[i] * PunchCurve(Eased(p));
                else if (LoopKind == LoopType.Incremental) value[i] = _start[i] + change * (loop + Eased(p));
                else if (LoopKind == LoopType.Yoyo && loop % 2 == 1) value[i] = _start[i] + change * Eased(1 - p);
                else value[i] = _start[i] + change * Eased(p);
            }
            _set(value);
        }

        /// <summary>Swings of decreasing size around the start, vibrato of them, back at 0 at the end;
        /// elasticity scales the swings past the start against the punch direction.</summary>
        private float PunchCurve(float p)
        {
            var swing = (float)Math.Sin(Math.PI * Math.Max(_vibrato, 1) * p) * (1 - p);
            return swing < 0 ? swing * _elasticity : swing;
        }

        private float Eased(float p)
        {
            if (p <= 0) return 0;
            if (p >= 1) return 1;
            switch (EaseKind)
            {
                case Ease.InQuad:
                    return p * p;
                case Ease.OutQuad:
                    return p * (2 - p);
                case Ease.InOutSine:
                    return (float)(1 - Math.Cos(Math.PI * p)) / 2;
                case Ease.OutSine:
                    return (float)Math.Sin(Math.PI * p / 2);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    var q = p - 1;
                    return 1 + (s + 1) * q * q * q + s * q * q;
                case Ease.InBounce:
                    return 1 - OutBounce(1 - p);
                default:
                    return p;
            }
        }

        private static float OutBounce(float p)
        {
            const float k = 7.5625f;
            if (p < 1 / 2.75f) return k * p * p;
            if (p < 2 / 2.75f) return k * (p -= 1.5f / 2.75f) * p + 0.75f;
            if (p < 2.5f / 2.75f) return k * (p -= 2.25f / 2.75f) * p + 0.9375f;
            return k * (p -= 2.625f / 2.75f) * p + 0.984375f;
        }

        private static float[] Add(float[] a, float[] b)
        {
            return a.Select((x, i) => x + b[i]).ToArray();
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] given, float duration,
            bool punch = false, int vibrato = 0, float elasticity = 0)
            : base(target, get, set, given, duration, punch, vibrato, elasticity)
        {
        }

        public Tweener SetEase(Ease ease)
        {
            EaseKind = ease;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            Delay = delay;
            return this;
        }

        /// <summary>loops: how often it plays (0 counts as 1), -1 for ever.</summary>
        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            Loops = loops == 0 ? 1 : loops;
            LoopKind = loopType;
            return this;
        }

        /// <summary>false keeps the tween after it has finished, so that Rewind can reuse it.</summary>
        public Tweener SetAutoKill(bool autoKillOnCompletion)
        {
            AutoKill = autoKillOnCompletion;
            return this;
        }

        /// <summary>The given end value is an offset from the start value.</summary>
        public Tweener SetRelative()
        {
            Relative = true;
            return this;
        }

        /// <summary>action runs once, when the tween first starts (after its delay).</summary>
        public Tweener OnStart(TweenCallback action)
        {
            OnStartCallback = action;
            return this;
        }

        public Tweener From()
        {
            StartFromGiven();
            return this;
        }
    }

    /// <summary>Control of a tween; like DOTween's own, a call on a null tween does nothing.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween tween) => tween?.KillTween();

        public static void Rewind(this Tween tween) => tween?.RewindTween();

        public static void Play(this Tween tween) => tween?.SetPaused(false);

        public static void Pause(this Tween tween) => tween?.SetPaused(true);
    }

    public static class TweenShortcuts
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, () => new[] { target.color.a },
                v => target.color = new Color(target.color.r, target.color.g, target.color.b, v[0]),
                new[] { endValue }, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, () => FromColor(target.color), v => target.color = ToColor(v),
                FromColor(endValue), duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return new Tweener(target, () => new[] { target.fillAmount }, v => target.fillAmount = v[0],
                new[] { endValue }, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => FromVector(target.localScale), v => target.localScale = ToVector(v),
                new[] { endValue, endValue, endValue }, duration);
        }

        /// <summary>Shakes the scale by punch (vibrato swings, elasticity 0..1) and ends at the original scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new Tweener(target, () => FromVector(target.localScale), v => target.localScale = ToVector(v),
                FromVector(punch), duration, true, vibrato, elasticity);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => FromVector(target.position), v => target.position = ToVector(v),
                FromVector(endValue), duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => FromVector(target.localEulerAngles), v => target.localEulerAngles = ToVector(v),
                FromVector(endValue), duration);
        }

        private static float[] FromVector(Vector3 v) => new[] { v.x, v.y, v.z };

        private static Vector3 ToVector(float[] v) => new Vector3(v[0], v[1], v[2]);

        private static float[] FromColor(Color c) => new[] { c.r, c.g, c.b, c.a };

        private static Color ToColor(float[] v) => new Color(v[0], v[1], v[2], v[3]);
    }
}
