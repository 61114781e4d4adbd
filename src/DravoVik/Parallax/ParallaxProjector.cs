/*
 * Maps points between a depth-offset parallax space and projected space with a pinhole model. A
 * point at depth z is scaled by FocalLength / (FocalLength + z) about FocalPoint, and the inverse
 * methods undo that. ParallaxPosition exposes the sibling ParallaxTransform's position negated and
 * applies it on set.
 */
using UnityEngine;

namespace DravoVik.Parallax
{
    // Pinhole camera model with depth.
    [RequireComponent(typeof(ParallaxTransform))]
    public class ParallaxProjector : MonoBehaviour
    {
        [SerializeField][Range(0.01f, 100f)] private float m_FocalLength;
        [SerializeField] private Vector2 m_FocalPoint;

        private ParallaxTransform m_ParallaxTransform;

        public Vector2 ProjectPoint(Vector2 parallaxPoint, float parallaxDepth)
        {
            // With focal length 1 and depth 1 the ratio is 0.5, so (4, 0) lands at FocalPoint +
            // (2, 0); depth 0 keeps the scale at 1.
            return FocalPoint + parallaxPoint * CalculateParallaxRatio(parallaxDepth);
        }

        public Vector2 ProjectVector(Vector2 parallaxVector, float parallaxDepth)
        {
            return parallaxVector * CalculateParallaxRatio(parallaxDepth);
        }

        public Vector2 InverseProjectPoint(Vector2 projectedPoint, float parallaxDepth)
        {
            // Undoes ProjectPoint at the same depth: FocalPoint + (2, 0) at depth 1 returns (4,
            // 0).
            return (projectedPoint - FocalPoint) * CalculateInverseParallaxRatio(parallaxDepth);
        }

        public Vector2 InverseProjectVector(Vector2 projectedVector, float parallaxDepth)
        {
            return projectedVector * CalculateInverseParallaxRatio(parallaxDepth);
        }

        public float FocalLength => m_FocalLength;
        public Vector2 FocalPoint => m_FocalPoint;
        public Vector2 ParallaxPosition
        {
            get => -ParallaxTransform.ParallaxPosition;
            set
            {
                ParallaxTransform.ParallaxPosition = -value;
                ParallaxTransform.ApplyParallaxPosition();
            }
        }
        public ParallaxTransform ParallaxTransform => m_ParallaxTransform
            = m_ParallaxTransform ?? GetComponent<ParallaxTransform>();

        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor, so a new
            // projector starts at focal length 1.
            m_FocalLength = 1f;
        }

        private float CalculateParallaxRatio(float parallaxDepth)
        {
            return FocalLength / CalculateDistance(parallaxDepth);
        }

        private float CalculateInverseParallaxRatio(float parallaxDepth)
        {
            return CalculateDistance(parallaxDepth) / FocalLength;
        }

        private float CalculateDistance(float parallaxDepth)
        {
            // The 0.001 floor keeps depths at or below −FocalLength finite: focal length 1 and
            // depth −1 give a ratio of 1000.
            return Mathf.Max(0.001f, FocalLength + parallaxDepth);
        }
    }
}
