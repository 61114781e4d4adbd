/*
 * Holds a list of socketable pieces under this transform and keeps running totals of how many
 * pieces, and how much mass, sit anywhere below it. Attach first removes a piece from any socket
 * it already occupies. It then sends will-attach notifications, adds the piece to the list and the
 * layer, and sends content-added and did-attach. Detach mirrors this order. Each socket learns its
 * parent socket from the will-attach and will-detach events of the Socketable obtained from its
 * Owner, and both the "InChildren" events and the nested totals are passed up that parent chain.
 */
using System;
using System.Collections.Generic;
using TalsaVio.Depth;
using UnityEngine;

namespace DravoVik.Sockets
{
    /// <summary>
    /// A socketable's socket.
    /// </summary>
    [RequireComponent(typeof(Layer))]
    public class Socket : MonoBehaviour
    {
        /// <summary>
        /// Lower bound applied by the Scale setter, so the transform never gets a zero or negative
        /// scale.
        /// </summary>
        private const float MIN_SCALE = 0.01f;

        #region Member Variables
        /// <summary>
        /// Kept in attach order and created lazily by the Contents property.
        /// </summary>
        private List<ISocketable> m_Contents;
        private Layer m_Layer;
        /// <summary>
        /// Counts every piece nested at any depth below this socket, including pieces held by the
        /// sockets of attached pieces, and is changed on every ancestor as well.
        /// </summary>
        private int m_NestedChildCount;
        private float m_NestedChildMass;
        private ISocket m_Owner;
        /// <summary>
        /// Set only by the Socketable event handlers and RefreshParentSocket, not read from the
        /// transform hierarchy.
        /// </summary>
        private Socket m_ParentSocket;
        #endregion


        #region Events
        public event Action<Socket, ISocketable> OnWillAttach;
        public event Action<Socket, ISocketable> OnContentAdded;
        public event Action<Socket, ISocketable> OnDidAttach;
        public event Action<Socket, ISocketable> OnWillDetach;
        public event Action<Socket, ISocketable> OnDidDetach;
        /// <summary>
        /// The four InChildren events fire on this socket and on every ancestor, and their first
        /// argument is the socket where the change actually happened.
        /// </summary>
        public event Action<Socket, ISocketable> OnWillAttachInChildren;
        public event Action<Socket, ISocketable> OnDidAttachInChildren;
        public event Action<Socket, ISocketable> OnWillDetachInChildren;
        public event Action<Socket, ISocketable> OnDidDetachInChildren;
        #endregion


        #region Methods
        /// <summary>
        /// Does nothing when the piece has no live Socketable or is already here.
        /// Will-notifications run before the list changes, and did-notifications run after.
        /// </summary>
        public void Attach(ISocketable piece)
        {
            // The double negation uses Unity's object-to-bool conversion, so a destroyed
            // Socketable counts as missing.
            if (!!SocketableUtil.GetSocketable(piece) && !Contains(piece))
            {
                // The previous socket's full Detach runs first, so its totals and events settle
                // before this socket adds the piece.
                DetachFromPrevious(piece);
                NotifyWillAttach(piece);
                AttachContent(piece);
                NotifyContentAdded(piece);
                NotifyDidAttach(piece);
            }
        }

        /// <summary>
        /// Calling it with a piece that is not held here does nothing, so there are no events and
        /// no changes to the totals.
        /// </summary>
        public void Detach(ISocketable piece)
        {
            if (Contains(piece))
            {
                NotifyWillDetach(piece);
                DetachContent(piece);
                NotifyDidDetach(piece);
            }
        }

        public bool Contains(ISocketable piece)
        {
            return Contents.Contains(piece);
        }

        /// <summary>
        /// Reads the current parent socket before subscribing, so a socket enabled while already
        /// attached still points at the right parent.
        /// </summary>
        private void OnEnable()
        {
            RefreshParentSocket(Socketable);
            SubscribeToSocketable(Socketable);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocketable(Socketable);
        }

