/*
 * Turns touches from TouchDispatcher into grabs and releases on a sibling Grabbable, and measures
 * how far a held touch has moved along world x. A touch first grabs in OnTouchBegan when grabbing
 * is enabled. The unbound callbacks then report true for it only once DistanceDragged exceeds
 * DragOverAllowance, and record it as Touch. Ended or cancelled touches release. Each frame, a
 * held touch that has been bound but is not the recorded one is released.
 */
using DravoVik.Core;
using PelneTra;
using UnityEngine;
using Touch = PelneTra.Touch;

namespace DravoVik.Panning
{
    [RequireComponent(typeof(Grabbable))]
    public class PanGrabber : MonoBehaviour, DravoVik.Core.IGrabbable, IUnboundSingleTouchObserver
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private Grabbable m_Grabbable;

        [SerializeField] private bool m_IsGrabEnabled;

        [SerializeField][Range(0f, 1f)] private float m_DragOverAllowance;
        [SerializeField][Range(-100f, 100f)] private int m_Priority;

        public Camera Camera
        {
            get
            {
                // Unity's null check also catches a destroyed camera, and the child search runs
                // again whenever the field is null.
                if (m_Camera == null)
                {
                    m_Camera = GetComponentInChildren<Camera>();
                }
                return m_Camera;
            }
        }

        public Grabbable Grabbable => m_Grabbable = m_Grabbable
            ?? GetComponent<Grabbable>();

        public bool IsGrabbed => GrabbableUtil.IsGrabbed(this);

        public bool IsGrabEnabled
        {
            get => m_IsGrabEnabled;
            set => m_IsGrabEnabled = value;
        }
        public float DragOverAllowance => m_DragOverAllowance;
        public float DistanceDragged { get; private set; }
        private int Priority => m_Priority;
        private Vector2 Position => Transform.position;
        private Transform Transform => transform;
        private Touch Touch { get; set; }

        private void OnEnable()
        {
            SubscribeToGrabbable(Grabbable);

            // Registered at m_Priority; this pairs with the Remove in OnDisable.
            TouchDispatcher.Instance.Add(this, Priority, true);
        }

        private void OnDisable()
        {
            UnsubscribeFromGrabbable(Grabbable);

            TouchDispatcher.Instance.Remove(this);
        }

        private void Update()
        {
            ReleaseBoundTouch();
        }

        public bool OnUnboundTouchBegan(Touch touch)
        {
            return Claim(touch);
        }

        public bool OnUnboundTouchMoved(Touch touch)
        {
            UpdateDistanceDragged(touch);

            return Claim(touch);
        }

        public bool OnUnboundTouchEnded(Touch touch)
        {
            Release(touch);

            return false;
        }

        public bool OnUnboundTouchCancelled(Touch touch)
        {
            Release(touch);

            return false;
        }

        private void Grab(Touch touch)
        {
            if (Grabbable && IsGrabEnabled)
            {
                Grabbable.Grab(Camera, touch);
            }
        }

        private void Release(Touch touch)
        {
            if (Grabbable)
            {
                Grabbable.Release(touch);
            }
        }

        private void ReleaseBoundTouch()
        {
            // Releases the held touch when it has been bound at some point and is not the touch
            // this grabber recorded through Claim.
            if (IsGrabbed && Grabbable.Touch.HasEverBeenBound && Grabbable.Touch != Touch)
            {
                Release(Grabbable.Touch);
            }
        }

        private void OnGrab(Grabbable grabbable, Touch touch)
        {
            // Each grab starts the drag distance from zero, so both Claim and PanDragger's
            // response ramp start over.
            DistanceDragged = 0f;
        }

        private void OnRelease(Grabbable grabbable, Touch touch)
        {
            // Clearing the recorded touch means a later bound touch no longer matches it in
            // ReleaseBoundTouch.
            Touch = null;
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

        private void UpdateDistanceDragged(Touch touch)
        {
            if (Grabbable && Grabbable.Touch == touch)
            {
                // Only x counts: a move from world x 1.0 to 0.7 adds 0.3 whatever y does. Without
                // a camera, both points are the transform position and nothing is added.
                var moveAmount = ScreenToWorldPosition(touch.Position) - ScreenToWorldPosition(touch.PreviousPosition);
                DistanceDragged += Mathf.Abs(moveAmount.x);
            }
        }

        private bool Claim(Touch touch)
        {
            // Only the touch the Grabbable holds qualifies, and only after more than
            // DragOverAllowance of movement; a distance exactly equal to the allowance does not
            // claim.
            if (Grabbable && Grabbable.Touch == touch && DistanceDragged > DragOverAllowance)
            {
                Touch = touch;

                return true;
            }

            return false;
        }

        private Vector2 ScreenToWorldPosition(Vector2 point) => (Vector2)(Camera
            ? Camera.ScreenToWorldPoint(point) : Transform.position);

        public bool OnTouchBegan(Touch touch)
        {
            // Grab is skipped when IsGrabEnabled is false or no Grabbable is found, yet false is
            // returned either way.
            Grab(touch);

            return false;
        }

        public void OnTouchMoved(Touch touch) { }

        public void OnTouchEnded(Touch touch)
        {
            Release(touch);
        }

        public void OnTouchCancelled(Touch touch)
        {
            Release(touch);
        }
    }
}
