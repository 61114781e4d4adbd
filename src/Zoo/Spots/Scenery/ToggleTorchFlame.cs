/*
 * Flips a torch flame when pieces come and go from a socket. While enabled it listens to the
 * socket's attach and detach events. Each of these events advances the Toggle by one step, so with
 * a two-state toggle the flame switches on one event and back on the next.
 */
using DravoVik.Core;
using DravoVik.Sockets;
using DravoVik.Toggles;
using UnityEngine;

namespace Zoo.Spots.Scenery
{
    public class ToggleTorchFlame : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;
        [SerializeField]
        private Socket m_Socket;

        private Toggle Toggle => m_Toggle;
        private Socket Socket => m_Socket;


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
            // Without a toggle assigned, socket events are ignored.
            if (Toggle)
            {
                Toggle.ToggleNext();
            }
        }
        
        private void OnDetach(Socket socket, ISocketable piece)
        {
            // Detach also advances rather than resetting, so the state depends on the count of
            // events seen.
            if (Toggle)
                Toggle.ToggleNext();
        }


        private void SubscribeToSocket(Socket socket)
        {
            // Removing first keeps repeated enables from doubling the handlers.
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
        
    }
}
