/*
 * Scene-wide singleton holding two registries ordered by descending priority. Piece acceptors are
 * asked in turn for a socket to take a piece. Socket drivers are each updated on every
 * UpdateDrivers call, after which the one-shot DelayCall handlers run. The instance is found by a
 * scene search on first use and forgotten when that same instance is destroyed.
 */
using System;
using UnityEngine;
using DravoVik.Utils.Collections;

namespace DravoVik.Sockets
{
    //
    // Singleton that manages operations on all Socket components
    // in the current scene.
    //
    public class SocketManager :
        MonoBehaviour
    {
        private static SocketManager s_Instance;

        public static SocketManager Instance
        {
            get {
                // Cached after the first search. It is null when the scene holds no manager.
                s_Instance = s_Instance ?? GameObject.FindObjectOfType<SocketManager>();
                return s_Instance;
            }
        }

        private static void OnDestroy(SocketManager instance)
        {
            // Only the cached manager clears the reference, so destroying a second manager leaves
            // it in place.
            if (s_Instance == instance)
            {
                s_Instance = null;
            }
        }

        private void OnDestroy()
        {
            OnDestroy(this);
        }

        //
        // Delayed calls
        //

        public event Action DelayCall;

        //
        // Acceptors
        //

        public void AddAcceptor(IPieceAcceptor acceptor)
        {
            AcceptorRegistry.Add(acceptor);
        }

        public void RemoveAcceptor(IPieceAcceptor acceptor)
        {
            AcceptorRegistry.Remove(acceptor);
        }

        public Socket FindAcceptingSocket(ISocketable socketable)
        {
            // The first acceptor, by priority, that returns a socket decides.
            return AcceptorRegistry.FindAcceptingSocket(socketable);
        }

        //
        // Drivers
        //

        public void AddDriver(ISocketDriver driver)
        {
            DriverRegistry.Add(driver);
        }

        public void RemoveDriver(ISocketDriver driver)
        {
            DriverRegistry.Remove(driver);
        }

        public void UpdateDrivers()
        {
            DriverRegistry.Update();
            // Delayed calls run after every driver has updated. The handler list is cleared as they
            // run, so each subscriber fires once per subscription.
            InvokeDelayCall();
        }

        //
        // Listener Registries
        //

        class PieceAcceptorRegistry
        {
            /// <summary>
            /// Kept in the order the Compare method below sets.
            /// </summary>
            private SortedSet<IPieceAcceptor> m_Acceptors;

            public void Add(IPieceAcceptor acceptor)
            {
                Acceptors.Add(acceptor);
            }

            public void Remove(IPieceAcceptor acceptor)
            {
                Acceptors.Remove(acceptor);
            }

            public Socket FindAcceptingSocket(ISocketable piece)
            {
                Socket socket = null;

                // Stops at the first socket returned, so acceptors of lower priority are not
                // asked. With no acceptors, or none accepting, the result is null.
                foreach (IPieceAcceptor acceptor in Acceptors.Contents)
                {
                    socket = acceptor.GetAcceptingSocket(piece);
                    if (socket)
                    {
                        break;
                    }
                }

                return socket;
            }

            private SortedSet<IPieceAcceptor> Acceptors
            {
                get
                {
                    m_Acceptors = m_Acceptors ?? new SortedSet<IPieceAcceptor>(Compare);
                    return m_Acceptors;
                }
            }

            private int Compare(IPieceAcceptor x, IPieceAcceptor y)
            {
                // Descending order of IPieceAcceptor.AcceptorPriority
                int result = y.AcceptorPriority - x.AcceptorPriority;

                // Reduces the difference to -1, 0 or 1. For x at 5 and y at 20 the result is 15,
                // clamped to 1, so Sign gives 1 and x sorts after y. A difference of -3 gives -1.
                // A difference of 0 gives 0, because the zero factor cancels Sign's 1.
                return (int)(Mathf.Sign(result) * Mathf.Ceil(Mathf.Clamp01(Mathf.Abs(result))));
                
            }
        }

        class SocketDriverRegistry
        {
            private SortedSet<ISocketDriver> m_Drivers;

            public void Add(ISocketDriver driver)
            {
                Drivers.Add(driver);
            }

            public void Remove(ISocketDriver driver)
            {
                Drivers.Remove(driver);
            }

            public void Update()
            {
                // The highest DriverPriority is updated first.
                foreach (ISocketDriver driver in Drivers.Contents)
                {
                    driver.UpdateDriver();
                }
            }

            private SortedSet<ISocketDriver> Drivers
            {
                get
                {
                    m_Drivers = m_Drivers ?? new SortedSet<ISocketDriver>(Compare);
                    return m_Drivers;
                }
            }

            private int Compare(ISocketDriver x, ISocketDriver y)
            {
                // Descending order of ISocketDriver.DriverPriority
                int result = y.DriverPriority - x.DriverPriority;

                // This is the same -1, 0 or 1 reduction as the acceptor comparer, with the higher
                // priority first.
                return (int)(Mathf.Sign(result) * Mathf.Ceil(Mathf.Clamp01(Mathf.Abs(result))));
            }
        }

        //
        // Internal
        //

        private PieceAcceptorRegistry m_AcceptorRegistry;
        private PieceAcceptorRegistry AcceptorRegistry
        {
            get
            {
                // Created on first use, so registering before Awake still works.
                m_AcceptorRegistry = m_AcceptorRegistry ?? new PieceAcceptorRegistry();
                return m_AcceptorRegistry;
            }
        }

        private SocketDriverRegistry m_DriverRegistry;
        private SocketDriverRegistry DriverRegistry
        {
            get
            {
                m_DriverRegistry = m_DriverRegistry ?? new SocketDriverRegistry();
                return m_DriverRegistry;
            }
        }


        void InvokeDelayCall()
        {
            if (DelayCall != null)
            {
                // The list is cleared before invoking, so a handler that subscribes during the call
                // runs on the next update.
                Action delayCall = DelayCall;
                DelayCall = null;
                // If a handler throws, the handlers after it don't run, and they aren't kept for
                // the next update because the list was already cleared.
                delayCall();
            }
        }
    }
}
