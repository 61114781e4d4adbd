/*
 * Sprays pooled Raindrop splats when something is eaten. CreateBurst spawns m_Density splats in a
 * ring around the eater at its splat layer's depth, tinted by the food's colors. Splats are
 * grouped per Layer. The driver subscribes to a layer's depth changes when its first splat arrives
 * and unsubscribes when its last one leaves. Each frame every splat moves under gravity, shrinks
 * once past the hold, and is repooled below scale 0.01.
 */
using System.Collections.Generic;
using TalsaVio.Depth;
using DravoVik.Effects.Rain;
using CalterelUtils;
using UnityEngine;

namespace DravoVik.Eating 
{
    /// <summary>
    /// Spawns pooled splats around an eater, moves them with gravity, shrinks
    /// them after a hold time, returns them to the pool, and keeps them at their layer's depth.
    /// </summary>
    public class FoodSplatDriver : MonoBehaviour
    {
        /// <summary>
        /// Splats per burst, and also the number of equal ring sectors their directions start from.
        /// </summary>
        [Range(1, 10)]
        [SerializeField]
        private int m_Density;

        [Range(0, 1)]
        [SerializeField]
        private float m_Directionality;

        [Range(0, 1)]
        [SerializeField]
        private float m_Impact;

        [Range(0, 1)]
        [SerializeField]
        private float m_ImpactDeviation;

        [Range(0, 1)]
        [SerializeField]
        private float m_AngleDeviation;

        [Range(0, 0.1f)]
        [SerializeField]
        private float m_Gravity;

        /// <summary>
        /// FrameCount a splat must exceed before it starts shrinking.
        /// </summary>
        [Range(0, 60)]
        [SerializeField]
        private int m_Hold;

        [Range(0, 1)]
        [SerializeField]
        private float m_Decay;

        private RaindropPool m_Pool;

        /// <summary>
        /// Live splats, keyed by the layer they were spawned on. A layer is present only while it
        /// has at least one splat.
        /// </summary>
        private Dictionary<Layer, HashSet<Raindrop>> m_SplatsByLayer;

        private Vector2 Gravity
        {
            get { return m_Gravity * Vector2.down; }
        }

        private RaindropPool Pool
        {
            get {
                m_Pool = m_Pool ?? GetComponentInChildren<RaindropPool>(true);
                return m_Pool;
            }
        }

        private Dictionary<Layer, HashSet<Raindrop>> SplatsByLayer
        {
            get {
                m_SplatsByLayer = m_SplatsByLayer ?? new Dictionary<Layer, HashSet<Raindrop>>();
                return m_SplatsByLayer;
            }
        }

        public void CreateBurst(IEater eater, IEdible edible)
        {
            for (int i = 0; i < m_Density; i++)
            {
                CreateSplat(eater, edible, i);
            }
        }

        private void Update()
        {
            UpdateSplats();
        }

        private void OnLayerDepthChange(Layer layer)
        {
            if (SplatsByLayer.ContainsKey(layer))
            {
                foreach (Raindrop splat in SplatsByLayer[layer])
                {
                    UpdateSplatDepth(splat, layer);
                }
            }
        }

        private void CreateSplat(IEater eater, IEdible edible, int index)
        {                        
            // Nothing is spawned without both parties and a splat layer.
            if (eater == null || edible == null || !eater.SplatLayer)
            {
                return;
            }

            Vector3 position = 
                eater.Position;
            
            // Keeps only the layer's z, so the splat sits at the eater's x and y on the layer's
            // depth.
            Vector3 offset =
                Vector3.Scale(eater.SplatLayer.Transform.position, Vector3.forward);

            // Each splat starts in its own sector, jittered by up to m_AngleDeviation of a sector.
            // Density 4, index 1, deviation 0.5, random 0.6 and a negative sign give (1 − 0.3) ×
            // 90 = 63°.
            float angle = (
                    index + m_AngleDeviation * Random.value * MathUtil.RandomSign()
                ) * 360f / m_Density;
            
            // Impact 0.5, deviation 0.2, random 0.5 and a positive sign give a speed of 0.55.
            float impact = m_Impact *
                (1 + m_ImpactDeviation * Random.value * MathUtil.RandomSign());

            Vector2 velocity = Quaternion.AngleAxis(angle, Vector3.forward) *
                Vector2.right * impact;

            // Adds a share of the vector from the food to the eater, tilting the whole burst in
            // that direction.
            velocity += m_Directionality * (eater.Position - edible.Moveable.Position);

            Color color = GetEdibleColor(edible, index);
            Raindrop splat = Pool.Depool();

            // If the pool returns nothing, this splat is skipped.
            if (splat)
            {
                splat.Moveable.Transform.position = position + offset;
                splat.Moveable.Velocity = velocity;
                AddSplat(eater.SplatLayer, splat);
                ColorSplat(splat, color);
                // Moves the new splat once, so it already advances in the frame it appears.
                UpdateSplat(splat);
            }
        }

