/*
 * Detects when the swing reaches its obstacle and reacts. Each UpdateSwing call compares the x of
 * the collision marker with the x of the obstacle marker. While the marker is at or past the
 * obstacle, it plays the collision sound, walks the rider sockets, plays the parallax particles
 * and raises OnCollide. The check is positional rather than edge-triggered, so these reactions
 * repeat on every update during which the markers overlap.
 */
using System;
using System.Collections.Generic;
using DravoVik.Audio;
using DravoVik.Effects;
using UnityEngine;
using DravoVik.Sockets;

namespace Zoo.Spots.Rides
{
    public class Swing : MonoBehaviour
    {
        [Header("Particle System")]
        [SerializeField]
        private ParallaxParticles m_ParallaxParticles;

        [Header("Collision")]
        [SerializeField]
        private Transform m_CollisionPosition;
        [SerializeField]
        private Transform m_ObstaclePosition;
        /// <summary>
        /// Raised with this swing as argument; SwingDriver subscribes its bounce response, and
        /// UpdateSwingDriver subscribes SwingCollisionDriver.Shake.
        /// </summary>
        public Action<Swing> OnCollide;

        [Header("Audio")]
        [SerializeField]
        private GameObject m_CollisionSound;
        
        
        List<Socket> m_SwingRiderSockets;

        public Vector2 Position => transform.position;
        public Vector2 CollisionPosition => m_CollisionPosition.position;
        public Vector2 ObstaclePosition => m_ObstaclePosition.position;
        /// <summary>
        /// Built from child sockets on first access and kept, so sockets added afterwards are not
        /// included.
        /// </summary>
        public List<Socket> SwingRiderSockets => m_SwingRiderSockets = m_SwingRiderSockets ?? new List<Socket>(GetComponentsInChildren<Socket>());

        public void UpdateSwing()
        {
            // Touching means the collision marker is at or to the left of the obstacle in world x.
            if (m_CollisionPosition.position.x <= ObstaclePosition.x)
            {
                // Disc is touching the Swing
                PlayAudio(m_CollisionSound);
                SocketedPieceReaction();
                m_ParallaxParticles.Play();
                
                // If someone is listening
                if(OnCollide != null)
                    OnCollide(this);
            }
        }
        
        /// <summary>
        /// Plays every swing sound through AudioUtil.
        /// </summary>
        private void PlayAudio(GameObject audio)
        {
            AudioUtil.PlayAudio(audio);
        }

        private void SocketedPieceReaction()
        {
            foreach (Socket socket in SwingRiderSockets)
            {
                foreach (ISocketable piece in socket.GetContents())
                {
                    
                }
            }
        }
    }
}
