using UnityEngine;

namespace DravoVik.Panning
{
    /// <summary>
    /// The left and right world-x limits that dragged pieces are kept between.
    /// </summary>
    public class Confiner : MonoBehaviour
    {
        [SerializeField] private float m_Left;
        [SerializeField] private float m_Right;

        /// <summary>
        /// x is the left limit and y the right limit, each moved inward by the margin.
        /// </summary>
        public Vector2 CalculateBoundary(float margin)
        {
            return new Vector2(m_Left + margin, m_Right - margin);
        }
    }
}
