/*
 * Drives a ParallaxParticles from grabs. It listens to one Grabbable directly and, through each
 * listed socket, to whichever piece is attached there. GrabCount tracks overlapping grabs. The
 * grab action runs on every grab, while the release action runs only when the count falls below
 * one, after which the count is reset to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using PelneTra;
using DravoVik.Sockets;
using DravoVik.Core;
using Touch = PelneTra.Touch;

namespace DravoVik.Effects
{
  /* Triggers effect when a Grabbable is Grabbed and possibly Released */
  public class ParticlesOnGrab : MonoBehaviour
  {
    public enum TriggerType
    {
      None,
      Play,
      Pause,
      Stop,
    }

    [SerializeField] public TriggerType TriggerOnGrab;
    [SerializeField] public TriggerType TriggerOnRelease;

    [SerializeField] public Grabbable Grabbable;
    [SerializeField] public List<Socket> GrabbableSockets;

    [SerializeField] public ParallaxParticles m_ParallaxParticles;

    private int GrabCount { get; set; }

    void OnEnable()
    {
      SubscribeToGrabbable(Grabbable);

      // Every listed socket is subscribed, so pieces attached there also count as grabs.
      foreach (Socket s in GrabbableSockets) {
        SubscribeToSocket(s);
      }
    }

    void OnDisable()
    {
      UnsubscribeFromGrabbable(Grabbable);

      foreach (Socket s in GrabbableSockets) {
        UnsubscribeFromSocket(s);
      }
    }

    void SubscribeToSocket(Socket socket)
    {
      // Removing first means re-enabling never doubles the handlers.
      UnsubscribeFromSocket(socket);

      if (socket) {
        socket.OnDidAttach += OnAttachPiece;
        socket.OnDidDetach += OnDetachPiece;
      }
    }

    void UnsubscribeFromSocket(Socket socket)
    {
      if (socket) {
        socket.OnDidAttach -= OnAttachPiece;
        socket.OnDidDetach -= OnDetachPiece;
      }
    }

    void OnAttachPiece(Socket socket, ISocketable piece)
    {
      // Grab and release handlers are hooked onto the attached piece for as long as it stays in
      // the socket.
      GrabbableUtil.AddGrabAction(piece, OnGrab);
      GrabbableUtil.AddReleaseAction(piece, OnRelease);
    }

    void OnDetachPiece(Socket socket, ISocketable piece)
    {
      // Detaching counts as a release, with null arguments. One grab then a detach takes the count
      // from 1 to 0 and runs the release action. With no grab, the count goes to -1, the action
      // still runs, and the count is reset.
      OnRelease(null, null);

      // Removing after the forced release stops a detached piece from affecting the count later.
      GrabbableUtil.RemoveGrabAction(piece, OnGrab);
      GrabbableUtil.RemoveReleaseAction(piece, OnRelease);
    }

    void OnGrab(Grabbable grabbable, Touch touch)
    {
      // Counted before acting, so a release during another grab can see that one is still held.
      GrabCount++;

      switch (TriggerOnGrab) {
      case TriggerType.Play:
        m_ParallaxParticles.Play();
        break;
      case TriggerType.Pause:
        m_ParallaxParticles.Pause();
        break;
      case TriggerType.Stop:
        m_ParallaxParticles.Stop();
        break;
      }
    }

    void OnRelease(Grabbable grabbable, Touch touch)
    {
      GrabCount--;

      // With two grabs, the first release leaves 1 and does nothing; the second reaches 0 and
      // fires.
      if (GrabCount < 1) {
        switch (TriggerOnRelease) {
        case TriggerType.Play:
          m_ParallaxParticles.Play();
          break;
        case TriggerType.Pause:
          m_ParallaxParticles.Pause();
          break;
        case TriggerType.Stop:
          m_ParallaxParticles.Stop();
          break;
        }
        // Resetting to zero undoes extra releases, so the next grab starts counting from 1.
        GrabCount = 0;
      }
    }

    void SubscribeToGrabbable(Grabbable grabbable)
    {
      // The same remove-then-add pattern keeps the direct Grabbable from doubling its handlers.
      UnsubscribeFromGrabbable(grabbable);

      if (grabbable) {
        grabbable.OnGrab += OnGrab;
        grabbable.OnRelease += OnRelease;
      }
    }
    void UnsubscribeFromGrabbable(Grabbable grabbable)
    {
      if (grabbable) {
        grabbable.OnGrab -= OnGrab;
        grabbable.OnRelease -= OnRelease;
      }
    }
  }
}