        private void AddSplat(Layer layer, Raindrop splat)
        {
            if (!SplatsByLayer.ContainsKey(layer))
            {
                SplatsByLayer.Add(layer, new HashSet<Raindrop>());
                SubscribeToLayer(layer);
            }

            SplatsByLayer[layer].Add(splat);
        }

        private void RemoveSplat(Layer layer, Raindrop splat)
        {
            if (SplatsByLayer.ContainsKey(layer))
            {
                HashSet<Raindrop> splats = SplatsByLayer[layer];
                splats.Remove(splat);

                // Dropping an emptied set also detaches the layer's handler, so empty layers stop
                // calling back.
                if (splats.Count == 0)
                {
                    SplatsByLayer.Remove(layer);
                    UnsubscribeFromLayer(layer);
                }
            }

            splat.Repool();
        }

        private void UpdateSplats()
        {
            // Keys are copied first because removing a layer's last splat removes its key, and
            // changing a Dictionary while enumerating it throws.
            Layer[] layers = new Layer[SplatsByLayer.Keys.Count];
            SplatsByLayer.Keys.CopyTo(layers, 0);

            foreach (Layer  layer in layers)
            {
                UpdateSplatsByLayer(layer);
            }
        }

        private void UpdateSplatsByLayer(Layer layer)
        {
            HashSet<Raindrop> splats = SplatsByLayer[layer];
            
            // Copied for the same reason: RemoveSplat edits this set during the loop.
            Raindrop[] list = new Raindrop[splats.Count];
            splats.CopyTo(list);

            foreach (Raindrop splat in list) {
                UpdateSplat(splat);
                UpdateDecay(splat);

                if (DetectDecay(splat))
                {
                    RemoveSplat(layer, splat);
                }
            }
        }

        private void UpdateSplat(Raindrop splat)
        {
            splat.UpdateRaindrop(Gravity);
        }

        private void UpdateDecay(Raindrop splat)
        {
            // With m_Decay 0.1, a scale of 1 falls below 0.01 after 44 shrinking frames. An
            // m_Decay of 0 never removes a splat.
            if (splat.FrameCount > m_Hold)
            {
                 splat.Scale *= 1 - m_Decay;
            }
        }

        private bool DetectDecay(Raindrop splat)
        {
            return splat.Scale < 0.01f;
        }

        private Color GetEdibleColor(IEdible edible, int index)
        {
            Color color = Color.white;

            if (edible.EdibleColors.Length > 0)
            {
                // Colors cycle by index: 3 colors and density 5 give colors 0, 1, 2, 0, 1. An
                // empty array leaves white.
                color = edible.EdibleColors [index % edible.EdibleColors.Length];
            }

            return color;
        }

        private void ColorSplat(Raindrop splat, Color color)
        {
            splat.Colorer.Color = color;
        }

        private void UpdateSplatDepth(Raindrop splat, Layer layer)
        {
            Vector3 offset =
                (layer.Transform.position - splat.Moveable.Transform.position);

            splat.Moveable.Transform.position +=
                Vector3.Scale(offset, Vector3.forward);
        }

        private void SubscribeToLayer(Layer layer)
        {
            // Removing first means a layer never holds this handler twice, since removing an
            // absent handler has no effect.
            UnsubscribeFromLayer(layer);

            if (layer)
            {
                layer.OnDepthDidChange += OnLayerDepthChange;
            }
        }

        private void UnsubscribeFromLayer(Layer layer)
        {
            if (layer)
            {
                layer.OnDepthDidChange -= OnLayerDepthChange;
            }
        }
    }
}
