/*
 * Bends a tire swing's branch in response to pushes. While enabled it is registered as a spot
 * driver and listens to each serialized SnappingForce, feeding every pushed force into a child
 * RotationSpring. ApplyForce feeds that spring directly. Each update steps the spring, bends the
 * mesh by the branch angle spread over its length and rotates the dock to match. It then updates
 * the dock. Child components are found on first use and cached.
 */
using DravoVik.Core;
using DravoVik.Effects.Bendy;
using DravoVik.Sockets;
using DravoVik.Spots;
using UnityEngine;

namespace Zoo.Spots.TireSwing
{
    public class TireSwingBranch : MonoBehaviour, ISpotDriver
    {
        [SerializeField]
        private SnappingForce[] m_SnappingForces;

        private BendyDock m_BendyDock;
        private BendyMesh m_BendyMesh;
        private Rotatable m_Rotatable;
        private RotationSpring m_Spring;

        public void ApplyForce(Vector2 force)
        {
            // Forwards straight to the spring; the effect shows on the next UpdateBranch.
            Spring.ApplyForce(force);
        }

        public void UpdateBranch()
        {
            // The spring steps first so the mesh and dock read this update's angle.
            Spring.ApplySpring();
            // Bend per unit length: 12 degrees over a length of 3 gives 4.
            BendyMesh.BendAmount = Rotatable.Degrees / Rotatable.Length;
            // The dock's local rotation follows the branch so docked parts stay on the bent end.
            BendyDock.Transform.localRotation = Rotatable.Rotation;
            BendyDock.UpdateDock();
        }

        public void UpdateDriver() { UpdateBranch(); }

        public int DriverPriority => 0;

        private BendyDock BendyDock => m_BendyDock = m_BendyDock ?? GetComponentInChildren<BendyDock>();

        private BendyMesh BendyMesh => m_BendyMesh = m_BendyMesh ?? GetComponentInChildren<BendyMesh>();

        private Rotatable Rotatable => m_Rotatable = m_Rotatable ?? GetComponentInChildren<Rotatable>();

        private RotationSpring Spring => m_Spring = m_Spring ?? GetComponentInChildren<RotationSpring>();

        private SnappingForce[] SnappingForces => m_SnappingForces;

        private void OnEnable()
        {
            SpotManager.Instance.AddDriver(this);
            // The array must be assigned, and null entries are skipped by the check in
            // SubscribeToSnappingForce.
            foreach (var force in SnappingForces)
            {
                SubscribeToSnappingForce(force);
            }
        }

        private void OnDisable()
        {
            SpotManager.Instance.RemoveDriver(this);
            foreach (var force in SnappingForces)
            {
                UnsubscribeFromSnappingForce(force);
            }
        }

        private void OnForceAt(Vector2 force, Vector2 point)
        {
            // Only the force is used; the contact point does not change the response.
            Spring.ApplyForce(force);
        }

        // Setup
        
        private void SubscribeToSnappingForce(SnappingForce force)
        {
            // Removing first prevents duplicate handlers after repeated enables.
            UnsubscribeFromSnappingForce(force);
            if (force)
            {
                force.OnForceAt += OnForceAt; 
            }
        }
        
        private void UnsubscribeFromSnappingForce(SnappingForce force)
        {
            if (force)
            {
                force.OnForceAt -= OnForceAt; 
            }
        }
    }
}
