/*
 * Produces droppings from pieces that eat while seated in a given socket. OnDidEat counts meals
 * for each eater in the pooping list. If the eater is rooted in the socket, it uses the edible's
 * mapped output, or the default poop SKU after enough meals. A coroutine waits the delay, then
 * launches the poop from the eater's butt anchor, or stashes it if the eater has left. Each frame
 * the Dropper and Floorer move launched poops until they are floored, and then they are attached
 * to the socket.
 */
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Flooring;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Utils.PropertyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DravoVik.Audio;

namespace DravoVik.Pooping
{
    [RequireComponent(typeof(MapPieceSpawner))]
    public class PoopDriver : MonoBehaviour
    {
        #region Private Member Data

        [SerializeField]
        private GameObject m_Audio;
        [SerializeField]
        private Socket m_Socket;
        [SerializeField]
        private Dropper m_Dropper;
        [SerializeField]
        private Floorer m_Floorer;
        [SerializeField]
        private PieceSKUList m_PoopingPieceList;
        [Subclass(typeof(PieceSKU))]
        [SerializeField]
        private string m_PoopSKU = default(string);

        [Range(1, 100)]
        [SerializeField]
        private int m_Rarity;
        [Range(0.0f, 3.0f)]
        [SerializeField]
        private float m_Delay;
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_Force;
        [Range(0.0f, 180.0f)]
        [SerializeField]
        private float m_MinAngle = 0.0f;
        [Range(0.0f, 180.0f)]
        [SerializeField]
        private float m_MaxAngle;

        private HashSet<IPiece> m_Poops;
        private MapPieceSpawner m_Spawner;
        private Dictionary<IPiece, int> m_PooperEatCounts;

        #endregion

        #region Public Methods

        public void OnDidEat(IEater mouth, IEdible edible)
        {
            // The eater piece is found by walking up the hierarchy from the mouth component.
            IPiece eater = (mouth as Component).GetComponentInParent<IPiece>();
            if (IsPoopingPiece(eater))
            {
                // The count rises for every meal of a listed piece, even one eaten outside the
                // socket.
                IncrementEatCount(eater);
                if (IsInsidePoopingSocket(eater))
                {
                    IPiece poop = Spawner.Spawn(edible as IPiece);
                    // A mapped output always wins. The default SKU is used only when the map gives
                    // nothing and the count has reached m_Rarity; with rarity 3, the third meal
                    // without a mapped output yields the default poop.
                    if ((poop == null) && CheckEatCount(eater))
                        poop = PieceManager.Instance.GetPiece(m_PoopSKU);
                    StartCoroutine(AddPoopAfterDelay(poop, eater, m_Delay));
                }
            }
        }

        #endregion

        #region Private Properties

        private Dropper Dropper
        {
            get { return m_Dropper; }
        }

        private Floorer Floorer
        {
            get { return m_Floorer; }
        }

        private PieceSKUList PoopingPieceList
        {
            get { return m_PoopingPieceList; }
        }

        private Dictionary<IPiece, int> PooperEatCounts
        {
            get
            {
                m_PooperEatCounts = m_PooperEatCounts ?? new Dictionary<IPiece, int>();
                return m_PooperEatCounts;
            }
        }

        private HashSet<IPiece> Poops
        {
            get
            {
                m_Poops = m_Poops ?? new HashSet<IPiece>();
                return m_Poops;
            }
        }

        private Socket Socket
        {
            get { return m_Socket; }
        }

        private MapPieceSpawner Spawner
        {
            get
            {
                m_Spawner = m_Spawner ?? GetComponent<MapPieceSpawner>();
                return m_Spawner;
            }
        }

        #endregion

        #region Event Handlers

        private void Update()
        {
            UpdatePoops();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Waits whole frames until at least delay seconds of fixedTime have passed; a null poop
        /// ends the coroutine at once.
        /// </summary>
        private IEnumerator AddPoopAfterDelay(IPiece poop, IPiece pooper, float delay)
        {
            if (poop == null)
                yield break;

            float t = UnityEngine.Time.fixedTime;
            while ((UnityEngine.Time.fixedTime - t) < delay)
                yield return null;

            if (IsInsidePoopingSocket(pooper))
            {
                // Clearing here means any delivered poop, mapped or default, restarts that eater's
                // count.
                ClearEatCount(pooper);
                AddPoop(poop, pooper);
            }
            else
                PieceManager.Instance.StashPiece(poop);
        }

        private bool IsPoopingPiece(IPiece piece)
        {
            return (piece != null) && PoopingPieceList.Contains(piece.SKU);
        }

        private bool IsInsidePoopingSocket(IPiece piece)
        {
            // Compares the socket holding the root of the piece's socket chain, so a piece nested
            // inside another socketed piece still counts.
            return (piece != null) && (piece.Socketable.Root.Socket == Socket);
        }

        private void IncrementEatCount(IPiece piece)
        {
            if (!PooperEatCounts.ContainsKey(piece))
                PooperEatCounts.Add(piece, 0);
            ++PooperEatCounts[piece];
        }

        private bool CheckEatCount(IPiece piece)
        {
            return PooperEatCounts.ContainsKey(piece) &&
                (PooperEatCounts[piece] >= m_Rarity);
        }

        private void ClearEatCount(IPiece piece)
        {
            if (PooperEatCounts.ContainsKey(piece))
                PooperEatCounts[piece] = 0;
        }

        private void AddPoop(IPiece poop, IPiece pooper)
        {
            TalsaVio.Depth.Layer parent = Socket.Layer;
            TalsaVio.Depth.Layer pooperLayer = pooper.Socketable.Layer;
            TalsaVio.Depth.Layer poopLayer = poop.Socketable.Layer;
            // The poop's layer is inserted at the eater's index within the socket's layer, placing
            // it next to the eater in depth order.
            int index = parent.IndexOf(pooperLayer);
            parent.Insert(index, poopLayer);

            poop.Moveable.Position =
                AlignableUtil.GetAnchor(pooper, typeof(ButtAnchor)).Position;
            poop.Moveable.Velocity = RandomPoopVelocity();

            Poops.Add(poop);

            AudioUtil.PlayAudio(m_Audio);
        }

        private void UpdatePoops()
        {
            // Iterates over a copy because UpdatePoop removes floored poops from the set, and
            // changing a HashSet during a foreach over it throws.
            IPiece[] poops = new IPiece[Poops.Count];
            Poops.CopyTo(poops);
            foreach (IPiece poop in poops)
                UpdatePoop(poop);
        }

        private void UpdatePoop(IPiece poop)
        {
            Dropper.ApplyDropper(poop);
            Floorer.ApplyFloorer(poop);

            if (FloorableUtil.IsFloored(poop))
            {
                TalsaVio.Depth.Layer parent = Socket.Layer;
                TalsaVio.Depth.Layer poopLayer = poop.Socketable.Layer;
                // The poop's index is read before Attach and reinserted after it, so attaching
                // does not change its depth position.
                int index = parent.IndexOf(poopLayer);
                Socket.Attach(poop);
                Poops.Remove(poop);
                parent.Insert(index, poopLayer);
            }
        }

        private Vector2 RandomPoopVelocity()
        {
            float range = m_MaxAngle - m_MinAngle;
            // The angle's size lies between the min and max with a random sign. With min 10, max
            // 40 and Random.value 0.5, it is ±25 degrees from straight down, and the result is
            // scaled by m_Force.
            float angle = CalterelUtils.MathUtil.RandomSign() *
                (m_MinAngle + range * Random.value);
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            return m_Force * (rotation * Vector2.down);
        }

        #endregion
    }
}
