// A stand-in for the Unity engine, written for this project: the host's frame loop. One Step is
// one frame of 0.02 s: Start where due, FixedUpdate, the physics step with its contact messages,
// Update, due Invoke calls, LateUpdate, then the destroys and a scene load asked for in the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Timer> timers = new List<Timer>();
        internal static double time;
        static Dictionary<(Type, string, bool), (MethodInfo, bool)> methods = new Dictionary<(Type, string, bool), (MethodInfo, bool)>();

        internal class Timer
        {
            public Component owner;
            public string name;
            public double due;
            public float repeat;
            public Action action;
        }

        /// <summary>
        /// Takes the object and its children out of the scene: a prefab is never updated or found,
        /// only cloned.
        /// </summary>
        public static GameObject Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform)
            {
                Prefab(child.gameObject);
            }
            return prefab;
        }

        /// <summary>
        /// Empties the scene and the engine's clocks, input and settings; static fields of the
        /// game's scripts live on, as in Unity.
        /// </summary>
        public static void Reset()
        {
            Clear();
            time = 0;
            Time.timeScale = 1;
            Random.generator = new System.Random(0);
            Input.Hold();
            Input.Hold();
            Input.mouseMove = 0;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Application.quitRequested = false;
            SceneManager.loadedScene = null;
            SceneManager.scenes.Clear();
        }

        static void Clear()
        {
            foreach (GameObject o in objects)
            {
                Kill(o);
            }
            objects.Clear();
            destroyQueue.Clear();
            timers.Clear();
            Physics.contacts.Clear();
            SceneManager.pending = null;
        }

        /// <summary>
        /// Each frame runs FixedUpdate and the physics step exactly once, or not at all while
        /// timeScale is 0. Unity runs FixedUpdate on its own fixed timestep, which can be zero or
        /// several times per frame.
        /// </summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                time += Time.deltaTime;
                StartAll();
                if (Time.timeScale > 0)
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.deltaTime);
                    StartAll();
                }
                Broadcast("Update");
                foreach (Timer t in timers.Where(t => time + 1e-5 >= t.due).ToList())
                {
                    if (!timers.Contains(t))
                    {
                        continue;
                    }
                    if (t.repeat < 0)
                    {
                        timers.Remove(t);
                    }
                    else
                    {
                        t.due += t.repeat;
                    }
                    t.action();
                }
                StartAll();
                Broadcast("LateUpdate");
                EndFrame();
                Input.Hold(Input.held.ToArray());
            }
        }

        internal static void Schedule(Component owner, string name, float delay, float repeat, Action action = null)
        {
            var mb = owner as MonoBehaviour;
            timers.Add(new Timer { owner = owner, name = name, due = time + delay, repeat = repeat, action = action ?? (() => Call(mb, name, null)) });
        }

        static IEnumerable<MonoBehaviour> Live(bool started) => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.started == started && !b.destroyed).ToList();

        static void StartAll()
        {
            for (var due = Live(false); due.Any(); due = Live(false))
            {
                foreach (MonoBehaviour b in due)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
        }

        static void Broadcast(string method)
        {
            foreach (MonoBehaviour b in Live(true))
            {
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, method, null);
                }
            }
        }

        /// <summary>
        /// Calls the method by name on each MonoBehaviour of the object (only enabled ones unless
        /// told otherwise); tells whether any had it.
        /// </summary>
        internal static bool Send(GameObject target, string method, object argument, bool disabledToo = false)
        {
            bool found = false;
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
            {
                if ((b.enabled || disabledToo) && !b.destroyed)
                {
                    found |= Call(b, method, argument);
                }
            }
            return found;
        }

        static bool Call(MonoBehaviour target, string method, object argument)
        {
            var key = (target.GetType(), method, argument != null);
            if (!methods.TryGetValue(key, out var found))
            {
                var all = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == method && x.GetParameters().Length <= 1);
                MethodInfo best = all.OrderBy(x => x.GetParameters().Length == (argument != null ? 1 : 0) ? 0 : 1).FirstOrDefault();
                found = methods[key] = (best, best?.GetParameters().Length == 1);
            }
            (MethodInfo m, bool takesArgument) = found;
            if (m == null)
            {
                return false;
            }
            try
            {
                m.Invoke(target, takesArgument ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message} ({target.GetType().Name}.{method})");
            }
            return true;
        }

        static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in queue)
                {
                    if (o is Component c)
                    {
                        c.destroyed = true;
                        c.gameObject.components.Remove(c);
                        timers.RemoveAll(t => t.owner == (object)c);
                    }
                    else if (o is GameObject g)
                    {
                        g.transform.parent?.children.Remove(g.transform);
                        Kill(g);
                    }
                }
                objects.RemoveAll(g => g.destroyed);
            }
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                Clear();
                SceneManager.loadedScene = scene;
                if (SceneManager.scenes.TryGetValue(scene, out Action build))
                {
                    build();
                }
            }
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            timers.RemoveAll(t => t.owner.gameObject == (object)g);
            foreach (Transform child in g.transform)
            {
                Kill(child.gameObject);
            }
        }
    }
}
