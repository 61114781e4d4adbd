/*
 * Marks a point on the nearest EaterMap above this object while activated, and handles an eat. Eat
 * notifies every IEatObserver on this object and its ancestors, then sends a
 * TriggerEatReactionMessage through the rig message dispatcher when one is set. The dispatcher can
 * be filled in automatically by Reset, and the map, observers and mouth layer are looked up lazily
 * and cached.
 */
using TalsaVio.Depth;
using DravoVik.Eating;
using DravoVik.Proximity;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Pieces
{
	[RequireComponent (typeof (Layer))]
	public class EatingMouth : MonoBehaviour, IProximityPoint, IEater
	{
		/// <summary>
		/// Stored as a MonoBehaviour so it can be assigned in the inspector; MessageDispatcher
		/// casts it to the interface and yields null if it does not implement it.
		/// </summary>
		[Implements(typeof (MonoBehaviour), typeof(IRigBehaviourMessageDispatcher))]
		[SerializeField] private MonoBehaviour m_MessageDispatcher;

		[SerializeField] private Layer m_SplatLayer;

		private EaterMap m_EaterMap;

		private IEatObserver[] m_EatObservers;

		private Layer m_MouthLayer;

		/// <summary>
		/// Activate and Deactivate do nothing when no EaterMap is above this object.
		/// </summary>
		public void Activate ()
		{
			if (EaterMap)
			{
                EaterMap.AddPoint(this);
			}
		}

		public void Deactivate ()
		{
			if (EaterMap)
			{
				EaterMap.RemovePoint (this);
			}
		}

		public void Eat (IEdible edible)
		{
			NotifyDidEat(edible);
		}

		public Layer MouthLayer {
			get
			{
				m_MouthLayer
					= m_MouthLayer
					?? GetComponent<Layer> ();
				return m_MouthLayer;
			}
		}

		public Layer SplatLayer {
			get {
				return m_SplatLayer;
			}
		}

		public Vector2 Position {
			get {
				return Transform.position;
			}
		}

		public Transform Transform {
			get {
				return transform;
			}
		}

		private EaterMap EaterMap {
			get {
				m_EaterMap
					= m_EaterMap
					?? GetComponentInParent<EaterMap> ();

				return m_EaterMap;
			}
		}

		/// <summary>
		/// Fetched once on first use, so observers added to ancestors afterwards are not notified.
		/// </summary>
		private IEatObserver[] EatObservers {
			get {
				m_EatObservers
					= m_EatObservers
					?? GetComponentsInParent<IEatObserver> ();

				return m_EatObservers;
			}
		}

		private IRigBehaviourMessageDispatcher MessageDispatcher {
			get {
				return m_MessageDispatcher as IRigBehaviourMessageDispatcher;
			}
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor; an existing
		/// assignment is kept.
		/// </summary>
		private void Reset ()
		{
			m_MessageDispatcher
				= m_MessageDispatcher ?? FindMessageDispatcher () as MonoBehaviour;
		}

		private void NotifyDidEat(IEdible edible)
		{
			foreach (IEatObserver eatObserver in EatObservers)
			{
				eatObserver.OnDidEat (this, edible);
			}

			if (this.MessageDispatcher != null)
			{
				this.MessageDispatcher.DispatchMessage (new TriggerEatReactionMessage (edible));
			}
		}

		/// <summary>
		/// Looks under the nearest RigDriver ancestor, including its descendants; returns null when
		/// there is no RigDriver or no dispatcher below it.
		/// </summary>
		private IRigBehaviourMessageDispatcher FindMessageDispatcher ()
		{
			IRigBehaviourMessageDispatcher
				messageDispatcher = null;

			RigDriver rigDriver = GetComponentInParent<RigDriver>();

			if (rigDriver)
			{
				messageDispatcher = rigDriver.GetComponentInChildren<IRigBehaviourMessageDispatcher> ();
			}

			return messageDispatcher;
		}
	}
}
