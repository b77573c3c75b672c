// Stand-in for the Unity engine's player loop (not a Unity API): one player's scenes, frames, coroutines and
// main-thread SynchronizationContext. The host registers the scene builders and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> Coroutines = new();
        static readonly Dictionary<string, Action> scenes = new();
        static readonly MainThread mainThread = new();
        static string pendingScene;

        public static Action<string> Log = Console.WriteLine;
        public static string Scene { get; private set; }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        internal static void LoadScene(string name)
        {
            if (scenes.ContainsKey(name)) pendingScene = name;
            else Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
        }

        internal static IEnumerable<T> Components<T>() => Objects.ToList().SelectMany(o => o.components).OfType<T>();

        internal static void Destroy(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform) Destroy(child.gameObject);
            gameObject.destroyed = gameObject.transform.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            Objects.Remove(gameObject);
            Coroutines.RemoveAll(c => ReferenceEquals(c.owner.gameObject, gameObject));
        }

        // One frame: a pending scene load, main-thread continuations, Start, Update, coroutines, then the
        // network messages that have reached this player.
        public static void Frame(float deltaTime) => Run(() =>
        {
            // Every frame lasts exactly the host's step, unlike Unity, where deltaTime follows
            // real time.
            Time.deltaTime = deltaTime;
            if (pendingScene != null)
            {
                Objects.ToList().ForEach(Destroy);
                Scene = pendingScene;
                pendingScene = null;
                scenes[Scene]();
                // Only enabled behaviours get Awake here, unlike Unity, which calls Awake even on
                // a disabled component of an active GameObject.
                Behaviours().ForEach(b => Call(b, "Awake"));
            }
            mainThread.Drain();
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Behaviours().ForEach(b => Call(b, "Update"));
            foreach (var coroutine in Coroutines.ToList())
            {
                if (Coroutines.Remove(coroutine)) Step(coroutine.owner, coroutine.routine);
            }
            Photon.Pun.PhotonNetwork.Dispatch();
        });

        // Runs an action as the engine runs script code: on the main-thread context, logging what it throws.
        public static void Run(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // Runs a coroutine on to its next yield and keeps it while it has more; any yielded value waits a frame.
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            // Whatever is yielded, the routine resumes in the next frame, unlike Unity, where
            // WaitForSeconds waits the given number of seconds.
            var entry = (owner, routine);
            Coroutines.Add(entry);
            bool more = false;
            Run(() => more = routine.MoveNext());
            if (!more) Coroutines.Remove(entry);
        }

        static List<MonoBehaviour> Behaviours() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        static void Call(MonoBehaviour behaviour, string method)
        {
            if (behaviour.destroyed) return;
            var info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (info != null) Run(() => info.Invoke(behaviour, null));
        }

        class MainThread : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback callback, object state)> queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    item.callback(item.state);
                }
            }
        }
    }
}
