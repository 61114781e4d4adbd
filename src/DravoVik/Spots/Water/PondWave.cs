/*
 * Animates a shader-driven wave by writing amplitude, wavelength and phase into the renderer's
 * MaterialPropertyBlock. This sets values for one instance without changing the shared material.
 * Property IDs are found in Awake, and Start applies the values once so they show before any
 * update. Each UpdateWave moves the phase on by m_Velocity and applies again. Nothing is written
 * unless the shared material has all three properties.
 */
using UnityEngine;

namespace DravoVik.Spots.Water {
    public class PondWave: MonoBehaviour {
        [SerializeField]
        private MeshRenderer m_Renderer = default(MeshRenderer);

        [Range(0, 1)]
        [SerializeField]
        private float m_Amplitude = default(float);

        [Range(0, 10)]
        [SerializeField]
        private float m_Wavelength = default(float);

        [Range(0, 1)]
        [SerializeField]
        private float m_Phase = default(float);

        [Range(-1, 1)]
        [SerializeField]
        private float m_Velocity = default(float);

        private MaterialPropertyBlock m_MaterialPropertyBlock = default(MaterialPropertyBlock);

        public void UpdateWave() {
            // Goes through the Phase setter so the phase wraps.
            Phase += m_Velocity;

            ApplyProperties();
        }
        
        public float Amplitude {
            get {
                return m_Amplitude;
            }

            // Setters change only the field; the shader sees the new value at the next
            // ApplyProperties.
            set {
                m_Amplitude = value;
            }
        }

        public float Wavelength {
            get {
                return m_Wavelength;
            }

            set {
                m_Wavelength = value;
            }
        }

        public float Phase {
            get {
                return m_Phase;
            }

            set {
                // C# remainder keeps the sign: 0.95 + 0.1 becomes 0.05, but a negative velocity
                // gives phases between -1 and 0, such as 0.02 - 0.05 = -0.03.
                m_Phase = value % 1;
            }
        }

        public float Velocity {
            get {
                return m_Velocity;
            }

            set {
                m_Velocity = value;
            }
        }

        private int AmplitudePropertyID {
            get;
            set;
        }

        private int WavelengthPropertyID {
            get;
            set;
        }

        private int PhasePropertyID {
            get;
            set;
        }

        private MeshRenderer Renderer {
            get {
                m_Renderer = m_Renderer ?? GetComponentInChildren<MeshRenderer>();

                return m_Renderer;
            }
        }

        private bool IsEnabled {
            get {
                return Renderer && Renderer.sharedMaterial.HasProperty(AmplitudePropertyID) && Renderer.sharedMaterial.HasProperty(WavelengthPropertyID) && Renderer.sharedMaterial.HasProperty(PhasePropertyID);
            }
        }

        private MaterialPropertyBlock MaterialPropertyBlock {
            get {
                if (m_MaterialPropertyBlock == null) {
                    m_MaterialPropertyBlock = new MaterialPropertyBlock();
                    // The block is seeded once from the renderer's current block, so other values
                    // already set on it are kept.
                    Renderer.GetPropertyBlock(m_MaterialPropertyBlock);
                }

                return m_MaterialPropertyBlock;
            }
        }

        private void Awake() {
            AmplitudePropertyID = Shader.PropertyToID("_Amplitude");
            WavelengthPropertyID = Shader.PropertyToID("_Wavelength");
            PhasePropertyID = Shader.PropertyToID("_Phase");
        }

        private void Start() {
            ApplyProperties();
        }

        private void ApplyProperties() {
            if (IsEnabled) {
                MaterialPropertyBlock.SetFloat(AmplitudePropertyID, m_Amplitude);
                MaterialPropertyBlock.SetFloat(WavelengthPropertyID, m_Wavelength);
                MaterialPropertyBlock.SetFloat(PhasePropertyID, m_Phase);
                Renderer.SetPropertyBlock(MaterialPropertyBlock);
            }
        }
    }
}
