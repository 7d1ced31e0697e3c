// Stand-in for what the Unity engine does on its own: the scene, the messages it calls by name, the frame loop, coroutines, Invoke timers, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        /// <summary>
        /// This is always the same as time here; in Unity it restarts from zero when a scene is
        /// loaded.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until = float.NaN;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public static class Host
    {
        private class Timer { public MonoBehaviour target; public string method; public float at; public float repeat; }

        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Behaviour> started = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Called inside each fixed step after FixedUpdate, as a physics engine steps (AGX registers here).</summary>
        public static event Action PhysicsStep;
        /// <summary>Called by Clear, so that stand-ins with static state start anew.</summary>
        public static event Action Cleared;
        /// <summary>Called at the end of each frame, as input devices end their "pressed this frame" state.</summary>
        public static event Action FrameEnded;

        public static string ActiveSceneName { get; set; } = "SampleScene";
        public static IEnumerable<GameObject> Scene { get { return scene.Where(g => !g.destroyed); } }

        /// <summary>Destroys every object and resets the time, as loading an empty scene would.</summary>
        public static void Clear()
        {
            foreach (var go in scene.ToList()) DestroyNow(go);
            scene.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroys.Clear(); started.Clear();
            Time.time = 0; Time.fixedTime = 0; Time.deltaTime = 0; Time.unscaledDeltaTime = 0; Time.frameCount = 0; Time.fixedDeltaTime = 0.02f;
            fixedAccumulator = 0;
            Input.Clear();
            Gizmos.Drawings.Clear();
            Graphics.Drawings.Clear();
            ActiveSceneName = "SampleScene";
            Cleared?.Invoke();
        }

        internal static void Register(GameObject go) { scene.Add(go); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => c != null && type.IsInstanceOfType(c)).Cast<Object>();
        }

        internal static void Added(Component component)
        {
            if (component.gameObject.activeInHierarchy && component is Behaviour b) Wake(b);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var b in go.transform.GetComponentsInChildren<Behaviour>(true).Where(x => x.gameObject.activeInHierarchy))
            {
                if (!b.awoken) Wake(b);
                else if (b.enabled) Send(b, "OnEnable");
            }
        }

        private static void Wake(Behaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>Calls a message by name (public or not, declared in the class or a base class), as Unity does.</summary>
        public static void Send(object target, string message)
        {
            var method = Find(target.GetType(), message);
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Calls a message that takes one argument (OnTriggerEnter(Collider) ...), as Unity does when it happens.</summary>
        public static void Send(object target, string message, object argument)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { argument.GetType() }, null)
                    ?? t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument));
                if (method == null) continue;
                try { method.Invoke(target, new[] { argument }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        /// <summary>
        /// Two colliders start or stop touching as triggers: the behaviours of each one's GameObject, and of the GameObject
        /// of the rigidbody it belongs to, get the message with the other collider.
        /// </summary>
        public static void Trigger(string message, Collider a, Collider b)
        {
            foreach (var behaviour in Receivers(a)) Send(behaviour, message, b);
            foreach (var behaviour in Receivers(b)) Send(behaviour, message, a);
        }

        /// <summary>Two colliders collide or part: the same receivers get the message with a Collision of the other.</summary>
        public static void Collide(string message, Collider a, Collider b)
        {
            foreach (var behaviour in Receivers(a)) Send(behaviour, message, new Collision { collider = b });
            foreach (var behaviour in Receivers(b)) Send(behaviour, message, new Collision { collider = a });
        }

        private static IEnumerable<MonoBehaviour> Receivers(Collider collider)
        {
            var body = collider.GetComponentInParent<Rigidbody>();
            var own = collider.GetComponents<MonoBehaviour>();
            return body == null || body.gameObject == collider.gameObject ? own : own.Concat(body.GetComponents<MonoBehaviour>());
        }

        internal static object Call(object target, string method)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) return found.Invoke(target, null);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        private static MethodInfo Find(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messageCache[(type, message)] = found;
            return found;
        }

        private static List<Behaviour> Live()
        {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>().ToList()).Where(b => b.isActiveAndEnabled).ToList();
        }

        private static float fixedAccumulator;

        /// <summary>Steps one frame of fixedDeltaTime: Start where due, one fixed step, then the frame's messages.</summary>
        public static void Step() { Frame(Time.fixedDeltaTime); }

        /// <summary>
        /// Steps one frame that lasts frameTime: Start where due, as many fixed steps (FixedUpdate, physics) as fit, Update,
        /// coroutines, Invoke timers, LateUpdate, deferred Destroy.
        /// </summary>
        public static void Frame(float frameTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            RunStarts();
            Time.deltaTime = Time.unscaledDeltaTime = Time.fixedDeltaTime;
            // The fixed steps in one frame have no cap here, unlike Unity, which limits them
            // through Time.maximumDeltaTime, so one long frame runs every step that fits.
            for (fixedAccumulator += frameTime; fixedAccumulator >= Time.fixedDeltaTime - 1e-6f; fixedAccumulator -= Time.fixedDeltaTime)
            {
                // Time.time is not switched to fixedTime during these steps, so FixedUpdate reads
                // the previous frame's time, where Unity returns fixedTime inside FixedUpdate.
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var b in Live()) if (b.isActiveAndEnabled) Send(b, "FixedUpdate");
                PhysicsStep?.Invoke();
                AdvanceCoroutines(w => w is WaitForFixedUpdate);
            }
            Time.deltaTime = Time.unscaledDeltaTime = frameTime;
            Time.time += frameTime;
            RunStarts();
            foreach (var b in Live()) if (b.isActiveAndEnabled) Send(b, "Update");
            AdvanceCoroutines(w => w == null || (w is WaitForSeconds s && Time.time >= s.until) || (w is Coroutine c && c.done));
            foreach (var t in timers.Where(t => Time.time >= t.at - 1e-5f).ToList())
            {
                if (t.target == null) { timers.Remove(t); continue; }
                if (t.repeat > 0) t.at += t.repeat; else timers.Remove(t);
                Send(t.target, t.method);
            }
            foreach (var b in Live()) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            AdvanceCoroutines(w => w is WaitForEndOfFrame);
            foreach (var d in pendingDestroys.Where(p => Time.time >= p.Value - 1e-5f).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
            FrameEnded?.Invoke();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        private static void RunStarts()
        {
            foreach (var b in Live().Where(b => !started.Contains(b)))
            {
                started.Add(b);
                Send(b, "Start");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) { StopCoroutine(coroutines.FirstOrDefault(c => c.owner == owner && c.stack.LastOrDefault() == routine)); }
        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var co in coroutines.Where(c => c.owner == owner).ToList()) StopCoroutine(co); }

        private static void AdvanceCoroutines(Func<object, bool> ready)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { StopCoroutine(co); continue; }
                if (ready(co.waitingOn)) Resume(co);
            }
        }

        private static void Resume(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                // An exception thrown by a coroutine's MoveNext is not caught here and leaves
                // Frame or StartCoroutine, where Unity logs it and ends only that coroutine.
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                var current = top.Current;
                if (current is WaitForSeconds s) s.until = Time.time + s.seconds;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = current;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            timers.Add(new Timer { target = target, method = method, at = Time.time + delay, repeat = repeat });
        }

        /// <summary>Instantiate: copies a GameObject (or a component's GameObject) with its children and components; the
        /// copy's fields that point into the original point into the copy.</summary>
        internal static Object Clone(Object original)
        {
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList()) CopyFields(pair.Key, pair.Value, map);
            copy.SetActive(source.activeSelf);
            return original is Component ? map[original] : copy;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { layer = source.layer, tag = source.tag };
            copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Skip(1)) map[component] = copy.AddComponent(component.GetType());
            foreach (var child in source.transform.children.ToList())
            {
                var childCopy = CloneTree(child.gameObject, copy.transform, map);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }

        // Copies the serialized fields (public, or marked SerializeField), remapping references into the copy
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false)) continue;
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    // Public fields of types Unity does not serialize, such as a Dictionary, are
                    // copied here too, as the same reference, where Unity leaves the copy's own
                    // initial value.
                    field.SetValue(to, Remap(field.GetValue(from), map));
                }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            var type = value?.GetType();
            if (type != null && type.IsClass && type.IsSerializable && type.Namespace?.StartsWith("System") != true)
            {
                // A plain [Serializable] class is serialized by value: the copy gets its own, with its references remapped
                var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                // Every field of the nested object is copied, private ones included, and a null
                // field stays null; Unity copies only serialized fields and gives a new instance
                // in place of null.
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) field.SetValue(copy, Remap(field.GetValue(value), map));
                return copy;
            }
            return value;
        }

        internal static void DestroyLater(Object obj, float delay = 0f) { pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList().Skip(1).Reverse()) DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                scene.Remove(go);
                return;
            }
            // Destroying a Transform destroys its whole GameObject here, where Unity refuses and
            // logs an error asking for the GameObject to be destroyed instead.
            if (obj is Transform t) { DestroyNow(t.gameObject); return; }
            if (obj is Behaviour b && b.isActiveAndEnabled && b.awoken) Send(b, "OnDisable");
            if (obj is Component comp && (!(obj is Behaviour beh) || beh.awoken)) Send(comp, "OnDestroy");
            if (obj is ScriptableObject) Send(obj, "OnDestroy");
            obj.destroyed = true;
            if (obj is Component removed) removed.gameObject.components.Remove(removed);
            coroutines.RemoveAll(c => ReferenceEquals(c.owner, obj));
            timers.RemoveAll(x => ReferenceEquals(x.target, obj));
            started.Remove(obj as Behaviour);
        }
    }
}
