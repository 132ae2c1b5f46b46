// Stand-in for the Unity engine's player loop (outside code, not the real engine). The host (the example program or a
// test) resets the world and advances it one frame at a time; Unity itself has no such API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> AllObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static bool InEndOfFrame;

        /// <summary>A prefab: an asset object whose behaviours never run; Instantiate makes live copies of it.</summary>
        public static GameObject NewPrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name) { _isAsset = parent == null };
            go.transform.SetParentLocal(parent);
            return go;
        }

        /// <summary>Destroys every object and restarts time, input, resources and the layer matrix.</summary>
        public static void Reset()
        {
            foreach (var go in AllObjects.ToList())
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            AllObjects.Clear();
            PendingDestroys.Clear();
            Resources.Clear();
            Physics2D.Reset();
            Input.SetKey(KeyCode.Mouse0, false);
            Time._time = 0;
            Time._realTime = 0;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Time.deltaTime = 0;
        }

        /// <summary>One frame of dt real seconds: physics, Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time._time += Time.deltaTime;
            Time._realTime += dt;

            if (Time.deltaTime > 0)
            {
                Physics2D.Step();
            }
            foreach (var mb in Behaviours(b => b.enabled && !b._started))
            {
                mb._started = true;
                Send(mb, "Start");
            }
            // FixedUpdate, OnEnable and OnDisable are never sent here, while Unity sends them.
            foreach (var mb in Behaviours(b => b.enabled && b._started)) Send(mb, "Update");
            foreach (var mb in Behaviours(b => b._invokes.Count > 0))
            {
                foreach (var invoke in mb._invokes.Where(i => i.Key <= Time.time).ToList())
                {
                    mb._invokes.Remove(invoke);
                    if (!mb._destroyed) Send(mb, invoke.Value);
                }
            }
            RunCoroutines(false);
            foreach (var mb in Behaviours(b => b.enabled && b._started)) Send(mb, "LateUpdate");
            InEndOfFrame = true;
            RunCoroutines(true);
            InEndOfFrame = false;
            for (int guard = 0; guard < 10; guard++)
            {
                var due = PendingDestroys.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                foreach (var p in due)
                {
                    PendingDestroys.Remove(p);
                    DestroyNow(p.Key);
                }
            }
        }

        private static List<MonoBehaviour> Behaviours(Func<MonoBehaviour, bool> filter)
        {
            return AllObjects.Where(go => go.IsLive).SelectMany(go => go._components.OfType<MonoBehaviour>())
                .Where(b => !b._destroyed && filter(b)).ToList();
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in Behaviours(b => b._coroutines.Count > 0))
            {
                foreach (var c in mb._coroutines.ToList())
                {
                    if (!mb._destroyed && mb._coroutines.Contains(c) && c.AtEndOfFrame == endOfFrame
                        && Time.frameCount >= c.ResumeFrame && Time.time >= c.ResumeTime)
                    {
                        mb.Advance(c);
                    }
                }
            }
        }

        /// <summary>Calls a message method by name; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Send(MonoBehaviour mb, string message, object arg = null)
        {
            var m = Serialization.FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
            if (m == null) return;
            try
            {
                m.Invoke(mb, arg == null ? null : new[] { arg });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToList()) DestroyComponent(c);
                go._destroyed = true;
                go.transform.SetParentLocal(null);
                AllObjects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject._components.Remove(c);
            }
            else
            {
                // A Transform is only marked destroyed and its GameObject stays; Unity refuses to
                // destroy a Transform and logs an error.
                obj._destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb._coroutines.Clear();
                mb._invokes.Clear();
                if (mb._awoken) Send(mb, "OnDestroy");
            }
        }
    }
}
