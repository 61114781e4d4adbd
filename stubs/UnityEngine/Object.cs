// Stand-in engine: the base object, game objects, components, behaviours and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string m_Name;
        [NonSerialized] internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string n) => m_Name = n;

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Reference equality only. In Unity, Equals treats a destroyed object as equal to null,
        /// the way == does.
        /// </summary>
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => m_Destroyed ? "null" : $"{name} ({GetType().FullName})";

        /// <summary>Deferred to the end of the current frame (Host.Step).</summary>
        public static void Destroy(Object obj) { if (obj) Host.s_DestroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root even when given a child. Unity accepts only root objects and warns
            // otherwise.
            if (go) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);
        public static Object Instantiate(Object original) => Cloner.Instantiate(original);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject))
                return Host.s_GameObjects.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
                return Host.s_Assets.OfType<T>().ToArray();
            return Host.s_Components.Where(c => !c.m_Destroyed && c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_DontDestroy;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            Host.s_GameObjects.Add(this);
            Attach(m_Transform);
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Host.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            Host.s_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type != null && !r.m_Type.IsAbstract && !m_Components.Any(c => r.m_Type.IsInstanceOfType(c)))
                    AddComponent(r.m_Type);
            var comp = (Component)Activator.CreateInstance(type, true);
            Attach(comp);
            Host.Wake(new List<Component> { comp });
            return comp;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        internal void CollectChildren<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components)
                if (c is T t) { list.Add(t); if (firstOnly) return; }
            foreach (var child in m_Transform.m_Children)
            {
                child.gameObject.CollectChildren(list, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectChildren(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectChildren(list, includeInactive, false);
            return list.ToArray();
        }

        // As documented: only components on active GameObjects are returned.
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.m_Components.OfType<T>());
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        internal override string GetName() => m_GameObject?.name;
        internal override void SetName(string n) { if (m_GameObject != null) m_GameObject.name = n; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();

        // Brings OnEnable/OnDisable in line with the enabled and active state.
        internal virtual void RefreshLive() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool m_Live, m_Started, m_StartQueued;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled != value) { m_Enabled = value; RefreshLive(); } }
        }
        public bool isActiveAndEnabled => m_Live;

        internal override void RefreshLive()
        {
            bool want = m_Awoken && !m_Destroyed && m_Enabled && m_GameObject.activeInHierarchy;
            if (want != m_Live)
            {
                m_Live = want;
                if (want)
                {
                    Messages.Send(this, "OnEnable");
                    if (!m_Started && !m_StartQueued && this is MonoBehaviour) { m_StartQueued = true; Host.s_StartQueue.Add(this); }
                }
                else { Messages.Send(this, "OnDisable"); OnDisabled(); }
            }
            if (!m_GameObject.activeInHierarchy && this is MonoBehaviour mb) mb.StopAllCoroutines();
        }
        internal virtual void OnDisabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!this) throw new NullReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogErrorFormat(this, "Coroutine couldn't be started because the game object '{0}' is inactive!", name);
                return null;
            }
            var co = new Coroutine { m_Owner = this };
            co.m_Stack.Push(routine);
            Host.s_Coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines()
        {
            foreach (var co in Host.s_Coroutines.ToArray()) if (co.m_Owner == this) co.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.AddAsset(so);
            return so;
        }
    }

    /// <summary>Finds message methods by name: the parameterless instance method, most derived declaration first.</summary>
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
            return s_Cache[(type, name)] = m;
        }

        internal static void Send(Object target, string name)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return;
            var m = Find(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e, target); }
        }
    }
}
