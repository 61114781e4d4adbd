/*
 * A cloud piece that each update bobs, moves and deforms, in that order, through three helper
 * components. The bobber is searched for in children. The mover and deformer must sit on this same
 * object, and the RequireComponent attributes add them there.
 */
using DravoVik.Pieces;
using UnityEngine;

namespace Zoo.Spots.Weather {

  [RequireComponent(typeof(WeatherCloudMover))]
  [RequireComponent(typeof(WeatherCloudDeformer))]
  public class WeatherCloud : Piece {
    private WeatherCloudBobber m_Bobber;
    private WeatherCloudMover m_Mover;
    private WeatherCloudDeformer m_Deformer;

    public void UpdateWeatherCloud() {
      Bobber.UpdateBob();
      Mover.UpdateMover();
      Deformer.UpdateDeformer();
    }

    private WeatherCloudBobber Bobber {
      get {
        m_Bobber = m_Bobber ?? GetComponentInChildren<WeatherCloudBobber>();
        return m_Bobber;
      }
    }

    private WeatherCloudMover Mover {
      get {
        m_Mover = m_Mover ?? GetComponent<WeatherCloudMover>();
        return m_Mover;
      }
    }

    private WeatherCloudDeformer Deformer {
      get {
        m_Deformer = m_Deformer ?? GetComponent<WeatherCloudDeformer>();
        return m_Deformer;
      }
    }
  }
}
