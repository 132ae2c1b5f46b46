using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evterel
{
    /// <summary>
    /// Runs actions after a delay of game time, without needing a MonoBehaviour of the caller.
    /// </summary>
    public static class CoroutineManager
    {
        public class Coroutine
        {
            public string ID;
            public float Delay;
            public Action Action;
            public float EndTime;

            public Coroutine(float delay, Action action)
            {
                Delay = delay;
                Action = action;
            }

            public Coroutine(string id, float delay, Action action) : this(delay, action)
            {
                ID = id;
            }
        }

        private class Ticker : MonoBehaviour
        {
            private void Update()
            {
                Tick();
            }
        }

        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static Ticker _ticker;

        public static void StartCoroutine(Coroutine coroutine)
        {
            // The ticker goes with its world; timers left from a world that is gone are dropped.
            if (!_ticker)
            {
                _coroutines.Clear();
                var go = new GameObject("CoroutineManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _ticker = go.AddComponent<Ticker>();
            }
            coroutine.EndTime = Time.time + coroutine.Delay;
            _coroutines.Add(coroutine);
        }

        public static void RemoveCoroutines(Predicate<Coroutine> match)
        {
            _coroutines.RemoveAll(match);
        }

        private static void Tick()
        {
            // Due ones are taken first, so actions may start or remove coroutines safely.
            var due = _coroutines.FindAll(x => Time.time >= x.EndTime);
            foreach (var coroutine in due)
            {
                if (_coroutines.Remove(coroutine))
                {
                    coroutine.Action();
                }
            }
        }
    }
}
