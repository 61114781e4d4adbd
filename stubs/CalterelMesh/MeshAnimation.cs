// Stand-in for the mesh animation library: the animation asset type, with no content.
using UnityEngine;

namespace CalterelMesh
{
    /// <summary>
    /// An asset holding a mesh animation.
    /// </summary>
    public class MeshAnimation : ScriptableObject
    {
    }
}
