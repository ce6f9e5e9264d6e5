// Stand-in for the Unity engine API (UnityEngine): Object, Component, Behaviour, MonoBehaviour, GameObject, Transform and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Object
    {
        private static int nextInstanceId;
        private int instanceId;
        private string objectName = "";
        internal bool destroyed;
        public Object() => instanceId = ++nextInstanceId;
        public string name { get => NameHolder().objectName; set => NameHolder().objectName = value; }
        private Object NameHolder() => this is Component c && c.owner is not null ? c.owner : this;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => instanceId;

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (o is not null || other is null) && Compare(this, o);
        }

        private static bool Compare(Object a, Object b)
        {
            bool aNull = a is null;
            bool bNull = b is null;
            if (aNull && bNull) return true;
            if (bNull) return a.destroyed;
            if (aNull) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Compare(a, b);
        public static bool operator !=(Object a, Object b) => !Compare(a, b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.CloneHierarchy(go, new Dictionary<Object, Object>());
            if (original is not Component component) return original.CloneObject();
            var map = new Dictionary<Object, Object>();
            GameObject.CloneHierarchy(component.gameObject, map);
            return map[component];
        }

        protected virtual Object CloneObject()
        {
            Object copy = ShallowCopy();
            copy.objectName = objectName + "(Clone)";
            return copy;
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            copy.destroyed = false;
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here, with OnDisable and OnDestroy run inside this call. In
        /// Unity, Destroy waits until the end of the current frame and the object stays usable
        /// until then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component component) component.owner.RemoveComponent(component);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.owner;
            if (go is not null) go.transform.root.gameObject.sceneName = Engine.DontDestroyScene;
        }

        public static T FindObjectOfType<T>()
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public static T[] FindObjectsOfType<T>()
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T self) result.Add(self);
                foreach (Component c in go.components)
                {
                    if (c is T found) result.Add(found);
                }
            }
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && owner is not null && owner.activeInHierarchy)
                {
                    Messages.Call(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool Live => !destroyed && owner is not null && owner.activeInHierarchy;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || !Live)
            {
                Debug.LogError(routine == null ? "StartCoroutine: routine is null" : "Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines.Where(co => ReferenceEquals(co.owner, this)).ToList()) co.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;
        internal object waitFor;
        private int yieldFrame;
        private double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready()
        {
            if (yieldFrame >= Time.frameCount) return false;
            if (waitFor is Coroutine inner) return inner.done;
            if (waitFor is WaitForSeconds) return Time.timeD >= resumeTime;
            if (waitFor is WaitForSecondsRealtime) return Time.unscaledD >= resumeTime;
            return true;
        }

        internal void Advance()
        {
            if (done) return;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (done) return;
            if (!more)
            {
                Finish();
                return;
            }
            waitFor = routine.Current;
            yieldFrame = Time.frameCount;
            if (waitFor is WaitForSeconds wait) resumeTime = Time.timeD + wait.seconds;
            if (waitFor is WaitForSecondsRealtime real) resumeTime = Time.unscaledD + real.seconds;
        }

        private void Finish()
        {
            Stop();
            foreach (Coroutine waiter in Engine.coroutines.ToArray())
            {
                if (!waiter.done && ReferenceEquals(waiter.waitFor, this)) waiter.Advance();
            }
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private Transform transformRef;
        private bool selfActive = true;
        private bool destroying;
        internal string sceneName;
        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneName = Engine.ActiveScene;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.owner = this;
            this.components.Add(transformRef);
            Engine.objects.Add(this);
            foreach (Type type in components ?? Type.EmptyTypes) AddComponent(type);
        }

        private GameObject(GameObject original, Transform parent)
        {
            name = original.name;
            tag = original.tag;
            selfActive = original.selfActive;
            sceneName = Engine.ActiveScene;
            transformRef = original.transformRef is RectTransform ? new RectTransform() : new Transform();
            transformRef.owner = this;
            transformRef.CopyFrom(original.transformRef);
            components.Add(transformRef);
            if (parent is null) transformRef.localPosition = original.transformRef.position;
            else
            {
                transformRef.parentRef = parent;
                parent.children.Add(transformRef);
            }
            Engine.objects.Add(this);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (transformRef.parentRef is null || transformRef.parentRef.owner.activeInHierarchy);
        internal string SceneName => transformRef.root.owner.sceneName;

        public void SetActive(bool value)
        {
            if (selfActive == value || destroyed) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was && !now) Deactivate();
            else if (!was && now) Activate();
        }

        internal void Activate()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.destroyed || !activeInHierarchy) continue;
                if (!mb.awoken && Engine.deferAwake == 0) Messages.Wake(mb);
                else if (mb.awoken && mb.enabled) Messages.Call(mb, "OnEnable");
            }
            foreach (Transform child in transformRef.children.ToArray())
            {
                if (child.owner.selfActive && !child.owner.destroyed) child.owner.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.destroyed) continue;
                if (mb.awoken && mb.enabled) Messages.Call(mb, "OnDisable");
                mb.StopAllCoroutines();
            }
            foreach (Transform child in transformRef.children.ToArray())
            {
                if (child.owner.selfActive && !child.owner.destroyed) child.owner.Deactivate();
            }
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transformRef;
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour mb)
            {
                Messages.FillSerializedDefaults(mb);
                if (activeInHierarchy && Engine.deferAwake == 0) Messages.Wake(mb);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(components.OfType<T>());
            foreach (Transform child in transformRef.children) child.owner.CollectInChildren(result, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformRef; t is not null; t = t.parentRef)
            {
                if (!t.owner.activeInHierarchy) continue;
                T found = t.owner.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) => Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Messages.Send(this, methodName, null, false, options);

        internal void RemoveComponent(Component component)
        {
            // Removing a Transform is silently ignored here, whereas Unity reports an error that
            // destroying a Transform is not permitted.
            if (component is Transform || destroying || !components.Contains(component)) return;
            if (component is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && activeInHierarchy) Messages.Call(mb, "OnDisable");
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            components.Remove(component);
            component.destroyed = true;
        }

        internal void DestroyHierarchy()
        {
            if (destroying) return;
            var all = new List<GameObject>();
            CollectHierarchy(all);
            foreach (GameObject go in all) go.destroying = true;
            if (activeInHierarchy) Deactivate();
            foreach (GameObject go in all)
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(mb => mb.awoken).ToList()) Messages.Call(mb, "OnDestroy");
            }
            transformRef.parentRef?.children.Remove(transformRef);
            transformRef.parentRef = null;
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.destroyed = true;
                }
                go.destroyed = true;
                Engine.objects.Remove(go);
            }
        }

        private void CollectHierarchy(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in transformRef.children) child.owner.CollectHierarchy(all);
        }

        internal static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CloneNode(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>().Where(c => c is not Transform).ToList()) RepointFields(c, map);
            if (root.activeInHierarchy) root.Activate();
            return root;
        }

        private static GameObject CloneNode(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original, parent);
            map[original] = go;
            map[original.transformRef] = go.transformRef;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                // Each component is cloned by memberwise copy, so private non-serialized fields
                // keep their values and lists or arrays stay shared with the original. Unity's
                // Instantiate copies only serialized fields and gives each clone its own
                // collections.
                var copy = (Component)c.ShallowCopy();
                copy.owner = go;
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transformRef.children) CloneNode(child.owner, go.transformRef, map);
            return go;
        }

        private static void RepointFields(Component c, Dictionary<Object, Object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.GetValue(c) is Object o && map.TryGetValue(o, out Object copy)) field.SetValue(c, copy);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform() { }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position is the sum of local positions up the parent chain, ignoring parent
            // scale and rotation. Unity maps the local position through the parent's full
            // transform.
            get => parentRef is null ? localPosition : parentRef.position + localPosition;
            set => localPosition = parentRef is null ? value : value - parentRef.position;
        }

        public Vector3 lossyScale => parentRef is null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale);
        public Transform parent { get => parentRef; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentRef is not null) t = t.parentRef;
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 TransformPoint(Vector3 position) => this.position + Vector3.Scale(lossyScale, position);
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.destroyed) p = null;
            if (ReferenceEquals(p, parentRef)) return;
            for (Transform t = p; t is not null; t = t.parentRef)
            {
                if (ReferenceEquals(t, this)) return;
            }
            bool was = owner.activeInHierarchy;
            Vector3 world = position;
            string scene = owner.SceneName;
            if (parentRef is not null) parentRef.children.Remove(this);
            parentRef = p;
            if (p is null) owner.sceneName = scene;
            else p.children.Add(this);
            // Only position is preserved when worldPositionStays is true and localScale is left as
            // it was. Unity also adjusts local scale and rotation so the world values stay the
            // same.
            if (worldPositionStays) position = world;
            bool now = owner.activeInHierarchy;
            if (was && !now) owner.Deactivate();
            else if (!was && now) owner.Activate();
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(child => child.name == part);
                if (current is null) return null;
            }
            return current;
        }

        internal virtual void CopyFrom(Transform source)
        {
            localPosition = source.localPosition;
            localScale = source.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// A new RectTransform starts at 1 by 1 here, whereas Unity gives a new one a 100 by 100
        /// size.
        /// </summary>
        public Vector2 sizeDelta { get; set; } = new Vector2(1f, 1f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            Vector3 p = position;
            Vector3 s = lossyScale;
            // The rectangle's size is taken straight from sizeDelta, ignoring anchors and
            // rotation. In Unity, sizeDelta is only the size relative to the anchors, and the
            // corners follow rotation.
            float w = sizeDelta.x * s.x;
            float h = sizeDelta.y * s.y;
            float left = p.x - pivot.x * w;
            float bottom = p.y - pivot.y * h;
            fourCornersArray[0] = new Vector3(left, bottom, p.z);
            fourCornersArray[1] = new Vector3(left, bottom + h, p.z);
            fourCornersArray[2] = new Vector3(left + w, bottom + h, p.z);
            fourCornersArray[3] = new Vector3(left + w, bottom, p.z);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which recomputes the rect immediately.
        /// </summary>
        public void ForceUpdateRectTransforms() { }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform rect)
            {
                sizeDelta = rect.sizeDelta;
                pivot = rect.pivot;
            }
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        private static bool IsEngineBase(Type t) => t == null || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Object);

        private static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            found = Array.Empty<MethodInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                var list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                }
                if (list.Count == 0) continue;
                found = list.ToArray();
                break;
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static object Call(Object target, string name) => Invoke(target, name, null, false, out _);

        internal static object Invoke(Object target, string name, object arg, bool hasArg, out bool received)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            received = methods.Length > 0;
            if (!received) return null;
            MethodInfo pick = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                bool fits = ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg));
                if (hasArg && fits) pick = m;
                else if (ps.Length == 0 && (pick == null || !hasArg)) pick = m;
            }
            pick = pick ?? methods[0];
            object[] args = null;
            if (pick.GetParameters().Length == 1)
            {
                Type pt = pick.GetParameters()[0].ParameterType;
                args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
            }
            try
            {
                return pick.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": " + e.Message);
            }
            return null;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.Live) Call(mb, "OnEnable");
        }

        internal static void Send(GameObject go, string methodName, object value, bool hasArg, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.destroyed) continue;
                Invoke(mb, methodName, value, hasArg, out bool received);
                any |= received;
            }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal static void FillSerializedDefaults(Object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                    if (field.GetValue(target) != null) continue;
                    Type ft = field.FieldType;
                    if (ft == typeof(string)) field.SetValue(target, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(ft));
                }
            }
        }
    }
}
