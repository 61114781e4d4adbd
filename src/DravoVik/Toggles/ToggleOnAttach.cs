/*
 * Advances the assigned Toggle each time the assigned Socket reports that something attached. The
 * handler is hooked while enabled, and the removal at the start of SubscribeToSocket keeps it from
 * being added twice.
 */
using UnityEngine;
using DravoVik.Sockets;

namespace DravoVik.Toggles {
  public class ToggleOnAttach : MonoBehaviour {
    [SerializeField] private Toggle m_Toggle;
    [SerializeField] private Socket m_Socket;

    private Toggle Toggle {
      get {
        return m_Toggle;
      }
    }

    private Socket Socket {
      get {
        return m_Socket;
      }
    }

    private void OnEnable() {
      SubscribeToSocket(Socket);
    }

    private void OnDisable() {
      UnsubscribeFromSocket(Socket);
    }

    private void OnAttach(Socket socket, ISocketable piece) {
      // The attached piece is not inspected; any attachment counts.
      if (this.Toggle) this.Toggle.ToggleNext();
    }

    private void SubscribeToSocket(Socket socket) {
      UnsubscribeFromSocket(socket);

      if (socket) {
        socket.OnDidAttach += OnAttach;
      }
    }

    private void UnsubscribeFromSocket(Socket socket) {
      if (socket) {
        socket.OnDidAttach -= OnAttach;
      }
    }
  }
}