        private void NotifyWillAttach(ISocketable piece)
        {
            // The piece's own Socketable is told before this socket's listeners and ancestors.
            piece.Socketable.NotifyWillAttach(this);
            if (OnWillAttach != null) OnWillAttach(this, piece);
            NotifyWillAttachInChildren(this, piece);
        }

        private void NotifyContentAdded(ISocketable piece)
        {
            if (OnContentAdded != null) OnContentAdded(this, piece);
        }

        private void NotifyDidAttach(ISocketable piece)
        {
            piece.Socketable.NotifyDidAttach(this);
            if (OnDidAttach != null) OnDidAttach(this, piece);
            NotifyDidAttachInChildren(this, piece);
        }

        private void NotifyWillDetach(ISocketable piece)
        {
            piece.Socketable.NotifyWillDetach(this);
            if (OnWillDetach != null) OnWillDetach(this, piece);
            NotifyWillDetachInChildren(this, piece);
        }

        private void NotifyDidDetach(ISocketable piece)
        {
            piece.Socketable.NotifyDidDetach(this);
            if (OnDidDetach != null) OnDidDetach(this, piece);
            NotifyDidDetachInChildren(this, piece);
        }

        /// <summary>
        /// Recurses up the parent chain and passes the originating socket unchanged to each level.
        /// </summary>
        private void NotifyWillAttachInChildren(Socket socket, ISocketable piece)
        {
            if (OnWillAttachInChildren != null) OnWillAttachInChildren(socket, piece);
            if (!!ParentSocket) ParentSocket.NotifyWillAttachInChildren(socket, piece);
        }

        private void NotifyDidAttachInChildren(Socket socket, ISocketable piece)
        {
            if (OnDidAttachInChildren != null) OnDidAttachInChildren(socket, piece);
            if (!!ParentSocket) ParentSocket.NotifyDidAttachInChildren(socket, piece);
        }

        private void NotifyWillDetachInChildren(Socket socket, ISocketable piece)
        {
            if (OnWillDetachInChildren != null) OnWillDetachInChildren(socket, piece);
            if (!!ParentSocket) ParentSocket.NotifyWillDetachInChildren(socket, piece);
        }

        private void NotifyDidDetachInChildren(Socket socket, ISocketable piece)
        {
            if (OnDidDetachInChildren != null) OnDidDetachInChildren(socket, piece);
            if (!!ParentSocket) ParentSocket.NotifyDidDetachInChildren(socket, piece);
        }

        private void AttachContent(ISocketable piece)
        {
            Contents.Add(piece);
            // Totals are updated before reparenting, while the piece's own nested totals are still
            // intact.
            UpdateNestedChildFields(piece, +1);
            piece.Moveable.SetParent(Transform);
            // Resets local scale and rotation so the piece takes this socket's scale rather than
            // keeping its old one.
            piece.Moveable.Transform.localScale = Vector3.one;
            piece.Moveable.Transform.localRotation = Quaternion.identity;
            Layer.Add(piece.Socketable.Layer);
        }

        private void DetachContent(ISocketable piece)
        {
            Contents.Remove(piece);
            UpdateNestedChildFields(piece, -1);
            // A null parent moves the piece to the scene root.
            piece.Moveable.SetParent(null);
            piece.Moveable.Transform.localScale = Vector3.one;
            piece.Moveable.Transform.localRotation = Quaternion.identity;
            Layer.Remove(piece.Socketable.Layer);
        }

        private void DetachFromPrevious(ISocketable piece)
        {
            if (!!piece.Socketable.Socket)
            {
                piece.Socketable.Socket.Detach(piece);
            }
        }

        // Simple references, fast access. Works because the Socket is Leaf of the Socketable

        private void OnParent(Socket socket, Socketable socketable)
        {
            // This stores the socket that the owning Socketable is attaching to, which becomes the
            // target for upward propagation.
            m_ParentSocket = socket;
        }

        private void OnDeparent(Socket socket, Socketable socketable)
        {
            // Cleared at will-detach, so later events and total changes stop at this socket
            // instead of reaching the old parent.
            m_ParentSocket = null;
        }

