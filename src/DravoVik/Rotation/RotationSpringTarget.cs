/*
 * Aims a Rotatable by recomputing its rest angle on every UpdateTarget call. It then runs
 * RotationSpring's static damping and spring steps and integrates.
 */
using UnityEngine;

namespace DravoVik.Rotation
{
    /// <summary>
    /// Springs the Rotatable toward the direction pointing from this
    /// transform to the Rotatable's position.
    /// </summary>
    public class RotationSpringTarget : MonoBehaviour
    {
        [SerializeField]
        private DravoVik.Core.Rotatable Rotatable;
        
        [SerializeField]
        [Range(0, 1)]
        private float Stiffness;
        
        [SerializeField]
        [Range(0, 1)]
        private float Damping;

        public Transform Transform 
        { 
            get { return transform; } 
        }
        
        public void UpdateTarget() 
        {
            Vector2 restVector = Rotatable.Position - (Vector2)Transform.position;

            // Atan2 gives radians, which are turned into degrees below; a restVector of (0, 1)
            // gives 90°.
            float restAngle = 
                Mathf.Atan2(restVector.y, restVector.x);

            DravoVik.Core.RotationSpring.ApplyDamping(Rotatable, Damping);

            // Passing false compares the rest angle with the local Degrees, not GlobalDegrees.
            DravoVik.Core.RotationSpring.ApplySpringForce(
                Rotatable,
                Stiffness,
                restAngle * Mathf.Rad2Deg,
                false
            );

            Rotatable.ApplyVelocity();
        }
    }
}
