/*
 * Declares one method through which an implementer is handed a SpotMessage.
 */
namespace DravoVik.Spots {

public interface ISpotMessageReceiver {
  void ReceiveMessage(SpotMessage message);
}

}
