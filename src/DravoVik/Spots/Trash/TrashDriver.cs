/*
 * Drives a spot that, once a trashable piece attaches to the first socket of this object's
 * SnappingForce, moves that socket's Moveable up and then down and swaps the piece for whatever
 * was nested on it. SpotManager calls UpdateDriver each frame. It advances a timer and derives a
 * target position from it. It springs the Moveable toward that target, stretches and teeters the
 * stack, and once the timer passes the full animation time it detaches the nested piece, stashes
 * the trashable and attaches the nested piece here. Socket events set and clear the held piece,
 * which also restarts the timer, and SnappingForce pushes add vertical velocity.
 */
using UnityEngine;
using DravoVik.Audio;
using DravoVik.Utils.PropertyAttributes;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Trashing;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Rigs;

namespace DravoVik.Spots.Trash
{
  [RequireComponent(typeof(SnappingForce))]
  public class TrashDriver : MonoBehaviour, ISpotDriver
  {
    #region Editor Spectacle
    /// <summary>
    /// Divides both the snapping push in OnForceAt and the spring pull in UpdateMoveable, so a
    /// larger mass answers both more slowly.
    /// </summary>
    [Header("Spring")]
    [Range(1f, 100f)]
    [SerializeField]
    private float m_Mass;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_SpringStiffness;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_SpringDamping;

    /* BEGIN REQUIRED GFX */
    [Header("Animation")]
    [Range(0f, 3f)]
    [SerializeField]
    private float m_Delay;

    /// <summary>
    /// The animation times run one after another: delay, anticipation (rise), principal (fall),
    /// recovery. Their sum is the time after which UpdateTrashable swaps the piece.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float m_AnticipationTime;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_AnticipationDistance;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_PrincipalTime;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_RecoveryTime;

    [Header("Stretching")]
    [SerializeField]
    private Stretchable m_Stretchable;

    /// <summary>
    /// Scales the Moveable's vertical lag behind its target into a stretch, and m_StretchLimit caps
    /// the result; see UpdateStretchable.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float m_StretchResponse;

    [Range(0f, 1f)]
    [SerializeField]
    private float m_StretchLimit;

    /// <summary>
    /// Sideways acceleration per unit of vertical speed, applied in TeeterStack while a piece is
    /// held.
    /// </summary>
    [Header("Teetering")]
    [Range(0f, 1f)]
    [SerializeField]
    private float m_TeeterResponse;

    [Header("Effects")]
    [SerializeField]
    private GameObject m_Audio;

    [SerializeField]
    private ParallaxParticles m_Particles;
    /* END REQUIRED GFX */
    #endregion

    #region Privates
    private Moveable m_Moveable;
    private SocketSnapper m_Snapper;
    private SnappingForce m_SnappingForce;
    /// <summary>
    /// The held trashable piece. Assign it through the Trashable property so the timer restarts.
    /// </summary>
    private IPiece m_Trashable;
    #endregion

    #region ISpotDriver
    /// <summary>
    /// The steps run in this order so that the target uses this frame's timer and the spring uses
    /// this frame's target. The stretch then reads the new position, and the swap comes last.
    /// </summary>
    public void UpdateDriver()
    {
      UpdateTimer();
      UpdateTargetPosition();
      UpdateMoveable();
      UpdateStretchable();
      TeeterStack();
      UpdateTrashable();
    }
    public int DriverPriority { get { return 0; } }
    #endregion

    #region Unity
    /// <summary>
    /// Each Subscribe helper unsubscribes first, so enabling again does not register the handlers
    /// twice.
    /// </summary>
    private void OnEnable()
    {
      SpotManager.Instance.AddDriver(this);
      SubscribeToSnappingForce(SnappingForce);
      SubscribeToSocket(Socket);
    }
    private void OnDisable()
    {
      SpotManager.Instance.RemoveDriver(this);
      UnsubscribeFromSnappingForce(SnappingForce);
      UnsubscribeFromSocket(Socket);
    }
    /// <summary>
    /// Both values are in the Moveable's local space; OnDetach snaps back to this StartPosition.
    /// </summary>
    private void Start()
    {
      StartPosition = Moveable.LocalPosition;
      TargetPosition = Moveable.LocalPosition;
    }
    /// <summary>
    /// Only the vertical part of the push is kept, divided by m_Mass: force (4, 6) with mass 2 adds
    /// (0, 3).
    /// </summary>
    private void OnForceAt(Vector2 force, Vector2 point)
    {
      Moveable.Velocity += Vector2.Scale(
        force, Vector2.up) / m_Mass;
    }
    /// <summary>
    /// Non-trashable pieces are ignored, leaving Trashable and the timer as they were.
    /// </summary>
    private void OnAttach(Socket socket, ISocketable piece)
    {
      if (TrashableUtil.IsTrashable(piece))
      {
        Trashable = piece as IPiece;
      }
    }
    /// <summary>
    /// The detached piece is not checked, so any detach snaps the Moveable back and clears the
    /// piece, which also zeroes the timer.
    /// </summary>
    private void OnDetach(Socket socket, ISocketable piece)
    {
      Moveable.LocalPosition = StartPosition;
      TargetPosition = StartPosition;
      Trashable = null;
    }

