using System;
using System.Collections.Generic;
using UnityEngine;

namespace DravoVik.Spots {

/// <summary>
/// Routes messages between <see cref="Spot"/> and <see cref="ISpotMessageReceiver"/>
/// child instances based on message type.
/// </summary>
/// <remarks>
/// <para>
/// A message router can only route a message when the sender is known, because the routing
/// needs to check for a match between the message type and the routing's sender type.
/// </para>
/// <para>
/// Children of this component's host also need to include instances of this class.
/// </para>
/// </remarks>
/// <seealso cref="SpotMessage"/>
/// <seealso cref="ISpotMessageReceiver"/>
/// <seealso cref="SpotMessageRouting"/>
public class SpotMessageRouter : MonoBehaviour {
  #region Message routing

  /// <summary>
  /// Routes the message to the message receiver based on the type of the message's sender.
  /// </summary>
  /// <param name="message">The spot message to route.</param>
  public void RouteMessage(SpotMessage message) {
    if (message == null) return;
    // Uses Unity's object check, so a sender destroyed since sending also stops routing.
    if (!message.Sender) return;

    // Matching is on the exact runtime type, so a routing set up for Spot does not receive
    // messages from GroundSpot.
    var spotType = message.Sender.GetType();
    if (!Routings.ContainsKey(spotType)) return;

    var messageType = message.GetType();
    foreach (var routing in Routings[spotType]) {
      // Message types must match exactly; subclasses are not delivered to a routing for their base
      // type.
      if (routing.MessageType == messageType) {
        routing.Receiver.ReceiveMessage(message);
      }
    }
  }

  #endregion

  #region Routings table

  private Dictionary<Type, List<SpotMessageRouting>> m_Routings;

  private Dictionary<Type, List<SpotMessageRouting>> Routings {
    get {
      // Built once on first use, so routings added or changed later are not seen.
      m_Routings = m_Routings ?? BuildRoutingsTable();
      return m_Routings;
    }
  }

  private Dictionary<Type, List<SpotMessageRouting>> BuildRoutingsTable() {
    var table = new Dictionary<Type, List<SpotMessageRouting>>();
    var routings = GetComponentsInChildren<SpotMessageRouting>();
    foreach (var routing in routings) {
      AddRouting(routing, table);
    }
    return table;
  }

  private void AddRouting(SpotMessageRouting routing, Dictionary<Type, List<SpotMessageRouting>> table) {
    // Routings with an unresolved type name or a receiver lacking the interface are skipped
    // silently.
    if (routing.SpotType == null) return;
    if (routing.MessageType == null) return;
    if (routing.Receiver == null) return;

    var spotType = routing.SpotType;
    if (!table.ContainsKey(spotType)) {
      table.Add(spotType, new List<SpotMessageRouting>());
    }

    table[spotType].Add(routing);
  }

  #endregion
}

} // namespace DravoVik.Spots
