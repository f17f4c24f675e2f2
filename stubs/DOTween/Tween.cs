// Stand-in for DOTween's tween core (DG.Tweening): tweens advanced by game time on EngineLoop.AfterUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        bool started;

        protected abstract void Begin();
        protected abstract void Apply(float t);

        /// <summary>Starts on the next AfterUpdate, so callbacks attached after creation are in place.</summary>
        protected void Launch()
        {
            if (!hooked) { EngineLoop.AfterUpdate += Tick; hooked = true; }
            running.Add(this);
        }

        static void Tick()
        {
            foreach (var t in running.ToArray())
                if (!t.killed) t.Step(Time.deltaTime);
            running.RemoveAll(t => t.killed);
        }

        void Step(float dt)
        {
            if (!started) { Begin(); started = true; }
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * loops) { Stop(true); return; }
            var loop = (int)(elapsed / duration);
            var f = elapsed / duration - loop;
            // Incremental plays as Restart here, whereas DOTween carries each finished loop's
            // change into the next loop.
            Apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f));
        }

        internal void Stop(bool complete)
        {
            if (killed) return;
            killed = true;
            if (!complete) return;
            if (!started) Begin();
            Apply(Evaluate(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1));
            onComplete?.Invoke();
        }

        internal static int KillTarget(object target, bool complete)
        {
            var n = 0;
            foreach (var t in running.ToArray())
                if (!t.killed && t.target == target) { t.Stop(complete); n++; }
            return n;
        }

        float Evaluate(float t) => Eased(ease == Ease.Unset ? Ease.OutQuad : ease, t);

        /// <summary>Families in enum order (In, Out, InOut each); Out and InOut are built from In.</summary>
        static float Eased(Ease e, float t)
        {
            // Linear, the Flash eases and the internal values all give the raw t here, whereas
            // DOTween gives the Flash eases their flashing curve.
            if (e < Ease.InSine || e > Ease.InOutBounce) return t;
            var family = (e - Ease.InSine) / 3;
            switch ((e - Ease.InSine) % 3)
            {
                case 0: return In(family, t);
                case 1: return 1 - In(family, 1 - t);
                default: return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
            }
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
                case 5: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1 - (float)Math.Sqrt(1 - t * t);
                case 7: return t == 0 || t == 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public abstract class Tweener : Tween { }

    public static class DOTween
    {
        public static Core.TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new Core.TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions>(null, getter, setter, endValue, duration,
                (a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t));

        public static Core.TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new Core.TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(null, getter, setter, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t.Stop(complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween of one value read through a getter and written through a setter.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> lerp;
        T1 startValue;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            Launch();
        }

        protected override void Begin() => startValue = getter();
        protected override void Apply(float t) => setter(lerp(startValue, endValue, t));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
}