    private void SubscribeToSnappingForce(SnappingForce force)
    {
      UnsubscribeFromSnappingForce(force);
      if (force)
      {
        force.OnForceAt += OnForceAt;
      }
    }
    private void UnsubscribeFromSnappingForce(SnappingForce force)
    {
      if (force)
      {
        force.OnForceAt -= OnForceAt;
      }
    }
    private void SubscribeToSocket(Socket socket)
    {
      UnsubscribeFromSocket(socket);
      if (socket)
      {
        socket.OnDidAttach += OnAttach;
        socket.OnDidDetach += OnDetach;
      }
    }
    private void UnsubscribeFromSocket(Socket socket)
    {
      if (socket)
      {
        socket.OnDidAttach -= OnAttach;
        socket.OnDidDetach -= OnDetach;
      }
    }
    #endregion

    #region Updates
    private void UpdateTimer()
    {
      // The timer only advances while a piece is held, by the frame's time, as UpdateDriver runs
      // once per frame.
      TimeSinceTrashed += Trashable == null ? 0f : UnityEngine.Time.deltaTime;
    }
    /// <summary>
    /// With delay 0.5, anticipation 0.2, principal 0.3 and 0.6 s elapsed, timeUp is 0.5 and timeOut
    /// is 0, so the spot has risen halfway to m_AnticipationDistance. When timeOut reaches 1, the
    /// rise and fall net out to CalculateTrashableDistance below StartPosition.
    /// </summary>
    private void UpdateTargetPosition()
    {
      Vector2 target = StartPosition;
      if (Trashable != null)
      {
        // Ease the trash up and out to show that it's going to be trashed
        float timeUp =
          Mathf.Clamp01((TimeSinceTrashed - m_Delay) / m_AnticipationTime);
        float timeOut =
          Mathf.Clamp01((TimeSinceTrashed - m_Delay - m_AnticipationTime) /
                         m_PrincipalTime);

        Vector2 dir =
          BrivaLix.Sine.EaseInOut(0f, m_AnticipationDistance, timeUp) * Vector2.up;
        Vector2 dist =
          BrivaLix.Sine.EaseInOut(
            0f,
            m_AnticipationDistance + CalculateTrashableDistance(Trashable),
            timeOut) * Vector2.down;

        target += dir + dist;
      }
      TargetPosition = target;
    }
    /// <summary>
    /// Each update keeps (1 - damping) of the velocity and adds stiffness / mass times the offset
    /// to the target. With stiffness 0.5, mass 2 and an offset of 1, that adds 0.25.
    /// </summary>
    private void UpdateMoveable()
    {
      // https://en.wikipedia.org/wiki/Verlet_integration
      Moveable.LocalVelocity *= (1f - m_SpringDamping);
      Moveable.LocalVelocity += 
        (TargetPosition - Moveable.LocalPosition) * 
         m_SpringStiffness / 
         m_Mass;
      Moveable.ApplyVelocity();
    }
    /// <summary>
    /// (-1)^NestedChildCount is +1 for an even nested count and -1 for an odd one, which picks the
    /// side. The push grows with the magnitude of the vertical speed.
    /// </summary>
    private void TeeterStack()
    {
      if (Trashable != null)
      {
        float direction = Mathf.Pow(-1f, Socket.NestedChildCount);
        Vector2 accel =
          m_TeeterResponse * Mathf.Abs(Moveable.Velocity.y) * Vector2.right;
        Moveable.TriggerAccelerationEvent(Moveable, direction * accel);
      }
    }
    /// <summary>
    /// With no piece held, the timer stays at zero, and with the inspector ranges trashTime is not
    /// negative, so the strict comparison keeps this from firing.
    /// </summary>
    private void UpdateTrashable()
    {
      float trashTime = 
        m_Delay + m_AnticipationTime + m_PrincipalTime + m_RecoveryTime;
      if (TimeSinceTrashed > trashTime)
      {
        AttachPiece(DetachNestedPiece(Trashable));
      }
    }
    /// <summary>
    /// Dividing the limit by the response before clamping keeps the final stretch within
    /// m_StretchLimit. For example, limit 0.2 and response 0.5 clamp the lag to 0.4, which gives a
    /// stretch of at most 0.2.
    /// </summary>
    private void UpdateStretchable()
    {
      float stretchLimit = m_StretchLimit / m_StretchResponse;
      Vector2 posDiff = Moveable.LocalPosition - TargetPosition;
      posDiff = Vector2.ClampMagnitude(posDiff, stretchLimit);
      Stretchable.StretchDistance = m_StretchResponse * posDiff.y;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Vertical gap from the socket holding the piece down to the piece's Moveable;
    /// UpdateTargetPosition lowers the spot by this much.
    /// </summary>
    private float CalculateTrashableDistance(ITrashable piece)
    {
      Socket outerSocket = SocketUtil.GetSocket(piece);
      Socketable socketable = SocketableUtil.GetSocketable(piece);
      return outerSocket.Position.y - socketable.Moveable.Position.y;
    }
    /// <summary>
    /// Takes the piece nested on the trashable and detaches it, then stashes the trashable through
    /// PieceManager and plays the particles and audio. The nested piece, or null, is returned for
    /// AttachPiece.
    /// </summary>
    private ISocketable DetachNestedPiece(ITrashable trashable)
    {
      // Detach nested pieces
      Socket socket = SocketUtil.GetSocket(trashable);
      ISocketable nestedPiece = socket.GetFirstContent();
      // This reads the first content again rather than reusing nestedPiece; on an empty socket
      // that is null, and Detach ignores it.
      socket.Detach(socket.GetFirstContent());

      // Effects
      PieceManager.Instance.StashPiece(trashable as IPiece);
      if (Particles)
      {
        Particles.Play();
      }
      AudioUtil.PlayAudio(Audio);
      return nestedPiece;
    }
    /// <summary>
    /// Moves this spot's Moveable only vertically, onto the piece's anchor of the snapper's anchor
    /// type, then attaches the piece to this socket.
    /// </summary>
    private void AttachPiece(ISocketable piece)
    {
      if (piece != null)
      {
        AlignableAnchor anchor =
          AlignableUtil.GetAnchor(piece, Snapper.AnchorType);

        Moveable.Position +=
          Vector2.Scale(
            anchor.Position - Moveable.Position, Vector2.up);

        Socket.Attach(piece);
        // Set after Attach so the delay is skipped: timeUp starts from 0 at once, and the next
        // swap comes after the anticipation, principal and recovery times.
        TimeSinceTrashed = m_Delay;
      }
    }
    #endregion

    #region Privatey Bits
    /// <summary>
    /// Taken from the socket's GameObject, not this one, because the socket's object is what rises
    /// and falls.
    /// </summary>
    private Moveable Moveable
    {
      get
      {
        m_Moveable =
          m_Moveable ??
          Socket.GetComponent<Moveable>();
        return m_Moveable;
      }
    }
    private SocketSnapper Snapper
    {
      get
      {
        m_Snapper =
          m_Snapper ??
          SocketSnapper.FindInstance(Socket);
        return m_Snapper;
      }
    }
    private SnappingForce SnappingForce
    {
      get
      {
        m_SnappingForce =
          m_SnappingForce ??
          GetComponent<SnappingForce>();
        return m_SnappingForce;
      }
    }
    /// <summary>
    /// Always the first socket of SnappingForce, read fresh on each access.
    /// </summary>
    private Socket Socket
    {
      get
      {
        return SnappingForce.Sockets[0];
      }
    }
    /// <summary>
    /// Uses the inspector value if one is set, otherwise the first Stretchable in the children.
    /// </summary>
    private Stretchable Stretchable
    {
      get
      {
        m_Stretchable =
          m_Stretchable ??
          GetComponentInChildren<Stretchable>();
        return m_Stretchable;
      }
    }
    /// <summary>
    /// Every assignment, null included, restarts TimeSinceTrashed at zero.
    /// </summary>
    private IPiece Trashable
    {
      get
      {
        return m_Trashable;
      }
      set
      {
        m_Trashable = value;
        TimeSinceTrashed = 0f;
      }
    }

    // Helpers
    private Vector2 StartPosition { get; set; }
    private Vector2 TargetPosition { get; set; }
    private float TimeSinceTrashed { get; set; }
    private GameObject Audio { get { return m_Audio; } }
    private ParallaxParticles Particles { get { return m_Particles; } }
    #endregion
  }
}
