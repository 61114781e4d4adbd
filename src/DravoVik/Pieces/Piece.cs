/*
 * Gathers the settings and sibling components of a piece and exposes them through a set of
 * interfaces. Inspector references to the alignable, floorable, grabbable and socket fall back to
 * a GetComponentInChildren search when empty, while Moveable and Socketable come from this object
 * itself. The SKU is the key that inventory entries and pools use to find pieces of this kind, and
 * the flags and colors are read-only data for the eating and trashing code.
 */
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Flooring;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Trashing;
using DravoVik.Utils.PropertyAttributes;
using UnityEngine;

namespace DravoVik.Pieces
{
	[RequireComponent (typeof (Socketable))]
	public class Piece : MonoBehaviour, 
		IPiece,
		IDraggable,
		IEdible,
		IFloorable,
		ISpotMessageRouter,
		ISocket,
		ISocketable,
		ITrashable,
		IGrabbable,
		IMoveable,
		IMass,
		IAlignable
	{
		/// <summary>
		/// Pools and the inventory catalog are keyed by this value; an empty SKU keeps the piece
		/// out of any pool.
		/// </summary>
		[Header ("Inventory")]
		[Subclass(typeof(PieceSKU))]
		[SerializeField] private string m_SKU;

		[Header ("Core")]
		[SerializeField] private Alignable m_Alignable;
		[SerializeField] private Floorable m_Floorable;
		[SerializeField] private Grabbable m_Grabbable;

		/// <summary>
		/// Limited to 0–10 in the inspector.
		/// </summary>
		[Header ("Mass")]
		[SerializeField, Range (0.0F, 10.0F)] private float m_Mass;

		[Header ("Socket")]
		[SerializeField] private Socket m_Socket;

		[Header ("Spot Messaging")]
		[SerializeField] private SpotMessageRouter m_SpotMessageRouter;

		[Header ("Eating")] 
		[SerializeField] private bool m_IsEdible;
		[SerializeField] private Color[] m_EdibleColors;

		[Header ("Trashing")]
		[SerializeField] private bool m_IsTrashable;

		/// <summary>
		/// Not serialized; filled on first access by GetComponent on this object.
		/// </summary>
		private Moveable m_Moveable;
		private Socketable m_Socketable;

		public string SKU {
			get {
				return m_SKU;
			}
		}
	
		public Alignable Alignable {
			get {
				m_Alignable
					= m_Alignable
					?? GetComponentInChildren<Alignable> ();

				return m_Alignable;
			}
		}

		public Color[] EdibleColors {
			get {
				return m_EdibleColors;
			}
		}

		public Floorable Floorable {
			get {
				m_Floorable
					= m_Floorable 
					?? GetComponentInChildren<Floorable> ();

				return m_Floorable;
			}
		}

		public Grabbable Grabbable {
			get {
				m_Grabbable
					= m_Grabbable
					?? GetComponentInChildren<Grabbable> ();

				return m_Grabbable;
			}
		}

		public bool IsEdible {
			get {
				return m_IsEdible;
			}
		}

		public bool IsTrashable {
			get {
				return m_IsTrashable;
			}
		}

		public float Mass {
			get {
				return m_Mass;
			}
		}

		public Moveable Moveable {
			get {
				m_Moveable
					= m_Moveable
					?? GetComponent<Moveable> ();

				return m_Moveable;
			}
		}

		public Socket Socket {
			get {
				m_Socket
					= m_Socket
					?? GetComponentInChildren<Socket> ();

				return m_Socket;
			}
		}

		/// <summary>
		/// RequireComponent on the class keeps a Socketable on this object for this lookup.
		/// </summary>
		public Socketable Socketable {
			get {
				m_Socketable
					= m_Socketable
					?? GetComponent<Socketable> ();

				return m_Socketable;
			}
		}

		/// <summary>
		/// Unlike the other references, this one has no fallback search.
		/// </summary>
		public SpotMessageRouter SpotMessageRouter {
			get {
				return m_SpotMessageRouter;
			}
		}
	}
}
