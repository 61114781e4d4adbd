using UnityEngine;
using DravoVik.Core;
using DravoVik.Effects.Color;

namespace DravoVik.Effects.Rain {
    /// <summary>
    /// A pooled drop or splat that falls under gravity and counts the frames since it was taken
    /// from its pool.
    /// </summary>
    [RequireComponent(typeof(Moveable))]
    public class Raindrop : MonoBehaviour {

        [SerializeField]
        private RaindropPool m_Pool;

        private Moveable m_Moveable;
        private MaterialColorer m_Colorer;
        private Vector3 m_BaseScale;
        private float m_Scale;

        public Moveable Moveable {
            get {
                m_Moveable = m_Moveable ?? GetComponent<Moveable>();
                return m_Moveable;
            }
        }

        public MaterialColorer Colorer {
            get {
                m_Colorer = m_Colorer ?? GetComponentInChildren<MaterialColorer>();
                return m_Colorer;
            }
        }

        public int FrameCount { get; private set; }

        /// <summary>A factor on the drop's own local scale; 1 is its full size.</summary>
        public float Scale {
            get { return m_Scale; }
            set {
                m_Scale = value;
                transform.localScale = value * m_BaseScale;
            }
        }

        /// <summary>Adds one step of gravity to the velocity, moves, and counts the frame.</summary>
        public void UpdateRaindrop(Vector2 gravity) {
            Moveable.Velocity += gravity;
            Moveable.ApplyVelocity();
            FrameCount++;
        }

        public void Repool() {
            m_Pool.Repool(this);
        }

        /// <summary>The pool is the one this drop sits in when it wakes.</summary>
        private void Awake() {
            m_Pool = m_Pool ?? GetComponentInParent<RaindropPool>();
            m_BaseScale = transform.localScale;
        }

        /// <summary>A drop taken from the pool starts again at full size and frame 0.</summary>
        private void OnEnable() {
            FrameCount = 0;
            Scale = 1f;
        }
    }
}
