// Stand-in for the Unity engine's frame loop: the start calls RunFrame for each frame of a given
// length. A frame runs Start for new behaviours, then Update, then due Invokes, then coroutines.
// Awake and OnEnable run when an object becomes active in a loaded scene, OnDisable when it stops.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool loaded;
        static int frame;

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        /// <summary>
        /// Wakes the scene built so far: Awake for every active behaviour, then OnEnable.
        /// </summary>
        public static void Load()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            foreach (Behaviour behaviour in Behaviours().Where(b => b.gameObject.activeInHierarchy))
            {
                Wake(behaviour);
            }
            // Every woken behaviour gets Awake before any of them gets OnEnable here, unlike
            // Unity, which calls OnEnable on each script right after that script's own Awake.
            foreach (Behaviour behaviour in Behaviours())
            {
                Refresh(behaviour);
            }
        }

        public static void RunFrame(float deltaTime)
        {
            Load();
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;

            List<Behaviour> pending;
            while ((pending = Behaviours().Where(b => b.live && !b.started).ToList()).Count > 0)
            {
                foreach (Behaviour behaviour in pending)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in Behaviours())
            {
                if (behaviour.live && behaviour.started)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Invocation invocation in invocations.ToList())
            {
                if (invocation.at <= Time.time + 1e-4f && invocation.owner.gameObject.activeInHierarchy && invocations.Contains(invocation))
                {
                    if (invocation.repeat > 0)
                    {
                        invocation.at += invocation.repeat;
                    }
                    else
                    {
                        invocations.Remove(invocation);
                    }
                    Call(invocation.owner, invocation.method);
                }
            }
            foreach (Coroutine routine in routines.ToList())
            {
                if (!routine.done && routine.startedFrame != frame && routine.resumeAt <= Time.time + 1e-4f && (routine.until == null || routine.until()))
                {
                    Step(routine);
                }
            }
            routines.RemoveAll(r => r.done);
            Input.touches.Clear();
        }

        /// <summary>
        /// Destroys every object of the scene and starts the clock again, for a new scene.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in objects.ToList())
            {
                if (gameObject.transform.parent == null)
                {
                    Object.Destroy(gameObject);
                }
            }
            objects.Clear();
            routines.Clear();
            invocations.Clear();
            loaded = false;
            Time.time = 0;
            Time.timeSinceLevelLoad = 0;
        }

        static List<Behaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<Behaviour>()).ToList();
        }

        internal static void Refresh(GameObject gameObject)
        {
            foreach (GameObject item in gameObject.Tree().ToList())
            {
                foreach (Behaviour behaviour in item.components.OfType<Behaviour>().ToList())
                {
                    Refresh(behaviour);
                }
            }
        }

        internal static void Refresh(Behaviour behaviour)
        {
            if (!loaded || behaviour.destroyed)
            {
                return;
            }
            bool active = behaviour.gameObject.activeInHierarchy;
            if (active)
            {
                Wake(behaviour);
            }
            else
            {
                routines.ForEach(r => r.done |= r.owner == behaviour);
            }
            if (active && behaviour.enabled && !behaviour.live)
            {
                behaviour.live = true;
                Call(behaviour, "OnEnable");
            }
            else if (!(active && behaviour.enabled) && behaviour.live)
            {
                behaviour.live = false;
                Call(behaviour, "OnDisable");
            }
        }

        static void Wake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        internal static void Destroy(Component component)
        {
            if (component is Behaviour behaviour)
            {
                if (behaviour.live)
                {
                    behaviour.live = false;
                    Call(behaviour, "OnDisable");
                }
                if (behaviour.awoken)
                {
                    Call(behaviour, "OnDestroy");
                }
                routines.ForEach(r => r.done |= r.owner == behaviour);
                invocations.RemoveAll(i => i.owner == behaviour);
            }
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, startedFrame = frame };
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            coroutine.until = null;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutine.done = true;
                return;
            }
            // In this stub a coroutine that yields a Coroutine or an IEnumerator just resumes on
            // the next frame, unlike Unity, which waits until that inner coroutine has finished; a
            // null yield resumes on the next frame, as in Unity.
            switch (coroutine.routine.Current)
            {
                case WaitForSeconds wait:
                    coroutine.resumeAt = Time.time + wait.seconds;
                    break;
                case WaitUntil wait:
                    coroutine.until = wait.predicate;
                    break;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (!methods.TryGetValue((type, name, parameters), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[(type, name, parameters)] = found;
            }
            return found;
        }

        static void Call(Behaviour behaviour, string name)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name, 0);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
