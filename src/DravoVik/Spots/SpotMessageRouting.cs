using System;
using UnityEngine;
using DravoVik.Utils.PropertyAttributes;

namespace DravoVik.Spots {

/// <summary>
/// Routes spot messages from <see cref="Spot"/> to a receiver based on the spot type and message type.
/// </summary>
/// <seealso cref="Spot"/>
/// <seealso cref="SpotMessageRouter"/>
/// <seealso cref="SpotMessage"/>
/// <seealso cref="ISpotMessageReceiver"/>
public class SpotMessageRouting : MonoBehaviour {
  [Subclass(typeof(Spot))]
  [SerializeField] private string m_SpotType;

  [Subclass(typeof(SpotMessage))]
  [SerializeField] private string m_MessageType;

  [Implements(typeof(MonoBehaviour), typeof(ISpotMessageReceiver))]
  [SerializeField] private MonoBehaviour m_Receiver;

  public Type SpotType {
    get {
     // Returns null when the stored name cannot be resolved, and the router then ignores this
     // routing.
     return Type.GetType(m_SpotType);
    }
  }

  public Type MessageType {
    get {
      return Type.GetType(m_MessageType);
    }
  }

  public ISpotMessageReceiver Receiver {
    get {
      // Null when the assigned behaviour does not implement ISpotMessageReceiver.
      return m_Receiver as ISpotMessageReceiver;
    }
  }
}

} // namespace DravoVik.Spots
