/*
 * Owns the current behaviour of a rig part and switches it, deactivating the old one and
 * activating the new one. When asked, it runs the current behaviour's per-step update. It also
 * fans messages out to every receiver on this object and its children. On enable it force-restarts
 * the serialized behaviour and registers with the nearest RigDriver on this object or a parent; on
 * disable it deactivates the behaviour and deregisters.
 */
using System.Collections.Generic;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Updates its associated behaviour and registers with the rig driver.</summary>
    public class RigBehaviourDriver : MonoBehaviour, IPartDriver, IRigBehaviourMessageDispatcher
    {
        #region Inspector fields

        [Implements(typeof(MonoBehaviour), typeof(IRigBehaviour))]
        [SerializeField]
        private MonoBehaviour m_Behaviour;

        [Range(-10, 10)]
        [SerializeField]
        private int m_DriverPriority = 0;

        #endregion


        #region Component cache

        private RigDriver m_RigDriver;

        /// <summary>
        /// Collected once, on the first dispatch, so receivers added later are not reached.
        /// </summary>
        private IRigBehaviourMessageReceiver[] m_Receivers;

        #endregion


        #region Properties and setter methods

        public IRigBehaviour Behaviour
        {
            get { return m_Behaviour as IRigBehaviour; }
            set { SetBehaviour(value, force: false); }
        }
        
        public int DriverPriority { get { return m_DriverPriority; } }
        private RigDriver RigDriver { get {
            m_RigDriver = m_RigDriver ?? GetComponentInParent<RigDriver>();
            return m_RigDriver;
        } }

        private IRigBehaviourMessageReceiver[] Receivers { get {
            m_Receivers = m_Receivers ?? GetComponentsInChildren<IRigBehaviourMessageReceiver>();
            return m_Receivers; } }

        /// <summary>
        /// The old behaviour is deactivated only when it is left, or restarted by force; the same
        /// one again keeps running.
        /// </summary>
        public void SetBehaviour(IRigBehaviour behaviour, bool force) {
            if (force || behaviour != Behaviour) {
                Deactivate(Behaviour);
            }
            // Activate repeats the same check, so setting the current behaviour again without
            // force neither deactivates nor restarts it. A null behaviour clears the slot after
            // the old one is deactivated.
            Activate(behaviour, force);
        }

        #endregion


        #region Methods

        public void DispatchMessage(RigBehaviourMessage message)
        {
            foreach (IRigBehaviourMessageReceiver receiver in Receivers) {
                receiver.ReceiveMessage(message);
            }
        }


        public void UpdateDriver()
        {
            if (Behaviour != null) {
                Behaviour.UpdateBehaviour();
            }
        }

        private void OnEnable()
        {
            // Forced so that the serialized behaviour starts again on every enable, even though it
            // is already the current one.
            Activate(Behaviour, force: true);
            RegisterWithRigDriver(RigDriver);
        }

        private void OnDisable()
        {
            Deactivate(Behaviour);
            DeregisterFromRigDriver(RigDriver);
        }

        private void RegisterWithRigDriver(RigDriver driver)
        {
            if (driver) {
                driver.Add(this);
            }
        }

        private void DeregisterFromRigDriver(RigDriver driver)
        {
            if (driver) {
                driver.Remove(this);
            }
        }

        /// <summary>
        /// Stores the behaviour before calling its Activate, so the driver already reports it as
        /// current while it starts.
        /// </summary>
        private void Activate(IRigBehaviour behaviour, bool force = false)
        {
            if (behaviour != null) {
                if (force || behaviour != Behaviour) {
                    m_Behaviour = behaviour as MonoBehaviour;
                    behaviour.Activate();
                }
            } else {
                // No behaviour: the one left is not updated any more.
                m_Behaviour = null;
            }
        }

        private void Deactivate(IRigBehaviour behaviour)
        {
            if (behaviour != null) { 
                behaviour.Deactivate();
            }
        }

        #endregion
    }
}
