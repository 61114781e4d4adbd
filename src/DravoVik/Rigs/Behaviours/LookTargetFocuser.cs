/*
 * Once per interval of physics time, scans a horizontal strip around the face for look targets. It
 * picks the nearest one other than the excluded target and dispatches a LookTargetFocusMessage for
 * it up the hierarchy. Targets come from a LookTargetMap found on this object or a parent. When a
 * scan finds nothing, no message is sent and the current focus is left as it is.
 */
using System.Collections.Generic;
using DravoVik.Looking;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Rigs.Behaviours
{
    /// <summary>Focuses its associated look behaviour on a look target.</summary>
    public class LookTargetFocuser : MonoBehaviour, IRigBehaviour, ISerializeFace
    {
        #region Inspector fields

        [SerializeField]
        private Face m_Face;

        [Implements(typeof(MonoBehaviour), typeof(ILookTarget))]
        [SerializeField]
        private MonoBehaviour m_ExcludeTarget;

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Interval;

        [Range(0, 10)]
        [SerializeField]
        private float m_ViewExtent;

        #endregion


        #region Component cache

        private LookTargetMap m_Map;

        #endregion


        #region Properties and setter methods

        private Face Face { get { return m_Face; } }
        private float LastScanTime { get; set; }
        private float TimeSinceScan { get { return UnityEngine.Time.fixedTime - LastScanTime; } }
        private ILookTarget ExcludeTarget { get { return m_ExcludeTarget as ILookTarget; } }
        private LookTargetMap Map { get { m_Map = m_Map ?? GetComponentInParent<LookTargetMap>(); return m_Map; } }
        /// <summary>
        /// Has no y part, so the box built in Scan is a zero-height strip at the face's height.
        /// </summary>
        private Vector2 ViewExtent { get { return m_ViewExtent * Vector2.right; } }

        #endregion


        #region Methods

        public void Activate()
        {
            UpdateLastScanTime();
            // Pulls the last scan time back by a random part of the interval, so focusers
            // activated together spread their scans over different steps.
            RandomizeScanPhase();
        }


        public void Deactivate()
        {
            // Do nothing
        }


        public void UpdateBehaviour()
        {
            if (TimeSinceScan > m_Interval) {
                UpdateLastScanTime();
                Scan();
            }
        }

        private void UpdateLastScanTime()
        {
            LastScanTime = UnityEngine.Time.fixedTime;
        }


        private void RandomizeScanPhase()
        {
            LastScanTime -= Random.value * m_Interval;
        }

        /// <summary>Scans for a nearby look target, and dispatches a focus message if one is found.</summary>
        private void Scan()
        {
            Vector2 min = Face.Position - ViewExtent;
            Vector2 max = Face.Position + ViewExtent;
            List<ILookTarget> targets = Map.GetTargets(min, max);
            ILookTarget target = GetClosestTarget(targets);

            if (target != null) {
                RigBehaviourMessage.Dispatch(this, new LookTargetFocusMessage(target));
            }
        }


        private ILookTarget GetClosestTarget(List<ILookTarget> targets)
        {
            ILookTarget closestTarget = null;
            float closestDistance = float.PositiveInfinity;

            // Takes the excluded target out of the list the map returned before comparing; with no
            // excluded target assigned, this removes a null entry if the list holds one.
            targets.Remove(ExcludeTarget);

            foreach (ILookTarget target in targets) {
                // Uses full 2D distance, unlike the horizontal-only bounds of the scan strip.
                float distance = Vector2.Distance(Face.Position, target.Position);

                // The strict comparison keeps the earlier target when two distances are equal.
                if (distance < closestDistance) {
                    closestDistance = distance;
                    closestTarget = target;
                }
            }

            return closestTarget;
        }

        #endregion
    }
}