        private void RefreshParentSocket(Socketable socketable)
        {
            if (!!socketable) m_ParentSocket = socketable.Socket;
        }

        private void SubscribeToSocketable(Socketable socketable)
        {
            // Removing first means repeated OnEnable calls never stack duplicate handlers.
            UnsubscribeFromSocketable(socketable);
            if (!!socketable)
            {
                socketable.OnWillAttach += OnParent;
                socketable.OnWillDetach += OnDeparent;
            }
        }

        private void UnsubscribeFromSocketable(Socketable socketable)
        {
            if (!!socketable)
            {
                socketable.OnWillAttach -= OnParent;
                socketable.OnWillDetach -= OnDeparent;
            }
        }

        private ISocket FindOwner()
        {
            ISocket owner = GetComponentInParent<ISocket>();
            // Accepts the nearest ISocket only if it resolves back to this socket; otherwise it
            // returns null.
            return SocketUtil.GetSocket(owner) == this ? owner : null;
        }

        private Socket FindRootSocket()
        {
            // Walks up recursively and returns this socket when there is no parent.
            return !!ParentSocket ? ParentSocket.FindRootSocket() : this;
        }

        private void UpdateNestedChildFields(ISocketable piece, int sign)
        {
            // For example, a piece of mass 2 whose own sockets hold 3 pieces with a total mass of
            // 5 gives 1+3=4 and 2+5=7. Attaching adds 4 and 7; detaching subtracts them.
            int nestedChildCount = 1 + SocketUtil.GetNestedChildCount(piece);
            float nestedChildMass = piece.Mass + SocketUtil.GetNestedChildMass(piece);
            
            UpdateNestedChildFields(sign * nestedChildCount, sign * nestedChildMass);
        }

        /// <summary>
        /// The same delta is applied here and at every ancestor, so each socket's totals cover its
        /// entire subtree.
        /// </summary>
        private void UpdateNestedChildFields(int deltaCount, float deltaMass)
        {
            m_NestedChildCount += deltaCount;
            m_NestedChildMass += deltaMass;

            if (!!ParentSocket)
            {
                ParentSocket.UpdateNestedChildFields(deltaCount, deltaMass);
            }
        }
        #endregion


        #region Properties
        public int Count
        {
            get { return Contents.Count; }
        }

        public ISocketable[] GetContents()
        {
            // Returns a new array, so callers cannot change the internal list through it.
            return Contents.ToArray();
        }

        public ISocketable GetFirstContent()
        {
            // This is the earliest piece that is still attached, or null when the socket is empty.
            return IsEmpty ? null : Contents[0];
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public int NestedChildCount
        {
            get { return m_NestedChildCount; }
        }

        public float NestedChildMass
        {
            get { return m_NestedChildMass; }
        }

        public ISocket Owner
        {
            get
            {
                // A null result from FindOwner is not cached, so the search runs again on the next
                // access.
                m_Owner = m_Owner ?? FindOwner();
                return m_Owner;
            }
        }
        
        public Socket ParentSocket
        {
            get { return m_ParentSocket; }
        }

        public Vector2 Position
        {
            get { return Transform.position; }
        }

        public Socket RootSocket
        {
            get { return FindRootSocket(); }
        }

        public float Scale
        {
            // Reads only the x component, because the setter keeps x and y equal.
            get { return Transform.localScale.x; }
            set
            {
                // For example, 0 or -3 becomes 0.01. The z scale always stays 1.
                value = Mathf.Max(MIN_SCALE, value);
                Transform.localScale = new Vector3(value, value, 1);
            }
        }

        public Socketable Socketable
        {
            // Resolved through Owner on every access instead of being stored in a field.
            get { return SocketableUtil.GetSocketable(Owner); }
        }

        public Transform Transform
        {
            get { return transform; }
        }

        public Layer Layer
        {
            get
            {
                m_Layer = m_Layer ?? GetComponent<Layer>();
                return m_Layer;
            }
        }

        private List<ISocketable> Contents
        {
            get
            {
                m_Contents = m_Contents ?? new List<ISocketable>();
                return m_Contents;
            }
        }
        #endregion
    }
}
