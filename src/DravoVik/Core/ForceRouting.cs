/*
 * Passes forces on to a component picked in the inspector. When no target is set, or the target
 * doesn't implement IForceable, ApplyForce does nothing.
 */
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Core
{
    public class ForceRouting : MonoBehaviour
    {
        [Implements(typeof(MonoBehaviour), typeof(IForceable))]
        [SerializeField]
        private MonoBehaviour m_Target;

        public void ApplyForce(Vector2 force)
        {
            if (Target != null)
            {
                Target.ApplyForce(force);
            }
        }

        public IForceable Target
        { 
            get { return m_Target as IForceable; }
        }
    }
}
