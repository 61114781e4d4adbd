/*
 * An empty MonoBehaviour component that adds no members of its own.
 */
using UnityEngine;

namespace GalviBex
{
    public class MixpanelCoroutineRunner : MonoBehaviour
    {
    }
}
