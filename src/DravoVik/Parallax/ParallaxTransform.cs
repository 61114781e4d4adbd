/*
 * Keeps a 2D parallax position and parallax depth for an object and converts between them and its
 * world position through the nearest ParallaxProjector above it. Parallax values are stored
 * relative to the nearest ParallaxTransform ancestor and composed through that ancestor's own
 * parallax position, depth and world matrix. Reading ParallaxParent detects reparenting, moves
 * this object's registration to the new parent's child set and rewrites the local values so the
 * absolute ones stay put. ApplyParallaxPosition pushes parallax values to the world position,
 * RefreshParallaxPosition pulls them back from it, and both cascade to registered children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Parallax
{
	public class ParallaxTransform : MonoBehaviour
	{
		/// <summary>
		/// Depth relative to the parallax parent; ParallaxDepth composes it through the parent.
		/// </summary>
		[SerializeField, Range(-100.0F, 100.0F)]
		private float m_LocalParallaxDepth = 0.0F;

		/// <summary>
		/// Position in the parent's parallax space, or absolute parallax space when there is no
		/// parent.
		/// </summary>
		[SerializeField]
		private Vector2 m_LocalParallaxPosition = Vector2.zero;

		[HideInInspector, SerializeField]
		private ParallaxTransform m_ParallaxParent;

		/// <summary>
		/// Last Transform.parent seen by ParallaxParent; a mismatch with the current parent is how
		/// a reparent is detected.
		/// </summary>
		[HideInInspector, SerializeField]
		private Transform m_TransformParent;

		/// <summary>
		/// Found with GetComponentInParent and searched again while null or destroyed.
		/// </summary>
		private ParallaxProjector m_Projector;

		/// <summary>
		/// Children that registered while enabled; these are the ones visited when applying or
		/// refreshing.
		/// </summary>
		private HashSet<ParallaxTransform> m_ParallaxChildren;

		/// <summary>
		/// Back-projects the world position at the current parallax depth; without a projector the
		/// parallax position equals the world position.
		/// </summary>
		public static Vector2 CalculateParallaxPosition (ParallaxTransform parallaxTransform)
		{
			Vector2 parallaxPosition 
				= parallaxTransform.Position;

			if (parallaxTransform.Projector)
			{
				parallaxPosition
					= parallaxTransform.Projector.InverseProjectPoint(
						parallaxTransform.Position, 
						parallaxTransform.ParallaxDepth);
			}

			return parallaxPosition;
		}

		/// <summary>
		/// Projects the parallax position at the current parallax depth to a world position, the
		/// inverse of CalculateParallaxPosition.
		/// </summary>
		public static Vector2 CalculatePosition(ParallaxTransform parallaxTransform)
		{
			Vector2 position
				= parallaxTransform.Position;

			if (parallaxTransform.Projector)
			{
				position
					= parallaxTransform.Projector.ProjectPoint(
						parallaxTransform.ParallaxPosition,
						parallaxTransform.ParallaxDepth);
			}

			return position;
		}

		public event Action<ParallaxTransform> OnDidParallax;

		/// <summary>
		/// Children are visited only when this object moved, so a child under a clean parent is not
		/// checked.
		/// </summary>
		public void ApplyParallaxPosition ()
		{
			if (IsDirty)
			{
				// Moving this object also moves its Unity descendants, which is why the children
				// are checked after it and correct their own positions.
				Position = CalculatePosition (this);

				NotifyDidParallax ();
				ApplyChildParallaxPositions ();
			}
		}


		public void RegisterWithParent ()
		{
			RegisterWithParent (ParallaxParent);
		}


		public void RefreshParallaxPosition ()
		{
			if (IsDirty)
			{
				ParallaxPosition
					= CalculateParallaxPosition (this);

				RefreshChildParallaxPositions ();
			}
		}


		/// <summary>
		/// TransformVector applies rotation and scale but not translation, so the offset is added
		/// to the parallax position. Example: parallax position (1,2), uniform scale 2, no
		/// rotation, point (3,0) gives (7,2).
		/// </summary>
		public Vector2 TransformParallaxPoint (Vector2 parallaxPoint)
		{
			return ParallaxPosition + TransformVector (parallaxPoint);
		}


		public Vector2 InverseTransformParallaxPoint (Vector2 parallaxPoint)
		{
			return InverseTransformVector (parallaxPoint - ParallaxPosition);
		}


		public Vector2 TransformVector (Vector2 vector)
		{
			return (Vector2)Transform.TransformVector (vector);
		}


		public Vector2 InverseTransformVector (Vector2 vector)
		{
			return (Vector2)Transform.InverseTransformVector (vector);
		}


		/// <summary>
		/// Example: ParallaxDepth 5, z scale 2, no rotation, local depth 3 gives 5 + 6 = 11;
		/// InverseTransformParallaxDepth(11) gives (11 - 5) / 2 = 3.
		/// </summary>
		public float TransformParallaxDepth (float parallaxDepth)
		{
			return ParallaxDepth + Transform.TransformVector (parallaxDepth * Vector3.forward).z;
		}


		public float InverseTransformParallaxDepth (float parallaxDepth)
		{
			return Transform.InverseTransformVector ((parallaxDepth - ParallaxDepth) * Vector3.forward).z;
		}

		/// <summary>
		/// Without a projector CalculatePosition returns Position itself, so this is false and
		/// apply and refresh do nothing.
		/// </summary>
		public bool IsDirty {
			get {
				return Position != CalculatePosition (this);
			}
		}

		public ParallaxProjector Projector {
			get {
				if (!m_Projector) {
					m_Projector = GetComponentInParent<ParallaxProjector>();
				}

				return m_Projector;
			}
		}

		/// <summary>
		/// This getter has side effects: on a reparent it re-registers and rewrites the local
		/// parallax values, and every read of ParallaxDepth or ParallaxPosition passes through it.
		/// </summary>
		public ParallaxTransform ParallaxParent {
			get {
				Transform transformParent
					= Transform.parent;

				if (m_TransformParent != transformParent) {

					m_TransformParent
						= transformParent; 

					ParallaxTransform parallaxParent
						= FindParallaxParent ();

					if (m_ParallaxParent != parallaxParent)
					{
						ParallaxTransform previousParent
							= m_ParallaxParent;

						m_ParallaxParent
							= parallaxParent;

						OnParentDidChange (previousParent, parallaxParent);
					}
				}

				return m_ParallaxParent;
			}
		}

		public float ParallaxDepth
		{
			get {
				return
					ParallaxParent
					? ParallaxParent.TransformParallaxDepth (LocalParallaxDepth)
					: LocalParallaxDepth;
			}

			// Stores the depth relative to the parent so that reading ParallaxDepth returns the
			// value set.
			set {
				m_LocalParallaxDepth
					= ParallaxParent
					? ParallaxParent.InverseTransformParallaxDepth (value)
					: value;
			}
		}

		public float LocalParallaxDepth
		{
			get {
				return m_LocalParallaxDepth;
			}

			set {
				m_LocalParallaxDepth
					= value;
			}
		}

		public Vector2 ParallaxPosition
		{
			get {
				return
					ParallaxParent
					? ParallaxParent.TransformParallaxPoint (LocalParallaxPosition)
					: LocalParallaxPosition;
			}

			set {
				m_LocalParallaxPosition
					= ParallaxParent
					? ParallaxParent.InverseTransformParallaxPoint (value)
					: value;
			}
		}

		public Vector2 LocalParallaxPosition
		{
			get {
				return m_LocalParallaxPosition;
			}

			set {
				m_LocalParallaxPosition = value;
			}
		}
		                                 
		/// <summary>
		/// World z of the transform, separate from the parallax depth.
		/// </summary>
		public float Depth {
			get {
				return Transform.position.z;
			}

			set {
				Vector3 position = Transform.position;
				position.z = value;

				Transform.position = position;
			}
		}

		public float LocalDepth {
			get {
				return Transform.localPosition.z;
			}

			set {
				Vector3 localPosition = Transform.localPosition;
				localPosition.z = value;

				Transform.localPosition = localPosition;
			}
		}

		public Vector2 Position
		{
			get {
				return Transform.position;
			}

			set {
				// Translating by the 2D difference keeps the world z unchanged.
				Transform.Translate (value - Position, Space.World);
			}
		}

		public Vector2 LocalPosition
		{
			get {
				return Transform.localPosition;
			}

			set {
				// The z of the assigned Vector2 is zero, so the current local depth is put back.
				Vector3 localPosition = value;
				localPosition.z = LocalDepth;

				Transform.localPosition = localPosition;
			}
		}

		public Transform Transform {
			get {
				return transform;
			}
		}

		private void OnEnable ()
		{
			RegisterWithParent (ParallaxParent);
		}


		private void OnDisable ()
		{
			DeregisterFromParent (ParallaxParent);
		}


		private HashSet<ParallaxTransform> ParallaxChildren
		{
			get {
				m_ParallaxChildren
					= m_ParallaxChildren ?? new HashSet<ParallaxTransform> ();

				return m_ParallaxChildren;
			}
		}


		/// <summary>
		/// Registration moves first; then the local values are rewritten against the new parent.
		/// </summary>
		private void OnParentDidChange (ParallaxTransform previous, ParallaxTransform current)
		{
			DeregisterFromParent (previous);
			RegisterWithParent (current);

			PreserveParallaxPosition (previous, current);
		}


		/// <summary>
		/// Example with unscaled, unrotated parents: previous parent at parallax (1,0) and local
		/// (2,0) give absolute (3,0); a new parent at (5,0) gives local (-2,0). Depth is handled
		/// the same way.
		/// </summary>
		private void PreserveParallaxPosition (ParallaxTransform previousParent, ParallaxTransform currentParent)
		{
			Vector2 parallaxPosition
				= previousParent
				? previousParent.TransformParallaxPoint (LocalParallaxPosition)
				: LocalParallaxPosition;

			float parallaxDepth
				= previousParent
				? previousParent.TransformParallaxDepth (LocalParallaxDepth)
				: LocalParallaxDepth;


			LocalParallaxPosition
				= currentParent
				? currentParent.InverseTransformParallaxPoint (parallaxPosition)
				: parallaxPosition;


			LocalParallaxDepth
				= currentParent
				? currentParent.InverseTransformParallaxDepth (parallaxDepth)
				: parallaxDepth;
		}


		/// <summary>
		/// The set ignores a repeated registration.
		/// </summary>
		private void RegisterWithParent (ParallaxTransform parent)
		{
			if (parent)
			{
				parent.ParallaxChildren.Add (this);
			}
		}


		private void DeregisterFromParent (ParallaxTransform parent)
		{
			if (parent)
			{
				parent.ParallaxChildren.Remove (this);
			}
		}


		/// <summary>
		/// Starts at the parent because GetComponentInParent also checks the object's own
		/// components and would find this one.
		/// </summary>
		private ParallaxTransform FindParallaxParent ()
		{
			return
				Transform.parent
				? Transform.parent.GetComponentInParent<ParallaxTransform> ()
				: null;
		}


		private void ApplyChildParallaxPositions ()
		{
			// A copy, because a child that finds a new parent leaves this set and joins another.
			foreach (ParallaxTransform child in new List<ParallaxTransform> (ParallaxChildren))
			{
				child.ApplyParallaxPosition ();
			}
		}


		private void RefreshChildParallaxPositions ()
		{
			// Copied for the same reason as in ApplyChildParallaxPositions.
			foreach (ParallaxTransform child in new List<ParallaxTransform> (ParallaxChildren))
			{
				child.RefreshParallaxPosition ();
			}
		}

		private void NotifyDidParallax ()
		{
			if (null != OnDidParallax) {
				OnDidParallax (this);
			}
		}

	}
}
