using CalterelUtils;
using UnityEngine;

namespace DravoVik.Core
{
    /// <summary>
    /// A part turning in z about its pivot, this transform. Its arm runs from the pivot to a tip at
    /// LocalRadialVector (the arm at rest, before this transform's rotation). AngularVelocity is in
    /// radians per step; LinearVelocity is the same motion seen as the tip's tangential velocity.
    /// </summary>
    public class Rotatable : MonoBehaviour
    {
        // Hanging straight down by default: the rest pose of a pendulum.
        [SerializeField]
        private Vector2 m_LocalRadialVector = Vector2.down;

        [SerializeField]
        private float m_Mass = 1f;

        public Transform Transform => transform;

        public Vector2 Position => Transform.position;

        public Quaternion Rotation => Transform.localRotation;

        public float AngularVelocity { get; set; }

        public float Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public Vector2 LocalRadialVector => m_LocalRadialVector;

        public float LocalLength
        {
            get { return m_LocalRadialVector.magnitude; }
            set { m_LocalRadialVector = value * m_LocalRadialVector.normalized; }
        }

        public Vector2 RadialVector => Transform.TransformVector(LocalRadialVector);

        public float Length => RadialVector.magnitude;

        /// <summary>
        /// The local z angle, in (-180, 180].
        /// </summary>
        public float Degrees
        {
            get { return MathUtil.WrappedAngle(Transform.localEulerAngles.z); }
            set { Transform.localRotation = Quaternion.Euler(0, 0, value); }
        }

        public float GlobalDegrees
        {
            get { return MathUtil.WrappedAngle(Transform.eulerAngles.z); }
            set { Transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        public float Radians => Degrees * Mathf.Deg2Rad;

        public Vector2 LinearVelocity
        {
            get { return AngularVelocity * Length * TangentVector; }
            // Only the tangential part can turn the arm; the radial part is dropped.
            set { AngularVelocity = Vector2.Dot(value, TangentVector) / Length; }
        }

        private Vector2 TangentVector => CalculateTangentVector(RadialVector.normalized);

        public void ApplyVelocity()
        {
            Degrees += AngularVelocity * Mathf.Rad2Deg;
        }

        public void ApplyForce(Vector2 force)
        {
            LinearVelocity += force / Mass;
        }

        /// <summary>
        /// Added straight to AngularVelocity, so ApplyTorque(max - v) leaves the speed at max.
        /// </summary>
        public void ApplyTorque(float torque)
        {
            AngularVelocity += torque;
        }

        /// <summary>
        /// Points toward increasing Degrees: the radial unit turned a quarter counter-clockwise.
        /// </summary>
        public static Vector2 CalculateTangentVector(Vector2 radialUnit)
        {
            return new Vector2(-radialUnit.y, radialUnit.x);
        }
    }
}
