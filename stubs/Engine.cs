// Stand-in for the Unity engine's player loop: the scene's objects, one frame step with a fixed
// time step (Start, FixedUpdate, Update, then the coroutines that are due) and scene loading, for the
// host program to drive. The engine itself is not rebuilt.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(System.Type, string), MethodInfo> messages = new Dictionary<(System.Type, string), MethodInfo>();
        private static long frame;
        private static double time;

        private class Routine
        {
            public Component owner;
            public IEnumerator body;
            public object wait;
            public long yieldedInFrame;
            public double resumeAt;
            public bool done;
        }

        /// <summary>True while no behaviour's coroutine is waiting and no scene is about to load.</summary>
        public static bool Idle => !routines.Any(r => !r.done && r.owner is MonoBehaviour) && !SceneManager.IsLoadPending;

        /// <summary>One frame: a scene asked for is loaded first, then Start, FixedUpdate and Update run.</summary>
        public static void Step()
        {
            frame++;
            time += FrameTime;
            Time.deltaTime = FrameTime;
            Input.NextFrame();
            SceneManager.LoadPending();
            SendToAll(null);
            SendToAll("FixedUpdate");
            Resume(r => r.wait is WaitForFixedUpdate);
            SendToAll("Update");
            Resume(r => r.wait == null && r.yieldedInFrame < frame || r.wait is WaitForSeconds && time + 1e-5 >= r.resumeAt);
        }

        /// <summary>Drops the scene's objects and coroutines; the objects made next form the new scene.</summary>
        internal static void Clear()
        {
            objects.Clear();
            routines.Clear();
        }

        /// <summary>Every Awake of the freshly made scene, before any Start.</summary>
        internal static void AwakeAll() => SendToAll("Awake", false);

        internal static void StartCoroutine(Component owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.gameObject.name + "' is inactive!");
                return;
            }
            Routine routine = new Routine { owner = owner, body = body };
            Advance(routine);
            if (!routine.done && owner.gameObject.activeInHierarchy) routines.Add(routine);
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Routine r in routines.Where(r => !r.owner.gameObject.activeInHierarchy)) r.done = true;
        }

        private static void Advance(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routine.done = true;
                return;
            }
            routine.wait = routine.body.Current;
            routine.yieldedInFrame = frame;
            if (routine.wait is WaitForSeconds w) routine.resumeAt = time + w.seconds;
        }

        /// <summary>
        /// Due coroutines resume in the order they first yielded, as in Unity: a coroutine started by
        /// another before that one's first yield comes first.
        /// </summary>
        private static void Resume(System.Func<Routine, bool> due)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!r.done && due(r)) Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        /// <summary>Calls the message on every active behaviour, Start first where it has not run yet.</summary>
        private static void SendToAll(string message, bool start = true)
        {
            foreach (MonoBehaviour b in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray())
            {
                if (!b.gameObject.activeInHierarchy) continue;
                if (start && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
                if (message != null) Send(b, message);
            }
        }

        /// <summary>Messages are private methods, found on the class or any class it derives from.</summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            System.Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (System.Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
