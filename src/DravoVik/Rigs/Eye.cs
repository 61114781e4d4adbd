/*
 * Steers a pupil toward a point inside the eye shape picked by a look vector, moving only part of
 * the way each call. SetShapeMesh swaps the outline that bounds the pupil.
 */
using UnityEngine;

namespace DravoVik.Rigs
{
	public class Eye : MonoBehaviour
	{
		private FacePart Pupil { get { return m_Pupil; } }
		private FacePart Shape { get { return m_Shape; } }

		[SerializeField]
		private FacePart m_Shape;

		[SerializeField]
		private FacePart m_Pupil;

		[Range(0, 1)]
		[SerializeField]
		private float m_PupilResponse;

		public void ApplyLookVector(Vector2 lookVector)
		{
			var target = CalculateTargetPupilOffset(lookVector);

			// A response of 0.5 closes half the remaining distance per call. A response of 0
			// freezes the pupil.
			Pupil.LocalPosition += m_PupilResponse * (target - Pupil.LocalPosition);
		}

		public void SetShapeMesh(Mesh mesh)
		{
			Shape.Mesh = mesh;
		}

		private Vector2 CalculateTargetPupilOffset(Vector2 lookVector)
		{
			// Transform look vector in eye space
			Vector2 lookDir = Pupil.Transform.parent.InverseTransformVector(lookVector);

			// Pupil radius
			var shapeBounds = Shape.MeshBounds;
			float pupilRadius = Pupil.MeshBounds.extents.x;

			// Model Y-axis (vertical) extents
			Vector2 halfExtents = new Vector2();
			halfExtents.x = shapeBounds.extents.x - pupilRadius;
			// Looking up uses the space above the shape's centre and looking down the space below
			// it, so shapes not centred vertically still bound correctly.
			halfExtents.y = lookDir.y > 0f ? shapeBounds.max.y - shapeBounds.center.y : shapeBounds.center.y - shapeBounds.min.y;
			// Clamping at zero stops a shape shorter than the pupil from flipping the offset.
			halfExtents.y = Mathf.Max(0f, halfExtents.y - pupilRadius);

			// With centre (0,0), half extents (0.3,0.2) and lookDir (1,0.5), the result is
			// (0.3,0.1). The look vector's length scales the offset too.
			return (Vector2) shapeBounds.center + Vector2.Scale(halfExtents, lookDir);
		}
	}
}
