/*
 * Passes each snap force from a SnappingForce to an IForceable target while enabled. The point of
 * the force is dropped, and only the vector reaches the target.
 */
using DravoVik.Core;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Sockets
{
    public class SnappingForceRouter :
        MonoBehaviour
    {
        [SerializeField]
        private SnappingForce m_SnappingForce;

        /// <summary>
        /// Held as a MonoBehaviour so the reference can be serialized. Target casts it, which gives
        /// null when the component is unset or doesn't implement IForceable.
        /// </summary>
        [Implements(typeof(MonoBehaviour), typeof(IForceable))]
        [SerializeField]
        private MonoBehaviour m_Target;

        private SnappingForce SnappingForce
        {
            get
            {
                return m_SnappingForce;
            }
        }

        private IForceable Target
        {
            get
            {
                return m_Target as IForceable;
            }
        }

        private void OnEnable()
        {
            SubscribeToSnappingForce(SnappingForce);
        }

        private void OnDisable()
        {
            UnsubscribeFromSnappingForce(SnappingForce);
        }

        private void OnForceAt(Vector2 force, Vector2 point)
        {
            // With no usable target the force is dropped.
            if (Target != null)
            {
                Target.ApplyForce(force);
            }
        }

        private void SubscribeToSnappingForce(SnappingForce snappingForce)
        {
            // Removing first keeps a second enable from doubling the handler.
            UnsubscribeFromSnappingForce(snappingForce);

            if (snappingForce)
            {
                snappingForce.OnForceAt += OnForceAt;
            }
        }

        private void UnsubscribeFromSnappingForce(SnappingForce snappingForce)
        {
            if (snappingForce)
            {
                snappingForce.OnForceAt -= OnForceAt;
            }
        }
    }
}
