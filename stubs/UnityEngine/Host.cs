// Stand-in for the Unity player's loop, not Unity: the host program registers scene builders and
// drives the frames (Start, Update, coroutines, tweens, scene loads), the pointer, the back key and
// the app's pause. Messages are found by name and sent only to active objects in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static string pendingScene;
        internal static double time;
        internal static int frameCount;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Takes a built object out of the scene, as a prefab file holds it: no messages, not shown.
        public static void Prefab(GameObject go) => roots.Remove(go);

        // Destroys what DontDestroyOnLoad did not keep, builds the scene, then wakes it.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.kept)
                    Object.Destroy(go);
            int first = roots.Count;
            scenes[name]();
            foreach (GameObject go in roots.GetRange(first, roots.Count - first))
                Activate(go);
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            // What a Start makes is started in the same frame.
            List<MonoBehaviour> fresh;
            while ((fresh = FindActive<MonoBehaviour>().FindAll(b => !b.started)).Count > 0)
                foreach (MonoBehaviour behaviour in fresh)
                    if (!behaviour.started && Live(behaviour))
                    {
                        behaviour.started = true;
                        if (Send(behaviour, "Start") is IEnumerator routine)
                            behaviour.StartCoroutine(routine);
                    }
            foreach (MonoBehaviour behaviour in FindActive<MonoBehaviour>())
                if (behaviour.started && Live(behaviour))
                    Send(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (!Live(coroutine.owner) || coroutine.frame != frameCount && coroutine.Ready() && !coroutine.Next())
                    coroutines.Remove(coroutine);
            DG.Tweening.DOTween.Step(deltaTime);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
            Input.mouseUp = Input.back = false;
        }

        public static void Press(Vector2 screenPoint) => Input.mousePosition = screenPoint;

        // Input.GetMouseButtonUp(0) is true in the next frame.
        public static void Release() => Input.mouseUp = true;

        // The back key is held during the next frame.
        public static void Back() => Input.back = true;

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour behaviour in FindActive<MonoBehaviour>())
                Send(behaviour, "OnApplicationPause", paused);
        }

        // Active components of the scene, in hierarchy order.
        public static List<T> FindActive<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, found);
            return found;
        }

        static void Collect<T>(GameObject go, List<T> found) where T : Component
        {
            if (!go.activeSelf)
                return;
            foreach (Component component in go.components)
                if (component is T t)
                    found.Add(t);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found);
        }

        // Clears the scene, time, input, tweens and PlayerPrefs between tests.
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
                Object.Destroy(go);
            coroutines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            pendingScene = null;
            time = 0;
            frameCount = 0;
            Input.mouseUp = Input.back = false;
            PlayerPrefs.DeleteAll();
        }

        internal static bool InScene(GameObject go) => roots.Contains(go.transform.root.gameObject);

        static bool Live(MonoBehaviour behaviour) => behaviour != null && behaviour.gameObject.activeInHierarchy && InScene(behaviour.gameObject);

        // Awake once and OnEnable on every active component below go.
        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf)
                return;
            foreach (Component component in go.components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if (!behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        Send(behaviour, "Awake");
                    }
                    Send(behaviour, "OnEnable");
                }
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        static object Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(behaviour, args);
        }

        // Runs the routine to its first yield; the frames go on with it while its owner is active.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, frame = frameCount };
            if (routine.MoveNext())
                coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;

        internal bool Ready() => routine.Current switch
        {
            WaitForSeconds wait => Host.time >= wait.until,
            WWW www => www.isDone,
            _ => true,
        };

        internal bool Next()
        {
            frame = Host.frameCount;
            return routine.MoveNext();
        }
    }

    public class WaitForSeconds
    {
        internal readonly double until;

        public WaitForSeconds(float seconds) => until = Host.time + seconds;
    }
}
