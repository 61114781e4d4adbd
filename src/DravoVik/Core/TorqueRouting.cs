/*
 * Passes torque on to a component picked in the inspector. When no target is set, or the target
 * doesn't implement ITorqueable, ApplyTorque does nothing.
 */
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Core
{
    public class TorqueRouting : MonoBehaviour
    {
        [Implements(typeof(MonoBehaviour), typeof(ITorqueable))]
        [SerializeField]
        private MonoBehaviour m_Target;

        public void ApplyTorque(float torque)
        {
            if (Target != null)
            {
                Target.ApplyTorque(torque);
            }
        }

        public ITorqueable Target { get { return m_Target as ITorqueable; } }
    }
}
