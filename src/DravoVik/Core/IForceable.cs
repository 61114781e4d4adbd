using UnityEngine;

namespace DravoVik.Core
{
    public interface IForceable
    {
        void ApplyForce(Vector2 force);
    }
}
