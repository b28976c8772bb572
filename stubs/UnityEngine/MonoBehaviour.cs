// Stand-in for the Unity engine's MonoBehaviour and coroutines (yield null, WaitForSeconds in game time, nested coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool _awoken;
        [NonSerialized]
        internal bool _started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // The engine refuses a coroutine on an inactive object. The routine runs at once up to
        // its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            object routine = EngineLoop.Invoke(this, methodName);
            return routine is IEnumerator ? StartCoroutine((IEnumerator)routine, methodName) : null;
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineLoop.Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, null);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _methodName;
        private readonly IEnumerator _routine;
        private object _waitFor;
        private float _resumeTime;
        private int _stepFrame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
        }

        // A coroutine goes on at most once a frame, when what it waits for is over (a WWW is
        // over at once).
        internal bool IsReady()
        {
            if (_done || _stepFrame == Time.frameCount)
            {
                return false;
            }
            if (_waitFor is WaitForSeconds)
            {
                return Time.time + 1e-4f >= _resumeTime;
            }
            return !(_waitFor is Coroutine) || ((Coroutine)_waitFor)._done;
        }

        internal void Step()
        {
            _stepFrame = Time.frameCount;
            try
            {
                if (!_routine.MoveNext())
                {
                    Finish();
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish();
                return;
            }
            _waitFor = _routine.Current is IEnumerator ? _owner.StartCoroutine((IEnumerator)_routine.Current) : _routine.Current;
            if (_waitFor is WaitForSeconds)
            {
                _resumeTime = Time.time + ((WaitForSeconds)_waitFor)._seconds;
            }
            if (_waitFor is Coroutine && ((Coroutine)_waitFor)._done)
            {
                Step();
            }
        }

        // A coroutine waiting on this one goes on at once, as in the engine.
        private void Finish()
        {
            _done = true;
            foreach (Coroutine c in EngineLoop.Coroutines.ToArray())
            {
                if (c._waitFor == this && !c._done)
                {
                    c.Step();
                }
            }
        }

        internal void Stop()
        {
            _done = true;
        }
    }
}
