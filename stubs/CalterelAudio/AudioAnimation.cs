// Stand-in for the audio library: the sound-timeline asset that animations refer to.
using UnityEngine;

namespace CalterelAudio
{
    /// <summary>An audio timeline asset; nothing in the game reads its contents.</summary>
    public class AudioAnimation : ScriptableObject
    {
    }
}
