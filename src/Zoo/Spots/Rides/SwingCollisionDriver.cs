/*
 * Reacts to a swing collision by shaking a spring and throwing loose pieces into the air. Shake
 * pushes the RotationSpring sideways by BendAmount. It then moves every piece found in the child
 * sockets into AirSocket, each with a small random velocity. The child socket list is gathered on
 * first use and cached.
 */
using UnityEngine;

using DravoVik.Core;
using DravoVik.Rigs;
using DravoVik.Sockets;

using System.Collections.Generic;


namespace Zoo.Spots.Rides
{
    public class SwingCollisionDriver : RigDriver
    {
        /// Sockets
        [SerializeField] public Socket m_AirSocket;

        /// Shake
        [SerializeField] public float BendAmount;
        [SerializeField] public RotationSpring RotationSpring;

        /// Internal
        private List<Socket> m_SwingCollisionSockets;
        private BendyPartDriver m_BendyPartDriver;

        public Socket AirSocket => m_AirSocket;
        public BendyPartDriver BendyPartDriver => m_BendyPartDriver = m_BendyPartDriver ?? GetComponent<BendyPartDriver>();
        public List<Socket> SwingCollisionSockets => m_SwingCollisionSockets = m_SwingCollisionSockets ?? new List<Socket>(GetComponentsInChildren<Socket>());

        public void Shake(Swing swing)
        {
            float a = 1;
            // The push is purely horizontal, with strength set by BendAmount.
            RotationSpring.ApplyForce(new Vector2(BendAmount * a, 0));

            // Launch Socketed pieces
            foreach (Socket socket in SwingCollisionSockets)
            {
                foreach (ISocketable piece in socket.GetContents())
                {
                    // The random ranges are scaled by 0.15, giving each piece a small leftward and
                    // upward velocity that differs per piece.
                    piece.Moveable.Velocity = (new Vector2(Random.Range(-0.1f, -0.2f),Random.Range(0.1f, 0.25f))*0.15f);
                    // Attaching moves the piece out of its socket into the air socket.
                    AirSocket.Attach(piece);
                }
            }
        }
    }
}
