// Stand-in engine: the host API that runs frames (not part of the real engine's API).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in host API, not the real engine's: runs frames, resets the world between tests, and
    /// collects the report lines that the stand-in devices print.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<ScriptableObject> s_Assets = new List<ScriptableObject>();
        internal static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_DestroyQueue = new List<Object>();
        internal static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        internal static readonly List<ParticleSystem> s_StoppedParticles = new List<ParticleSystem>();
        internal static List<string> s_Draws = new List<string>(), s_LastDraws = new List<string>();

        /// <summary>Where report lines go (besides Reports); Console.WriteLine by default.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Every report line since the last Reset.</summary>
        public static List<string> Reports { get; } = new List<string>();
        /// <summary>Raised each frame before Start and Update: the input-processing hook.</summary>
        public static event Action BeforeUpdate;

        public static IEnumerable<GameObject> GameObjects => s_GameObjects.ToArray();

        public static void Report(string line)
        {
            Reports.Add(line);
            Output?.Invoke(line);
        }

        public static void Step() => Step(1);

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            Time.Advance();
            foreach (var op in s_Pending.ToArray()) { s_Pending.Remove(op); op.Complete(); }
            BeforeUpdate?.Invoke();
            while (s_StartQueue.Count > 0)
            {
                var b = s_StartQueue[0];
                s_StartQueue.RemoveAt(0);
                b.m_StartQueued = false;
                if (b.m_Live && !b.m_Started) { b.m_Started = true; Messages.Send(b, "Start"); }
            }
            SendToLive("Update");
            foreach (var co in s_Coroutines.ToArray())
                if (co.m_Frame != Time.frameCount) co.Step();
            SendToLive("LateUpdate");
            foreach (var cam in s_Components.OfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray())
            {
                foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Messages.Send(mb, "OnPreRender");
                SendToLive("OnRenderObject");
                foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Messages.Send(mb, "OnPostRender");
            }
            foreach (var c in s_Components.ToArray())
            {
                if (c is AudioSource a) a.Tick();
                else if (c is ParticleSystem p) p.Tick();
            }
            while (s_StoppedParticles.Count > 0)
            {
                var ps = s_StoppedParticles[0];
                s_StoppedParticles.RemoveAt(0);
                ps.Stopped();
            }
            // Queued destroys run only after the render callbacks and the audio and particle
            // ticks. An object destroyed in Update therefore still gets OnPreRender,
            // OnRenderObject and OnPostRender this frame, while Unity finishes delayed destruction
            // before rendering.
            while (s_DestroyQueue.Count > 0)
            {
                var o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (!s_Draws.SequenceEqual(s_LastDraws)) foreach (var d in s_Draws) Report(d);
            s_LastDraws = s_Draws;
            s_Draws = new List<string>();
        }

        static void SendToLive(string message)
        {
            foreach (var c in s_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Live && mb.m_Started) Messages.Send(mb, message);
        }

        /// <summary>Destroys every object at once and puts time, random, resources and reports back to their start.</summary>
        public static void Reset()
        {
            for (int i = 0; i < 10 && (s_GameObjects.Count > 0 || s_Assets.Count > 0); i++)
            {
                foreach (var go in s_GameObjects.Where(g => g.transform.m_Parent == null).ToArray()) DestroyNow(go);
                foreach (var so in s_Assets.ToArray()) DestroyNow(so);
            }
            s_GameObjects.Clear(); s_Components.Clear(); s_Assets.Clear(); s_StartQueue.Clear();
            s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Pending.Clear(); s_StoppedParticles.Clear();
            s_Draws.Clear(); s_LastDraws.Clear();
            Reports.Clear();
            Time.Reset();
            Random.InitState(0);
            Resources.s_Assets.Clear();
            BeforeUpdate = null;
        }

        /// <summary>Sends OnApplicationQuit to the behaviours on active objects.</summary>
        public static void Quit()
        {
            foreach (var c in s_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
        }

        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, as a scene change would.</summary>
        public static void UnloadScene()
        {
            foreach (var go in s_GameObjects.Where(g => g.transform.m_Parent == null && !g.m_DontDestroy).ToArray()) DestroyNow(go);
        }

        // Runs Awake (for those now active and not yet awake), then OnEnable/OnDisable, in hierarchy order.
        internal static void Wake(List<Component> list)
        {
            foreach (var c in list)
                if (!c.m_Awoken && !c.m_Destroyed && c.gameObject.activeInHierarchy) { c.m_Awoken = true; Messages.Send(c, "Awake"); }
            foreach (var c in list) if (!c.m_Destroyed) c.RefreshLive();
        }

        internal static void Refresh(GameObject go)
        {
            var list = new List<Component>();
            go.CollectChildren(list, true, false);
            Wake(list);
        }

        internal static void AddAsset(ScriptableObject so)
        {
            s_Assets.Add(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                var comps = new List<Component>();
                go.CollectChildren(comps, true, false);
                foreach (var c in comps)
                    if (c is Behaviour b && b.m_Live) { b.m_Live = false; Messages.Send(b, "OnDisable"); b.OnDisabled(); }
                foreach (var c in comps) if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var c in comps) Forget(c);
                foreach (var g in comps.OfType<Transform>()) { g.gameObject.m_Destroyed = true; s_GameObjects.Remove(g.gameObject); }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c)
            {
                if (c is Behaviour b && b.m_Live) { b.m_Live = false; Messages.Send(b, "OnDisable"); b.OnDisabled(); }
                if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                c.gameObject.m_Components.Remove(c);
                Forget(c);
            }
            else
            {
                if (o is ScriptableObject so && s_Assets.Remove(so)) { Messages.Send(so, "OnDisable"); Messages.Send(so, "OnDestroy"); }
                o.m_Destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Components.Remove(c);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }
}
