// Stand-in for the engine's player loop: steps frames, sends Start/Update/LateUpdate, runs coroutines and applies Destroy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();

        public static void Step(float dt = 1f / 60f)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            // Real time advances by exactly dt per step, so realtime waits follow this stepped
            // clock rather than the wall clock as in Unity.
            Time.realtimeSinceStartup += dt;
            Time.frameCount++;

            behaviours.RemoveAll(b => b.destroyed);
            var snapshot = new List<MonoBehaviour>(behaviours);
            foreach (MonoBehaviour b in snapshot)
            {
                if (b.started || !Runs(b)) continue;
                b.started = true;
                Messages.Send(b, "Start");
            }
            // Physics runs once per step with the frame's dt, and no FixedUpdate is sent, while
            // Unity steps physics in fixed increments, zero or more times per frame.
            Rigidbody2D.Simulate(dt);
            foreach (MonoBehaviour b in snapshot)
                if (b.started && Runs(b)) Messages.Send(b, "Update");
            foreach (Coroutine c in new List<Coroutine>(routines))
            {
                c.Advance();
                if (c.done) routines.Remove(c);
            }
            foreach (MonoBehaviour b in snapshot)
                if (b.started && Runs(b)) Messages.Send(b, "LateUpdate");

            var due = doomed.FindAll(d => d.Value <= Time.time);
            doomed.RemoveAll(d => d.Value <= Time.time);
            foreach (var d in due) Object.DestroyImmediate(d.Key);
        }

        public static void Run(int frames, float dt = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(dt);
        }

        public static void RunSeconds(float seconds, float dt = 1f / 60f)
        {
            Run((int)Math.Ceiling(seconds / dt - 0.001f), dt);
        }

        public static void RunToEnd(IEnumerator routine, float dt = 1f / 60f, float maxSeconds = 600f)
        {
            Coroutine c = Start(routine);
            for (float t = 0f; !c.done; t += dt)
            {
                if (t >= maxSeconds)
                {
                    c.Stop();
                    routines.Remove(c);
                    throw new TimeoutException("Coroutine still running after " + maxSeconds + " s");
                }
                Step(dt);
            }
        }

        public static void ClearScene()
        {
            foreach (GameObject go in GameObject.All())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) Object.DestroyImmediate(go);
            doomed.RemoveAll(d => d.Key == null);
        }

        private static Coroutine Start(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            c.Advance();
            if (!c.done) routines.Add(c);
            return c;
        }

        internal static void Register(MonoBehaviour b) { behaviours.Add(b); }

        internal static void ScheduleDestroy(Object obj, float when) { doomed.Add(new KeyValuePair<Object, float>(obj, when)); }

        private static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }
    }
}
