using DravoVik.Core;
using UnityEngine;

namespace DravoVik.Audio
{
    /// <summary>
    /// A sound source whose volume the MusicManager sets from its distance.
    /// </summary>
    public interface IAudioProximityPoint
    {
        Moveable Moveable { get; }

        float AudioRolloffDistance { get; }

        float Volume { get; set; }

        AnimationCurve RolloffCurve { get; }
    }
}
