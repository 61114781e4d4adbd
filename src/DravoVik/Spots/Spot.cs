using UnityEngine;
using DravoVik.Sockets;


namespace DravoVik.Spots {
/// <summary>
/// A point-of-interest that can influence a <see cref="DravoVik.Core.Piece"/>
/// placed on any <see cref="Socket"/> child. Any twist affects the properties of
/// the <see cref="DravoVik.Core.Piece"/>.
/// </summary>
public class Spot : MonoBehaviour {

  [SerializeField] private bool m_NotifyAttachedDetached;

  private Socket[] m_Sockets;

  /// <summary>
  /// All sockets on this object and below it at any depth, found on first use and cached.
  /// </summary>
  protected Socket[] Sockets {
    get {
      m_Sockets = m_Sockets ?? GetComponentsInChildren<Socket>();
      return m_Sockets;
    }
  }

  #region MonoBehaviour

  protected virtual void OnEnable() {
    if (m_NotifyAttachedDetached) {
      // Only subscribes when the flag is set, while OnDisable always unsubscribes; removing an
      // absent handler does nothing.
      SubscribeToSockets(Sockets);
    }
  }

  protected virtual void OnDisable() {
    UnsubscribeFromSockets(Sockets);
  }

  protected virtual void OnAttachInChildren(Socket socket, ISocketable piece) {
    NotifyAttachedToSpot(piece);
  }

  protected virtual void OnDetachInChildren(Socket socket, ISocketable piece) {
    NotifyDetachedFromSpot(piece);
  }

  #endregion

  #region Socket Events

  private void SubscribeToSockets(Socket[] sockets) {
    foreach (var socket in sockets) {
      SubscribeToSocket(socket);
    }
  }

  private void UnsubscribeFromSockets(Socket[] sockets) {
    foreach (var socket in sockets) {
      UnsubscribeFromSocket(socket);
    }
  }

  private void SubscribeToSocket(Socket socket) {
    // Unsubscribing first prevents doubled attach or detach notifications after re-enabling.
    UnsubscribeFromSocket(socket);
    if (socket) {
      socket.OnDidAttachInChildren += OnAttachInChildren;
      socket.OnDidDetachInChildren += OnDetachInChildren;
    }
  }

  private void UnsubscribeFromSocket(Socket socket) {
    if (socket) {
      socket.OnDidAttachInChildren -= OnAttachInChildren;
      socket.OnDidDetachInChildren -= OnDetachInChildren;
    }
  }

  #endregion

  #region Spot Messages

  private void NotifyAttachedToSpot(ISocketable piece) {
    var message = new AttachedMessage(this);

    // The message is sent to the piece's router and to routers of pieces nested in its sockets.
    foreach (var router in SpotMessageRouterUtil.GetNestedRouters(piece)) {
      router.RouteMessage(message);
    }
  }

  private void NotifyDetachedFromSpot(ISocketable piece) {
    var message = new DetachedMessage(this);

    foreach (var router in SpotMessageRouterUtil.GetNestedRouters(piece)) {
      router.RouteMessage(message);
    }
  }

  #endregion
}

} // namespace DravoVik.Spots
