/*
 * Marks a point on a piece; alignment uses its world position with only x and y.
 */
using UnityEngine;

namespace DravoVik.Core
{
    public class AlignableAnchor : MonoBehaviour
    {
        public Vector2 Position
        {
            get { return Transform.position; }
        }
        public Transform Transform
        {
            get { return transform; }
        }
    }
}
