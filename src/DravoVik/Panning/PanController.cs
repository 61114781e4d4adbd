/*
 * Runs one pan step on the Moveable held by PanDragger, in the order tracking force, damping, drag
 * and bounds limiter. It then writes the result into the Moveable's ParallaxTransform. The step
 * components default to siblings on this object, while the ParallaxTransform is looked up on the
 * Moveable's own object.
 */
using DravoVik.Core;
using DravoVik.Parallax;
using UnityEngine;

namespace DravoVik.Panning
{
    public class PanController : MonoBehaviour
    {
        [SerializeField] private PanDamper m_Damper;
        [SerializeField] private PanDragger m_Dragger;
        [SerializeField] private PanLimiter m_Limiter;
        [SerializeField] private PanTargetTracker m_Tracker;

        private ParallaxTransform m_ParallaxTransform;

        public void UpdatePan()
        {
            // Order matters: while grabbed, the drag step overwrites the velocity set by tracking
            // and damping, and the limiter returns early while its Grabbable is held.
            Tracker.ApplyTrackingForce();

            Damper.ApplyDamping(Moveable);
            Dragger.ApplyDragForce();
            Limiter.ApplyLimiter();

            ApplyPan();
        }

        public void ApplyPan()
        {
            // While dragging, velocity is MotionScale × Response × (target − position), so
            // dividing by MotionScale places the point Response of the way from the position to
            // the drag target.
            var point = Moveable.Position + Moveable.Velocity / Dragger.MotionScale;
            var projector = ParallaxTransform.Projector;
            var depth = ParallaxTransform.ParallaxDepth;
            ParallaxTransform.ParallaxPosition = projector.InverseProjectPoint(point, depth);
            ParallaxTransform.ApplyParallaxPosition();
        }

        public PanDamper Damper => m_Damper = m_Damper ?? GetComponent<PanDamper>();
        public PanDragger Dragger => m_Dragger = m_Dragger ?? GetComponent<PanDragger>();
        public PanLimiter Limiter => m_Limiter = m_Limiter ?? GetComponent<PanLimiter>();
        public Moveable Moveable => Dragger.Moveable;
        public ParallaxTransform ParallaxTransform => m_ParallaxTransform = m_ParallaxTransform
            ?? Moveable.GetComponent<ParallaxTransform>();
        public PanTargetTracker Tracker => m_Tracker = m_Tracker ?? GetComponent<PanTargetTracker>();
    }
}
