/*
 * Keeps one child socket filled: once the socket has been empty longer than the spawn delay, a
 * piece from the parent's PieceSpawnerLists is attached. A new piece starts at zero scale, and a
 * SocketScaleSpring stepped by UpdateSpawner grows it. Attach and detach events reset that spring
 * to full size, and a detach also restarts the timer. Each spawn plays optional particles and
 * audio whose volume falls with horizontal distance from a set origin.
 */
using CalterelAudio;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Sockets;
using System;
using UnityEngine;

namespace DravoVik.Pieces
{
    public class PieceSpawner : MonoBehaviour
    {
        #region Private Member Data

        [Range(0.0f, 10.0f)]
        [SerializeField]
        private float m_SpawnDelay;
        [Header("Effects")]
        [SerializeField]
        private ParallaxParticles m_Particles;
        [SerializeField]
        private GameObject m_Audio;
        [Range(0.0f, 10.0f)]
        [SerializeField]
        private float m_AudioRolloffDistance = 5.0f;
        [SerializeField]
        private Vector2 m_AudioRolloffOrigin;

        private SocketSnapper m_Snapper;
        private Socket m_Socket;
        private PieceSpawnerLists m_Spawner;
        private SocketScaleSpring m_Spring;

        #endregion

        #region Public Methods

        public void UpdateSpawner()
        {
            UpdateScale();
            UpdateSpawn();
        }

        #endregion

        #region Private Properties

        private SocketSnapper Snapper
        {
            get
            {
                // Found through the socket, so the socket lookup must succeed first.
                m_Snapper = m_Snapper ?? SocketSnapper.FindInstance(Socket);
                return m_Snapper;
            }
        }

        private Socket Socket
        {
            get
            {
                m_Socket = m_Socket ?? GetComponentInChildren<Socket>();
                return m_Socket;
            }
        }

        private PieceSpawnerLists Spawner
        {
            get
            {
                // Looked up in the parents, so every spawner under one PieceSpawnerLists draws
                // from it and shares its special count.
                m_Spawner = m_Spawner ?? GetComponentInParent<PieceSpawnerLists>();
                return m_Spawner;
            }
        }

        private SocketScaleSpring Spring
        {
            get
            {
                m_Spring = m_Spring ?? GetComponent<SocketScaleSpring>();
                return m_Spring;
            }
        }

        private float TimeSinceSpawn
        {
            get;
            set;
        }

        private ParallaxParticles Particles
        {
            get { return m_Particles; }
        }

        #endregion

        #region Event Handlers

        private void OnEnable()
        {
            SubscribeToSocket(Socket);
        }

        private void OnDisable()
        {
            UnsubscribeFromSocket(Socket);
        }

        private void OnAttach(Socket socket, ISocketable piece)
        {
            ResetScale();
        }

        private void OnDetach(Socket socket, ISocketable piece)
        {
            // Restarting the timer here makes the spawn delay count from the moment the piece is
            // removed.
            ResetScale();
            ResetSpawnTimer();
        }

        #endregion

        #region Private Methods

        private void SubscribeToSocket(Socket socket)
        {
            // Removes the handlers first, so a repeated enable does not register them twice.
            UnsubscribeFromSocket(socket);
            if (socket)
            {
                socket.OnDidAttach += OnAttach;
                socket.OnDidDetach += OnDetach;
            }
        }

        private void UnsubscribeFromSocket(Socket socket)
        {
            if (socket)
            {
                socket.OnDidAttach -= OnAttach;
                socket.OnDidDetach -= OnDetach;
            }
        }

        private void ResetScale()
        {
            Spring.Scale = 1.0f;
            Spring.Velocity = 0.0f;
        }

        private void UpdateScale()
        {
            Spring.UpdateSpring();
        }

        private void UpdateSpawn()
        {
            if (Socket.IsEmpty)
            {
                // Adds one fixedDeltaTime per call, so the delay is measured in UpdateSpawner
                // calls, not elapsed time.
                UpdateSpawnTimer();
                if (TimeSinceSpawn > m_SpawnDelay)
                {
                    AttachPiece(Spawner.Spawn());
                    // The timer resets even when Spawn returns null, so a failed spawn waits
                    // another full delay before the next try.
                    ResetSpawnTimer();
                }
            }
        }

        private void AttachPiece(IPiece piece)
        {
            if (piece != null)
            {
                // The piece's anchor of the snapper's type is lined up with a point one unit below
                // the socket before the piece is attached.
                AlignableAnchor anchor = AlignableUtil.GetAnchor(piece,
                    Snapper.AnchorType);
                Vector2 point = Socket.Position + Vector2.down;
                piece.Alignable.AlignAnchorWithPoint(anchor, point);

                Socket.Attach(piece);

                // Written after Attach, so the zero scale is the latest value even if the attach
                // handler's ResetScale runs during Attach.
                Spring.Scale = 0.0f;
                Spring.Velocity = 0.0f;

                PlayAudio();

                if (Particles)
                    Particles.Play();
            }
        }

        private void PlayAudio()
        {
            AudioPlayer player = AudioUtil.PlayAudio(m_Audio);
            if (player)
            {
                // Only x counts. Within the rolloff distance the volume is unchanged; beyond it
                // the volume is divided by 1 + d². With the socket at x 8, origin x 0 and rolloff
                // 5, d is 3 and the volume falls to a tenth.
                float dist = Mathf.Abs(Socket.Position.x -
                    m_AudioRolloffOrigin.x);
                dist = Mathf.Max(0.0f, dist - m_AudioRolloffDistance);
                player.Volume /= (1.0f + dist * dist);
            }
        }

        private void UpdateSpawnTimer()
        {
            TimeSinceSpawn += UnityEngine.Time.fixedDeltaTime;
        }

        private void ResetSpawnTimer()
        {
            TimeSinceSpawn = 0.0f;
        }

        #endregion
    }
}
