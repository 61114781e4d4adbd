/*
 * Adds horizontal velocity to the pan Moveable for tracked targets that sit toward the camera
 * view's side edges, measured from this object's position. Each target keeps an anchor, the x
 * offset nearest this object it has reached. Its pull grows with both its nearness to the view
 * edge and its distance back out from that anchor. The summed pull is scaled by m_Strength, zeroed
 * per target where it would deepen bleed, and trimmed so predicted coasting stops near a margin.
 */
using System.Collections.Generic;
using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Panning
{
    public class PanTargetTracker : MonoBehaviour
    {
        [SerializeField] private PanBounds m_Bounds;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private PanDamper m_Damper;
        [SerializeField] private Moveable m_Moveable;

        [SerializeField][Range(0f, 1f)] private float m_Strength;
        [SerializeField][Range(0f, 1f)] private float m_SafeArea;
        [SerializeField][Range(0f, 1f)] private float m_ResponseFade;

        private Dictionary<Moveable, Vector2> m_Anchors;
        private HashSet<Moveable> m_Targets;

        public void ApplyTrackingForce()
        {
            var totalTrackingResponse = 0f;

            foreach (var target in Targets)
            {
                totalTrackingResponse += GetTrackingResponse(target);
            }

            Moveable.Velocity += ClampTrackingForce(totalTrackingResponse * m_Strength * Vector2.right);
        }

        public void Add(Moveable target)
        {
            if (target && !Targets.Contains(target))
            {
                Targets.Add(target);

                // A new target has no stored anchor, so CalculateAnchor compares against infinity
                // and stores the target's current x offset.
                Anchors.Add(target, CalculateAnchor(target));
            }
        }

        public void Remove(Moveable target)
        {
            if (Targets.Contains(target))
            {
                Targets.Remove(target);

                Anchors.Remove(target);
            }
        }

        public void RecalculateAnchors()
        {
            foreach (var target in Targets)
            {
                // Removing first makes CalculateAnchor ignore the old anchor, so every anchor
                // restarts at its target's current x offset. Only the dictionary changes, so
                // iterating Targets stays valid.
                Anchors.Remove(target);
                Anchors.Add(target, CalculateAnchor(target));
            }
        }

        private Dictionary<Moveable, Vector2> Anchors => m_Anchors = m_Anchors
            ?? new Dictionary<Moveable, Vector2>();
        private Vector2 AnchorOrigin => transform.position;
        private PanBounds Bounds => m_Bounds = m_Bounds
            ?? GetComponent<PanBounds>();
        private Camera Camera => m_Camera = m_Camera
            ? m_Camera : GetComponentInChildren<Camera>();
        private PanDamper Damper => m_Damper = m_Damper
            ?? GetComponent<PanDamper>();
        private Moveable Moveable => m_Moveable = m_Moveable
            ?? GetComponentInChildren<Moveable>();
        private HashSet<Moveable> Targets => m_Targets = m_Targets
            ?? new HashSet<Moveable>();

        // Panning response is limited with scan bleed.
        private float GetTrackingResponse(Moveable target)
        {
            var response = CalculateTrackingResponse(target);

            var bleed = Bounds.GetBleed(Moveable.Position);

            // A target pushing in the same x direction as the current bleed contributes nothing:
            // bleed (2, 0) with response 0.3 gives a dot product of 0.6, so the response becomes
            // 0.
            if (Vector2.Dot(bleed, response * Vector2.right) > 0f)
            {
                response = 0f;
            }

            return response;
        }

        // NOTE: Expects y to be the transversal direction.
        private float CalculateTrackingResponse(Moveable target)
        {
            // Scaling by left keeps only x and flips it, so a target to the right of the origin
            // gets a negative sign below.
            var offset = Vector2.Scale(target.Position - AnchorOrigin, Vector2.left);

            // For an orthographic camera this is half the view width. Aspect 2 and size 5 give 10,
            // and safe area 0.5 gives 5, so a target 7.5 away has distance 2.5 and edgeDistance
            // 0.5.
            var halfWidth = Camera.aspect * Camera.orthographicSize;
            var safeWidth = m_SafeArea * halfWidth;

            var distance = Mathf.Max(0f, offset.magnitude - safeWidth);

            var edgeDistance = distance / (halfWidth - safeWidth);
            var edgeProportion = Mathf.Sign(offset.x) * BrivaLix.Sine.EaseInOut(0f, 1f, Mathf.Clamp01(edgeDistance));

            return edgeProportion * CalculateAnchorResponse(target);
        }

        private float CalculateAnchorResponse(Moveable target)
        {
            Anchors[target] = CalculateAnchor(target);

            // This measures how far the target has moved back out from its anchor, as a fraction
            // of m_ResponseFade: anchor 2.5, target at 3.0 and fade 1 give 0.5.
            var anchorOffset = Vector2.Scale(target.Position - AnchorOrigin - Anchors[target], Vector2.right);
            var anchorProportion = anchorOffset.magnitude / m_ResponseFade;

            return BrivaLix.Sine.EaseInOut(0f, 1f, Mathf.Clamp01(anchorProportion));
        }

        private Vector2 CalculateAnchor(Moveable target)
        {
            var offset = Vector2.Scale(target.Position - AnchorOrigin, Vector2.right);
            var anchorOffset = Anchors.ContainsKey(target) ? Anchors[target] : Mathf.Infinity * Vector2.right;

            // Keeps whichever offset lies closer to the origin in x: a stored 4 becomes 2.5 or -3,
            // but stays 4 against 6.
            var anchor = Mathf.Abs(offset.x) < Mathf.Abs(anchorOffset.x) ? offset : anchorOffset;

            return anchor;
        }

        private Vector2 ClampTrackingForce(Vector2 force)
        {
            if (force != Vector2.zero)
            {
                // Dividing by damping sums the geometric series v, v(1−d), v(1−d)², …, so these
                // values estimate how far the velocity and the force coast before stopping.
                var initialVelocity = Moveable.Velocity / Damper.Damping;
                var averageVelocity = force / Damper.Damping;
                var potentialVelocity = initialVelocity + averageVelocity;

                var overpanPosition = Vector2.Dot(potentialVelocity, Vector2.right) < 0f
                    ? Bounds.MarginLeft : Bounds.MarginRight;
                var overpanDisplacement = overpanPosition - Moveable.Position;

                if (overpanDisplacement.sqrMagnitude < potentialVelocity.sqrMagnitude)
                {
                    // This is the force that would coast exactly to the margin, from (v + f) / d =
                    // displacement, and the step toward it is capped at twice the force's length.
                    // With damping 0.1, zero velocity, force 0.5, x 8 and a right edge at 10, the
                    // displacement of 2 is under 5, so the force becomes 0.2.
                    var maximumOverpan = overpanDisplacement * Damper.Damping - Moveable.Velocity;
                    var restriction = Vector2.ClampMagnitude(maximumOverpan - force, 2f * force.magnitude);

                    force += restriction;
                }
            }

            return force;
        }
    }
}
