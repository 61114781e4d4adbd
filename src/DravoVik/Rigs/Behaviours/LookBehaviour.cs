using DravoVik.Core;
using DravoVik.Looking;
using DravoVik.Sockets;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Applies input data to a Look.</summary>
    [RequireComponent(typeof(FaceBehaviour))]
    public class LookBehaviour : MonoBehaviour, ILookBehaviour, IRigBehaviour
    {
        #region Inspector fields

        [Header("Face")]

        [SerializeField]
        private FaceExpression m_HungryExpression;

        [SerializeField]
        private FaceExpression m_LookingExpression;


        [Header("Head")]

        [SerializeField]
        private RotationSpring m_HeadSpring;

        [SerializeField]
        private Socket m_HeadSocket;

        [Range(0f, 90f)]
        [SerializeField]
        private float m_HeadAngleLimit;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_HeadAngleResponse;


        [Header("Look")]

        [Implements(typeof(MonoBehaviour), typeof(ILookTarget))]
        [SerializeField]
        private MonoBehaviour m_Target;

        [Range(0f, 5f)]
        [SerializeField]
        private float m_MaxLookDistance;

        #endregion


        #region Component cache

        private FaceBehaviour m_FaceBehaviour;

        #endregion


        #region Properties and setter methods

        /// <summary>A cached reference to the face with this upstream behaviour.</summary>
        private Face Face { get { return FaceBehaviour.Face; } }
        private FaceBehaviour FaceBehaviour { get {
            m_FaceBehaviour = m_FaceBehaviour ?? GetComponent<FaceBehaviour>();
            return m_FaceBehaviour;
        } }
        private RotationSpring HeadSpring { get { return m_HeadSpring; } }
        private Socket HeadSocket { get { return m_HeadSocket; } }
        private FaceExpression HungryExpression { get { return m_HungryExpression; } }
        private FaceExpression LookingExpression { get { return m_LookingExpression; } }
        public ILookTarget Target {
            get { return m_Target as ILookTarget; }
            set {
                // The expression is picked from the new target before it is stored, so a null
                // target gets the looking expression.
                FaceBehaviour.Expression = LookTargetFocusMessage.IsTargetEdible(value) ? HungryExpression : LookingExpression;
                m_Target = value as MonoBehaviour;
            }
        }

        #endregion


        public void Activate()
        {
            // Do nothing
        }

        public void Deactivate()
        {
            // Only the rest angle is reset; the head's current rotation is left for the spring to
            // pull back.
            ResetHeadAngle();
        }
        

        public void UpdateBehaviour()
        {
            if (Target == null) {
                LookForward();
            } else {
                LookAt(Target.Position);
            }
        }

        /// <summary>Look in the direction of the specified point.</summary>
        private void LookAt(Vector2 point)
        {
            Vector2 lookVector = CalculateLookVector(point);
            UpdateHeadAngle(lookVector);
            UpdateEyes(lookVector);
        }

        /// <summary>Look forwards and begin idling.</summary>
        private void LookForward()
        {
            // Looking at the face's own position gives a zero look vector, which centres the eyes
            // and head.
            LookAt(Face.Position);
        }

        /// <summary>Updates the head angle based up the given xy look vector.</summary>
        private void UpdateHeadAngle(Vector2 lookVector)
        {
            if (HeadSpring) {
                float targetAngle = CalculateTargetHeadAngle(lookVector);
                float angleOffset = HeadSpring.RestAngle;
                // Moves a fraction of the way toward the target each update, e.g. response 0.2,
                // target 30, rest 10 adds 4 degrees. A response of 1 snaps straight to the target.
                float angle = m_HeadAngleResponse * (targetAngle - angleOffset);

                HeadSpring.RestAngle += angle;
                // The rotation is shifted by the same amount as the rest angle so the spring does
                // not fight the change.
                HeadSpring.Rotatable.Degrees += angle;
            }
        }

        /// <summary>Resets the rest angle of the head rotation spring to zero.</summary>
        private void ResetHeadAngle()
        {
            if (HeadSpring) {
                HeadSpring.RestAngle = 0;
            }
        }

        /// <summary>Updates eye positions based upon the given xy look vector.</summary>
        private void UpdateEyes(Vector2 lookVector)
        {
            if (Face) {
                foreach (Eye eye in Face.Eyes) {
                    eye.ApplyLookVector(lookVector);
                }
            }
        }

        /// <summary>Calculate the look vector between -1 and 1 from the given point and face position.</summary>
        private Vector2 CalculateLookVector(Vector2 point)
        {
            // Avoid division by zero
            if (m_MaxLookDistance == 0) {
                return Vector2.zero;
            }

            var displacement = point - Face.Position;
            var clamped = Vector2.ClampMagnitude(displacement, m_MaxLookDistance);
            // Gives each component in [-1, 1]; e.g. max distance 2 and displacement (4, 0) clamp
            // to (2, 0) and become (1, 0).
            var normalized = clamped / m_MaxLookDistance;
            return normalized;
        }

        /// <summary>Calculate the sine response along a somewhat circular angle between -1 and 1 from the given xy look vector.</summary>
        private float CalculateTargetHeadAngle(Vector2 lookVector)
        {
            var easedMagnitude = BrivaLix.Sine.EaseInOut(0f, 1f, lookVector.magnitude);
            
            // Use head socket nested child count to estimate physical head angle.
            var finalHeadAngleLimit = HeadSocket ? Mathf.Pow(0.5f, HeadSocket.NestedChildCount) : 1f;

            // sin(2θ) is zero straight left, right, up or down, and peaks at the diagonals, e.g.
            // 45 degrees gives the full limit and 135 the full negative.
            var angle = m_HeadAngleLimit * Mathf.Sin(2 * Mathf.Atan2(lookVector.y, lookVector.x));

            // A zero look vector gives zero magnitude and therefore zero angle, whatever the
            // direction.
            return easedMagnitude * finalHeadAngleLimit * angle;
        }
    }
}
