/*
 * Turns a held drag into horizontal velocity for a Moveable. A grab resets the drag target to the
 * Moveable's position. Each ApplyDragForce call then shifts the target by the touch's movement
 * since the last call, clamps it to the bounds plus the bleed limit and sets velocity toward it.
 * On release, the optional PanTargetTracker recomputes its anchors.
 */
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Panning
{
    public class PanDragger : MonoBehaviour, IMoveable
    {
        [SerializeField] private PanBounds m_Bounds;
        [SerializeField] private PanGrabber m_Grabber;
        [SerializeField] private Moveable m_Moveable;
        [SerializeField] private PanTargetTracker m_TargetTracker; // Optional.

        [SerializeField][Range(0f, 1f)] private float m_MotionScale;
        [SerializeField][Range(0f, 1f)] private float m_Stiffness;

        private Vector2 m_TargetPosition;

        public void ApplyDragForce()
        {
            if (Grabber.IsGrabbed)
            {
                // Subtracting old minus new moves the target along with the finger; the touch is
                // cached again below so the next call sees only new movement.
                TargetPosition -= TouchPosition - Grabbable.TouchPosition;
                // Velocity is set, not added, and only its x survives Vector2.Scale.
                Moveable.Velocity = MotionScale * Response * Vector2.Scale(TargetPosition - Moveable.Position, Vector2.right);

                UpdateTouchPosition();
            }
        }

        public bool IsGrabbed => Grabbable.IsGrabbed;
        public Moveable Moveable => m_Moveable = m_Moveable ?? GetComponentInChildren<Moveable>();
        public float MotionScale => m_MotionScale;

        private PanBounds Bounds => m_Bounds = m_Bounds
            ?? GetComponent<PanBounds>();
        private Grabbable Grabbable => Grabber.Grabbable;
        private PanGrabber Grabber => m_Grabber = m_Grabber
            ?? GetComponent<PanGrabber>();
        private PanTargetTracker TargetTracker => m_TargetTracker;
        private float Response
        {
            get
            {
                // Response ramps from zero to m_Stiffness as DistanceDragged reaches
                // DragOverAllowance: allowance 0.5, dragged 0.25 and stiffness 0.8 give 0.4. A
                // zero allowance gives full stiffness at once.
                var proportion = Grabber.DragOverAllowance == 0f
                    ? 1f : Mathf.Clamp01(Grabber.DistanceDragged / Grabber.DragOverAllowance);
                return m_Stiffness * proportion;
            }
        }
        private Vector2 TargetPosition
        {
            get => m_TargetPosition;
            set => m_TargetPosition = ClampedTargetPosition(value);
        }
        private Vector2 TouchPosition { get; set; }

        private void OnEnable()
        {
            SubscribeToGrabbable(Grabbable);
        }

        private void OnDisable()
        {
            UnsubscribeFromGrabbable(Grabbable);
        }

        private void OnGrab(Grabbable grabbable, PelneTra.Touch touch)
        {
            // Starting from the current position, with zero velocity and a fresh touch cache,
            // keeps the first drag step from jumping.
            TargetPosition = Moveable.Position;
            Moveable.Velocity = Vector2.zero;

            UpdateTouchPosition();
        }

        private void OnRelease(Grabbable grabbable, PelneTra.Touch touch)
        {
            if (TargetTracker)
            {
                TargetTracker.RecalculateAnchors();
            }
        }

        private void SubscribeToGrabbable(Grabbable grabbable)
        {
            UnsubscribeFromGrabbable(grabbable);

            if (grabbable)
            {
                grabbable.OnGrab += OnGrab;
                grabbable.OnRelease += OnRelease;
            }
        }

        private void UnsubscribeFromGrabbable(Grabbable grabbable)
        {
            if (grabbable)
            {
                grabbable.OnGrab -= OnGrab;
                grabbable.OnRelease -= OnRelease;
            }
        }

        private void UpdateTouchPosition()
        {
            TouchPosition = Grabbable.TouchPosition;
        }

        /// <summary>
        /// Pulls the point back by its overbleed, so with a right edge at 10 and a limit of 5, x 17
        /// becomes 15.
        /// </summary>
        private Vector2 ClampedTargetPosition(Vector2 point) => point - Bounds.GetOverbleed(point);
    }
}
