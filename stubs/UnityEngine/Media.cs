// Stand-in engine: audio, animation and particle devices that report what they would play.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Stand-in host API: a named blank clip of the given length in seconds.</summary>
        public AudioClip(string name = null, float length = 1f) { this.name = name; this.length = length; }
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        [NonSerialized] float m_Elapsed;
        [field: NonSerialized] public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (!clip) return;
            isPlaying = true;
            m_Elapsed = 0f;
            Host.Report("audio: play " + clip.name);
        }
        public void Stop()
        {
            if (!isPlaying) return;
            isPlaying = false;
            Host.Report("audio: stop " + (clip ? clip.name : ""));
        }
        internal override void OnDisabled() => Stop();
        internal void Tick()
        {
            if (!isPlaying || loop) return;
            // Playback advances by scaled game time and ignores pitch, unlike Unity, where
            // Time.timeScale does not slow audio and pitch changes how fast a clip plays out.
            m_Elapsed += Time.deltaTime;
            if (!clip || m_Elapsed >= clip.length) isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Only reports the state name; layer and normalizedTime are ignored and no state changes,
        /// unlike Unity's Animator, which switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Host.Report("animator: play " + stateName + " on " + gameObject.name);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    /// <summary>Cubic Hermite segments through the keys (plain keys have flat tangents), clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                     + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    /// <summary>A played system emits for duration seconds of game time, then stops unless it loops; it holds no live particles.</summary>
    public sealed class ParticleSystem : Component
    {
        float m_Duration = 5f;
        bool m_Loop = true;
        int m_MaxParticles = 1000;
        ParticleSystemSimulationSpace m_SimulationSpace;
        Transform m_CustomSpace;
        ParticleSystemStopAction m_StopAction;
        [NonSerialized] Particle[] m_Particles = new Particle[0];
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;

        public struct Particle
        {
            public Vector3 position { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public int maxParticles { get => m_System.m_MaxParticles; set => m_System.m_MaxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_System.m_SimulationSpace; set => m_System.m_SimulationSpace = value; }
            public Transform customSimulationSpace { get => m_System.m_CustomSpace; set => m_System.m_CustomSpace = value; }
            public ParticleSystemStopAction stopAction { get => m_System.m_StopAction; set => m_System.m_StopAction = value; }
        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isEmitting => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public float time => m_Time;
        public int particleCount => m_Particles.Length;

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.m_Paused) { ps.m_Paused = false; continue; }
                if (ps.m_Playing) continue;
                ps.m_Playing = true;
                ps.m_Time = 0f;
                Host.Report("particles: play " + ps.name);
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.StopOne();
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) if (ps.m_Playing) ps.m_Paused = true;
        }

        void StopOne()
        {
            if (!m_Playing) return;
            m_Playing = m_Paused = false;
            // Particles are cleared at once, unlike Unity's default Stop, which only stops
            // emitting and lets live particles run out their lifetime.
            m_Particles = new Particle[0];
            Host.Report("particles: stop " + name);
            Host.s_StoppedParticles.Add(this);
        }

        internal void Tick()
        {
            if (!m_Playing || m_Paused || !gameObject.activeInHierarchy) return;
            m_Time += Time.deltaTime;
            if (m_Time < m_Duration) return;
            if (m_Loop) m_Time = m_Duration > 0f ? m_Time % m_Duration : 0f;
            else { m_Time = m_Duration; StopOne(); }
        }

        // Runs the stop action at the end of the frame in which the system stopped.
        internal void Stopped()
        {
            if (!this) return;
            if (m_StopAction == ParticleSystemStopAction.Callback)
                foreach (var mb in GetComponents<MonoBehaviour>()) Messages.Send(mb, "OnParticleSystemStopped");
            else if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_StopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, m_Particles, m_Particles.Length);
        }
    }
}
