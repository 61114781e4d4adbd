/*
 * Marks a staging spot. The serialized SKU and socket tell PieceAttacher which piece to attach
 * where, and the object's world position, without z, is where the piece is placed first.
 */
using UnityEngine;

using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Stagings {
    public class PieceSocketMapping: MonoBehaviour {
        [Subclass(typeof(PieceSKU))]
        [SerializeField]
        private string m_SKU = default(string);

        [SerializeField]
        private Socket m_Socket = default(Socket);

        public string SKU {
            get {
                return m_SKU;
            }
        }

        public Socket Socket {
            get {
                return m_Socket;
            }
        }

        public Vector2 Position {
            get {
                return transform.position;
            }
        }
    }
}
