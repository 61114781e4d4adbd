/*
 * Runs one swing each spot update and handles its bounce off the obstacle. UpdateSwingDriver steps
 * the dragger, the pendulum, the collision check, the dock and both rope targets in that order.
 * Awake subscribes SwingCollision to the swing's OnCollide. That handler pushes the seat back out
 * by its overlap, reverses and scales its angular velocity, and releases the player's grab.
 */
using UnityEngine;

using DravoVik.Spots;
using DravoVik.Rigs;
using DravoVik.Core;
using DravoVik.Sockets;
using DravoVik.Rotation;

using System;

namespace Zoo.Spots.Rides
{
    public class SwingDriver : RigDriver
    {
        public Action<float> OnCollision;

        [SerializeField] public Moveable Moveable;
        [SerializeField] private Rotatable Rotatable;
        [SerializeField] private MoveableDock Dock;
        [Range(0, 180)]
        [SerializeField] public float AngleLimit;


        [Header("Collision")]
        [SerializeField] public Swing Swing;
        [Range(0, 2)]
        [SerializeField] private float m_BounceForce;
        public Grabbable m_Grabbable;

        [Header("Ropes")]
        [SerializeField] private RotationSpringTarget LeftRope;
        [SerializeField] private RotationSpringTarget RightRope;
        

        private SwingDragger m_SwingDragger;
        private Pendulum m_Pendulum;
        
        private SwingDragger Dragger => m_SwingDragger = m_SwingDragger ?? GetComponentInChildren<SwingDragger>();
        private Pendulum Pendulum => m_Pendulum = m_Pendulum ?? GetComponentInChildren<Pendulum>();

        private void Awake() 
        {
            this.Swing.OnCollide += this.SwingCollision;
        }

        public void UpdateSwingDriver()
        {
            // The drag sets velocity before the pendulum step, and the collision check runs after
            // it so it sees the updated position.
            Dragger.UpdateDragger();
            Pendulum.ApplyPendulum();
            this.Swing.UpdateSwing();
            Dock.UpdateDock();
            LeftRope.UpdateTarget();
            RightRope.UpdateTarget();
        }

        private void SwingCollision(Swing swing)
        {
            // After a bounce the velocity becomes positive, so contacts on following updates while
            // still overlapping are ignored rather than reversed again.
            if (Rotatable.AngularVelocity > 0)
                return;

            // h is zero or negative during a collision. For example, collision x 1.8 against
            // obstacle x 2.0 gives h = -0.2, so the linear velocity below is (0.2, 0), which
            // pushes the seat back by the overlap.
            float h = swing.CollisionPosition.x - swing.ObstaclePosition.x;
            float angularVelocity = Rotatable.AngularVelocity;
            Rotatable.LinearVelocity = -Vector2.right * h;
            Rotatable.ApplyVelocity();
            // The dock is re-updated so attached parts follow the corrected position at once.
            Dock.UpdateDock();
            
            //Collision Response
            Rotatable.AngularVelocity = -angularVelocity * m_BounceForce;
            
            // m_Grabbable must be assigned; a collision always ends the current drag.
            m_Grabbable.Release(m_Grabbable.Touch);
        }
        

    }
}
