/*
 * Registers with SpotManager while enabled and forwards each UpdateDriver call to the child
 * SwingDriver. While enabled it also connects the swing's OnCollide event to
 * SwingCollisionDriver.Shake, so a collision both bounces the swing and shakes the collision rig.
 */
using DravoVik.Spots;
using UnityEngine;

namespace Zoo.Spots.Rides
{
    public class UpdateSwingDriver : MonoBehaviour, ISpotDriver
    {
        private SwingDriver m_SwingDriver;
        private SwingCollisionDriver m_SwingCollisionDriver;

        public void UpdateDriver()
        {
            SwingDriver.UpdateSwingDriver();
        }

        public int DriverPriority => 0;

        private SwingDriver SwingDriver => m_SwingDriver = m_SwingDriver ?? GetComponentInChildren<SwingDriver>();

        private SwingCollisionDriver SwingCollisionDriver => m_SwingCollisionDriver = m_SwingCollisionDriver ?? GetComponentInChildren<SwingCollisionDriver>();

        private void OnEnable()
        {
            SpotManager.Instance.AddDriver(this);
            
            // Both child lookups must succeed here, or enabling throws.
            SwingDriver.Swing.OnCollide += SwingCollisionDriver.Shake;
            
        }

        private void OnDisable()
        {
            SpotManager.Instance.RemoveDriver(this);
            
            // Removes the same handler added on enable so a disabled driver no longer shakes.
            SwingDriver.Swing.OnCollide -= SwingCollisionDriver.Shake;
            
        }
    }
}
