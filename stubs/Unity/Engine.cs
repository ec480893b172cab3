// Stand-in for the Unity engine's player loop: lifecycle messages, coroutines, Invoke, deferred Destroy,
// Instantiate, and the frame that the host program and the tests drive (not engine API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        // Exceptions thrown by the game's scripts; the engine logs them and goes on.
        public static readonly List<Exception> errors = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Frame()
        {
            Input.BeginFrame();
            Time.frameCount++;
            // Every frame advances time by exactly FrameTime scaled by timeScale, whereas Unity
            // measures the real time between frames for deltaTime.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                // Only Start and Update reach scripts in a frame; Unity also sends FixedUpdate and
                // LateUpdate, which scripts never receive here.
                if (b.started && Live(b)) Send(b, "Update");
            }
            Resume(false);
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target) Send(call.target, call.method);
            }
            foreach (Action action in later.ToList())
            {
                later.Remove(action);
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            Resume(true);
            FlushDestroyed();
            Input.EndFrame();
        }

        public static void Advance(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f; t += FrameTime) Frame();
        }

        // Destroys every object and clears the registries, so that a fresh scene can be loaded.
        public static void Unload()
        {
            // Objects are dropped without OnDisable or OnDestroy, both of which Unity sends to
            // scripts when a scene unloads.
            foreach (GameObject go in objects.ToList()) MarkDestroyed(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            later.Clear();
            errors.Clear();
            FastPoolManager.Clear();
            // Unity keeps timeScale across scene loads; here every unload puts it back to 1.
            Time.timeScale = 1;
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static Object Find(Type type)
        {
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy && go.GetComponent(type) is Object found) return found;
            }
            return null;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(Declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            }
            return methods[(type, name)] = found;
        }

        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = Method(b.GetType(), message);
            if (method == null) return;
            try
            {
                // A Start or other message written as an IEnumerator only has its iterator created
                // and discarded here, so its body never runs, whereas Unity runs such a Start as a
                // coroutine.
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static Component Create(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            return c;
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour b && Live(b))
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (Live(b)) Send(b, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (c is MonoBehaviour b && b.awoken && !b.destroyed)
            {
                Send(b, "OnDisable");
                StopCoroutines(b, null);
            }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was != now) Walk(go, now, true);
        }

        // Sends Awake/OnEnable or OnDisable through a hierarchy whose activeInHierarchy just changed.
        static void Walk(GameObject go, bool activate, bool root)
        {
            if (!root && !go.active) return;
            foreach (Component c in go.components.ToList())
            {
                if (activate && !go.activeInHierarchy) return;
                if (activate) Wake(c); else Sleep(c);
            }
            foreach (Transform child in go.transform.children.ToList()) Walk(child.gameObject, activate, false);
        }

        internal static void Destroy(Object obj)
        {
            if (obj) destroyQueue.Add(obj);
        }

        /// <summary>
        /// No OnDestroy is sent to anything destroyed here, unlike Unity, which sends it to scripts
        /// on objects that were awake.
        /// </summary>
        static void FlushDestroyed()
        {
            foreach (Object obj in destroyQueue.ToList())
            {
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    if (go.activeInHierarchy) Walk(go, false, true);
                    go.transform.Attach(null);
                    MarkDestroyed(go);
                }
                else if (obj is Component c)
                {
                    if (Live(c)) Sleep(c);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else
                {
                    obj.destroyed = true;
                }
            }
            destroyQueue.Clear();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) StopCoroutines(b, null);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!Live(owner))
            {
                Report(new InvalidOperationException("Coroutine '" + methodName + "' couldn't be started because the game object '" + owner.name + "' is inactive"));
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) c.done = true;
            }
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more) c.done = true;
            if (c.done) return;
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && Due(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Due(Coroutine c, bool endOfFrame)
        {
            if (c.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.wait is WaitForSeconds) return Time.time >= c.until;
            if (c.wait is WWW www) return www.isDone;
            if (c.wait is Coroutine inner) return inner.done;
            // Any other yielded value, including a nested IEnumerator, only waits one frame; Unity
            // runs a yielded IEnumerator as a nested coroutine and waits for it.
            return Time.frameCount > c.frame;
        }

        // What a stand-in service answers in the next frame, as a dialog that the user closes (not engine API).
        internal static void Later(Action action) => later.Add(action);
        internal static bool Pending(Action action) => later.Contains(action);

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, Time.time + delay));

        // Instantiate: clones the whole hierarchy; fields that point inside it point at the copies.
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            if (copy.active) Walk(copy, true, true);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform rect) ((RectTransform)go.transform).sizeDelta = rect.sizeDelta;
            foreach (Component c in source.components)
            {
                if (!(c is Transform)) map[c] = Create(go, c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Attach(go.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType())) f.SetValue(target, Remap(f.GetValue(source), map));
        }

        static bool IsSerializableClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value != null && IsSerializableClass(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                // Every instance field of a nested serializable object is copied, private and
                // readonly ones too, whereas Unity copies only its serialized fields.
                foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }

        // Serialized fields as the engine leaves them: strings "", arrays and lists empty, serializable classes new.
        internal static void SetSerializedDefaults(Component c)
        {
            if (c is Transform) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (IsSerializableClass(t)) f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }
    }
}
