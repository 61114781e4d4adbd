namespace DravoVik.Spots {
/// <summary>
/// Base class for messages that can be sent between <see cref="Spot"/> objects.
/// </summary>
/// <seealso cref="Spot"/>
/// <seealso cref="ISpotMessageReceiver"/>
/// <seealso cref="AttachedMessage"/>
public abstract class SpotMessage {
  protected SpotMessage() {

  }

  /// <summary>
  /// The spot that generated the message.
  /// </summary>
  public Spot Sender { get; protected set; }
}

/// <summary>
/// Sent by a spot when a piece is placed on one of its sockets.
/// </summary>
public class AttachedMessage : SpotMessage {
  public AttachedMessage(Spot sender) {
    this.Sender = sender;
  }
}

/// <summary>
/// Sent by a spot when a piece is removed from one of its sockets.
/// </summary>
public class DetachedMessage : SpotMessage {
  public DetachedMessage(Spot sender) {
    this.Sender = sender;
  }
}

} // namespace DravoVik.Spots
