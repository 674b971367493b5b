// Stand-in for UnityEngine's coroutine wait (WaitForSecondsRealtime) and the routine runner behind it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < waitUntil) return true;
                waitUntil = -1f;
                return false;
            }
        }
    }

    // A running routine: a stack of IEnumerators (nested ones run to their end before the outer one goes on).
    internal sealed class Coroutine
    {
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal void Stop()
        {
            stack.Clear();
            done = true;
        }

        internal void Advance()
        {
            if (done) return;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    object current = top.Current;
                    if (current is IEnumerator nested && !(top is CustomYieldInstruction))
                    {
                        stack.Push(nested);
                        continue;
                    }
                    // Any other yielded value, null or a number included, resumes at the next
                    // frame's Advance, so Unity waits such as WaitForEndOfFrame or
                    // WaitForFixedUpdate get no special timing here.
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                stack.Clear();
            }
            done = true;
        }
    }
}
