/*
 * Turns socket activity and taps on a piece into rig reactions, sent through an
 * IRigBehaviourMessageDispatcher found below this object. It listens to attach events from the
 * piece's Socket and Socketable, and to release events from its Grabbable. An attach rolls against
 * m_SocketReactionProbability and then tries a face reaction. A tap release tries a face reaction
 * and falls back to a body reaction. Both kinds share one cooldown, TimeLastTriggered, which must
 * be older than m_BodyReactionInterval; face reactions also need m_Face to be assigned.
 */
using UnityEngine;
using DravoVik.Core;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Sockets;

namespace DravoVik.Pieces
{
    public class TriggerRigReaction : MonoBehaviour, ISerializeFace
    {
        /// <summary>
        /// Accepts the component only when its nearest parent IPiece is the given piece, and
        /// returns null otherwise.
        /// </summary>
        public static TriggerRigReaction FindInstance(IPiece piece)
        {
            TriggerRigReaction instance = piece.Socketable.GetComponentInChildren<TriggerRigReaction>();

            return instance && instance.Piece == piece ? instance : null;
        }

        /// <summary>
        /// Trigger body reaction.
        /// </summary>
        public void TriggerBodyReaction()
        {
            // Starts the shared cooldown, which also blocks face reactions until
            // m_BodyReactionInterval has passed.
            if (CanTriggerBodyReaction)
            {
                MessageDispatcher.DispatchMessage(new TriggerBodyReactionMessage());
                TimeLastTriggered = UnityEngine.Time.time;
            }
        }

        /// <summary>
        /// Try to trigger face reaction.
        /// </summary>
        public bool TriggerFaceReaction()
        {
            if (!CanTriggerFaceReaction)
            {
                return false;
            }

            // Success is read from the message object after dispatch, so whatever handles the
            // message sets the result. A failed attempt leaves the cooldown alone, which lets
            // OnRelease fall back to a body reaction at once.
            TriggerFaceReactionMessage message = new TriggerFaceReactionMessage();
            MessageDispatcher.DispatchMessage(message);

            if (message.Success) {
                TimeLastTriggered = UnityEngine.Time.fixedTime;
            }

            return message.Success;
        }

        #region Properties

        private Face Face
        {
            get
            {
                return m_Face;
            }
        }

        private IRigBehaviourMessageDispatcher MessageDispatcher
        {
            get
            {
                m_MessageDispatcher = m_MessageDispatcher ?? GetComponentInChildren<IRigBehaviourMessageDispatcher>();

                return m_MessageDispatcher;
            }
        }

        private IPiece Piece
        {
            get
            {
                m_Piece = m_Piece ?? GetComponentInParent<IPiece>();

                return m_Piece;
            }
        }

        private float TimeSinceEnabled
        {
            get
            {
                return UnityEngine.Time.fixedTime - TimeEnabled;
            }
        }

        private float TimeSinceTriggered
        {
            get
            {
                return UnityEngine.Time.fixedTime - TimeLastTriggered;
            }
        }

        private float TimeEnabled { get; set; }

        private float TimeLastTriggered { get; set; }

        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            // Recording the enable time lets CanTriggerSocketReaction ignore attaches that happen
            // in the same fixed step as enabling.
            TimeEnabled = UnityEngine.Time.fixedTime;

            // Piece must be found in a parent here; each subscribe helper skips its own component
            // when that component is null.
            SubscribeToSocket(Piece.Socket);
            SubscribeToSocketable(Piece.Socketable);
            SubscribeToGrabbable(Piece.Grabbable);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocket(Piece.Socket);
            UnsubscribeFromSocketable(Piece.Socketable);
            UnsubscribeFromGrabbable(Piece.Grabbable);
        }

        /// <summary>
        /// Inspector defaults: a 0.35 second cooldown and a one in five chance of reacting to an
        /// attach.
        /// </summary>
        private void Reset()
        {
            m_BodyReactionInterval = 0.35f;
            m_SocketReactionProbability = 0.2f;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Two OnAttach overloads match the different delegate signatures of Socket.OnDidAttach and
        /// Socketable.OnDidAttach; both lead to the same roll.
        /// </summary>
        private void OnAttach(Socket socket, ISocketable piece)
        {
            TriggerSocketReaction();
        }

        private void OnAttach(Socket socket, Socketable socketable)
        {
            TriggerSocketReaction();
        }

        private void OnRelease(Grabbable grabbable, PelneTra.Touch touch)
        {
            // Only taps react. The body reaction runs when the face reaction was not allowed or
            // reported no success. A missing Face lets the body reaction through, but an active
            // cooldown blocks both.
            if (touch.IsTap && !TriggerFaceReaction())
            {
                TriggerBodyReaction();
            }
        }

        private void SubscribeToGrabbable(Grabbable grabbable)
        {
            UnsubscribeFromGrabbable(grabbable);

            if (grabbable)
            {
                grabbable.OnRelease += OnRelease;
            }
        }

        private void UnsubscribeFromGrabbable(Grabbable grabbable)
        {
            if (grabbable)
            {
                grabbable.OnRelease -= OnRelease;
            }
        }

        private void SubscribeToSocket(Socket socket)
        {
            UnsubscribeFromSocket(socket);

            if (socket)
            {
                socket.OnDidAttach += OnAttach;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnDidAttach -= OnAttach;
            }
        }

        private void SubscribeToSocketable(Socketable socketable)
        {
            UnsubscribeFromSocketable(socketable);

            if (socketable)
            {
                socketable.OnDidAttach += OnAttach;
            }
        }

        private void UnsubscribeFromSocketable(Socketable socketable)
        {
            if (socketable)
            {
                socketable.OnDidAttach -= OnAttach;
            }
        }

        private void TriggerSocketReaction()
        {
            if (CanTriggerSocketReaction)
            {
                TriggerFaceReaction();
            }
        }
        #endregion

        #region Const

        private bool CanTriggerSocketReaction
        {
            get
            {
                // Random.value lies in [0, 1], so 0 never passes, and with 0.2 about one attach in
                // five passes and then still faces the face reaction checks.
                return Random.value < m_SocketReactionProbability && TimeSinceEnabled > 0.0f;
            }
        }

        private bool CanTriggerFaceReaction
        {
            get
            {
                // Face uses Unity's object truth test, so an unassigned or destroyed Face blocks
                // face reactions.
                return CanTriggerBodyReaction && Face;
            }
        }

        private bool CanTriggerBodyReaction
        {
            get
            {
                // Example: with an interval of 0.35 and a last trigger at fixed time 2.0, this is
                // false at 2.3 and true at 2.4. Before any trigger TimeLastTriggered is 0, so
                // reactions open once fixed time passes the interval.
                return CanReceiveMessages && TimeSinceTriggered > m_BodyReactionInterval;
            }
        }

        private bool CanReceiveMessages
        {
            get
            {
                // A plain null check on the interface; while no dispatcher is found, the lookup
                // runs again on each access.
                return MessageDispatcher != null;
            }
        }

        #endregion

        [SerializeField]
        private Face m_Face;

        /// <summary>
        /// Cooldown in seconds shared by face and body reactions.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_BodyReactionInterval;

        [Range(0.0f, 1.0f)]
        [SerializeField]
        private float m_SocketReactionProbability;

        private IRigBehaviourMessageDispatcher m_MessageDispatcher;
        private IPiece m_Piece;
    }
}
