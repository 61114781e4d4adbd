/*
 * Adjusts a socket's rig as its contents change. Whenever something is attached or detached
 * anywhere under the socket, the Rotatable's length and the Rotatable and Stretchable masses are
 * rescaled from their base values by the socket's nested child count. It also copies the dock's
 * rotation onto the socket each time its anchor is applied. Base values are read from the
 * components the first time they are needed and then reused.
 */
using DravoVik.Core;
using DravoVik.Rigs;
using DravoVik.Sockets;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class RiggedSocket : MonoBehaviour
    {
        #region Private Member Data

        [SerializeField]
        private Socket m_Socket;
        [SerializeField]
        private Rotatable m_Rotatable;
        [SerializeField]
        private Stretchable m_Stretchable;

        private IAnchor m_Anchor;

        private float m_RotatableLength;
        private float m_RotatableMass;
        private float m_StretchableMass;

        #endregion

        #region Private Properties

        private IAnchor Anchor
        {
            get
            {
                m_Anchor = m_Anchor ?? Socket.GetComponent<IAnchor>();
                return m_Anchor;
            }
        }

        private Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInParent<Socket>();
                return m_Socket;
            }
        }

        private Rotatable Rotatable
        {
            get { return m_Rotatable; }
        }

        private float RotatableLength
        {
            get
            {
                // Zero marks the base as unread. The first read happens before
                // UpdateRotatableLength assigns a new length, so the unscaled length is captured.
                // A component whose real base is zero is read again each time.
                if (Rotatable && (m_RotatableLength == 0.0f))
                    m_RotatableLength = Rotatable.LocalLength;
                return m_RotatableLength;
            }
        }

        private float RotatableMass
        {
            get
            {
                if (Rotatable && (m_RotatableMass == 0.0f))
                    m_RotatableMass = Rotatable.Mass;
                return m_RotatableMass;
            }
        }

        private Stretchable Stretchable
        {
            get { return m_Stretchable; }
        }

        private float StretchableMass
        {
            get
            {
                if (Stretchable && (m_StretchableMass == 0.0f))
                    m_StretchableMass = Stretchable.Mass;
                return m_StretchableMass;
            }
        }

        #endregion

        #region Event Handlers

        private void OnEnable()
        {
            // Both subscriptions depend on Socket, since Anchor is fetched from the socket's
            // object.
            SubscribeToAnchor(Anchor);
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            UnsubscribeFromAnchor(Anchor);
            UnsubscribeFromSocket(Socket);
        }

        private void OnAnchor(IAnchor anchor)
        {
            Socket.Transform.rotation = anchor.Dock.Transform.rotation;
        }

        private void OnContentChange(Socket socket, ISocketable piece)
        {
            // All three updates use the same nested child count, read from the socket when the
            // event fires.
            UpdateRotatableLength(Socket.NestedChildCount);
            UpdateRotatableMass(Socket.NestedChildCount);
            UpdateStretchableMass(Socket.NestedChildCount);
        }

        #endregion

        #region Private Methods

        private void SubscribeToAnchor(IAnchor anchor)
        {
            UnsubscribeFromAnchor(anchor);
            if (anchor != null)
                anchor.OnDidApplyAnchor += OnAnchor;
        }

        private void UnsubscribeFromAnchor(IAnchor anchor)
        {
            if (anchor != null)
                anchor.OnDidApplyAnchor -= OnAnchor;
        }

        private void SubscribeToSocket(Socket socket)
        {
            UnsubscribeFromSocket(socket);
            if (socket)
            {
                socket.OnDidAttachInChildren += OnContentChange;
                socket.OnDidDetachInChildren += OnContentChange;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnDidAttachInChildren -= OnContentChange;
                socket.OnDidDetachInChildren -= OnContentChange;
            }
        }

        private void UpdateRotatableLength(int childCount)
        {
            if (Rotatable)
            {
                // The factor is 2 - Clamp01(1/n³). For n = 0 the division gives infinity, clamped
                // to 1, so the factor is 1; n = 1 also gives 1. For n = 2 it is 2 - 0.125 = 1.875,
                // and large n approach 2, so the length at most doubles.
                Rotatable.LocalLength = RotatableLength *
                    (2.0f - Mathf.Clamp01(1.0f / Mathf.Pow(childCount, 3.0f)));
            }
        }

        private void UpdateRotatableMass(int childCount)
        {
            if (Rotatable)
                Rotatable.Mass = RotatableMass * (1 + childCount);
        }

        private void UpdateStretchableMass(int childCount)
        {
            if (Stretchable)
                Stretchable.Mass = StretchableMass * (1 + childCount);
        }

        #endregion
    }
}
