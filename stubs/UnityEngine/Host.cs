// Plain stand-in for the Unity engine: the player loop. The host program (or a test) registers the
// scenes by name, loads one, steps frames and forwards input; the engine sends the life-cycle
// messages (OnDrawGizmos too, as the editor with gizmos on) to the non-public methods of those
// names, runs coroutines, moves rigidbodies and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeTime;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Host
    {
        /// <summary>The time of one frame; 30 frames a second.</summary>
        public static float FrameTime = 1f / 30f;

        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly HashSet<string> guiClicks = new HashSet<string>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static float fixedAccumulator;
        internal static bool inFixedUpdate;

        /// <summary>Drops every object and returns the engine to its first state.</summary>
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray()) MarkDestroyed(t.owner);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); guiClicks.Clear();
            pendingScene = null; pendingOperation = null; fixedAccumulator = 0;
            Time.ResetClock();
            Input.acceleration = Vector3.zero;
            Application.loadedLevelName = "";
            PlayerPrefs.Forget();
            Gizmos.drawn.Clear();
            GUI.drawn.Clear();
        }

        /// <summary>Registers the code that builds a scene, as the build settings list a scene.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not in the build settings.");
            pendingScene = name; pendingOperation = op;
        }

        /// <summary>Loads a scene at once: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not in the build settings.");
            foreach (Transform t in roots.ToArray())
            {
                if (!t.owner.keptOnLoad) DestroyNow(t.owner);
            }
            Application.loadedLevelName = name;
            scenes[name]();
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepFrame();
        }

        /// <summary>Steps frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            Step(Math.Max(1, (int)Math.Round(seconds / FrameTime)));
        }

        /// <summary>Steps frames until the condition holds, giving network replies real time to arrive.</summary>
        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(realSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                StepFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>What the player does when the application quits: OnApplicationQuit to the scripts, then PlayerPrefs written.</summary>
        public static void Quit()
        {
            SendAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>A click on the OnGUI button of that label in the next frame.</summary>
        public static void ClickGUI(string label) { guiClicks.Add(label); }

        internal static bool TakeGUIClick(string label) { return guiClicks.Remove(label); }

        static void StepFrame()
        {
            RunStarts();
            float dt = FrameTime * Time.timeScale;
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedUpdate = true;
                SendAll("FixedUpdate");
                Rigidbody.StepAll(Time.fixedDeltaTime);
                inFixedUpdate = false;
                ResumeCoroutines(true);
            }
            Time.Advance(dt);
            RunStarts();
            SendAll("Update");
            ResumeCoroutines(false);
            SendAll("LateUpdate");
            Gizmos.drawn.Clear();
            SendAll("OnDrawGizmos");
            GUI.drawn.Clear();
            SendAll("OnGUI");
            guiClicks.Clear();
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].Key <= Time.time)
                {
                    Object o = destroyQueue[i].Value;
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(o);
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene; AsyncOperation op = pendingOperation;
                pendingScene = null; pendingOperation = null;
                LoadScene(name);
                if (op != null) { op.progress = 1f; op.isDone = true; }
            }
        }

        static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        static void SendAll(string message)
        {
            MonoBehaviour[] list = behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, message);
            }
        }

        /// <summary>Sends a life-cycle message to the non-public method of that name, if the script has one.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            string key = mb.GetType().FullName + ":" + message;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                // A public method with a message name is cached as null and so is never called.
                // Unity sends Start, Update and the other life-cycle messages to such methods
                // whatever their access.
                if (method != null && method.IsPublic) method = null;
                messages[key] = method;
            }
            if (method != null) Invoke(method, mb, null);
        }

        internal static void Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // The handler's own exception is rethrown with its original stack trace, so an
                // exception in Update or any other message stops the frame and reaches the caller
                // of Step. Unity logs such an exception and goes on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Track(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelfFlag) Activate(child.owner);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled) Send(mb, "OnDisable");
                    StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.activeSelfFlag) Deactivate(child.owner);
            }
        }

        internal static void AddRoot(Transform t) { if (!roots.Contains(t)) roots.Add(t); }
        internal static void RemoveRoot(Transform t) { roots.Remove(t); }

        /// <summary>Every live object, roots first, then their children.</summary>
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (Transform root in roots.ToArray())
            {
                foreach (GameObject go in Walk(root)) yield return go;
            }
        }

        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (t.destroyed) yield break;
            yield return t.owner;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (GameObject go in Walk(child)) yield return go;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Transform t = go.transform;
                if (t.parentTransform != null) t.parentTransform.children.Remove(t);
                else roots.Remove(t);
                SendDestroy(go);
                MarkDestroyed(go);
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // to destroy a Transform, logs an error and leaves the object in place.
                DestroyNow(tr.owner);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    StopCoroutines(mb, x => true);
                    Send(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as MonoBehaviour);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
            }
            foreach (Transform child in go.transform.children.ToArray()) SendDestroy(child.owner);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); StopCoroutines(mb, x => true); }
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.owner);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && which(co)) { co.done = true; coroutines.Remove(co); }
            }
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool afterFixedStep)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                object w = co.waiting;
                bool ready;
                if (w is WaitForFixedUpdate) ready = afterFixedStep;
                else if (afterFixedStep) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.resumeTime - 1e-5f;
                else if (w is AsyncOperation op) ready = op.isDone;
                else if (w is CustomYieldInstruction cy) ready = !cy.keepWaiting;
                else if (w is Coroutine other) ready = other.done;
                else ready = true;
                if (ready) Advance(co);
            }
        }
    }
}
