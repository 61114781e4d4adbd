/*
 * Wraps a rig body part, exposing its key, the mesh of the first MeshFilter in its children, that
 * mesh's bounds and its 2D local position.
 */
using UnityEngine;

namespace DravoVik.Rigs
{
	public class BodyPart : MonoBehaviour
	{
		public BodyPartKey Key { get { return m_Key; } }
		public Mesh Mesh { get { return MeshFilter.sharedMesh; } set { MeshFilter.sharedMesh = value; } }
		/// <summary>
		/// Without a mesh, this is an empty Bounds at the origin.
		/// </summary>
		public Bounds MeshBounds { get { return Mesh ? Mesh.bounds : new Bounds(); } }
		/// <summary>
		/// The setter adds only the XY difference, so the local Z is preserved.
		/// </summary>
		public Vector2 LocalPosition { get { return Transform.localPosition; } set { Transform.localPosition += (Vector3) (value - LocalPosition); } }
		public Transform Transform { get { return transform; } }

		private MeshFilter MeshFilter { get { m_MeshFilter = m_MeshFilter ?? GetComponentInChildren<MeshFilter>(); return m_MeshFilter; } }

		[SerializeField]
		private BodyPartKey m_Key;

		private MeshFilter m_MeshFilter;
    }
}
