using System;
using CalterelAudio;
using CalterelNavigation;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Flooring;
using DravoVik.Looking;
using DravoVik.Panning;
using DravoVik.Parallax;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Scene;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Stagings;
using DravoVik.Time;
using PelneTra;
using TalsaVio.Depth;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The playset scene, built in code as the editor had it: the controller at the root, the
    /// camera, the managers, the pan with its parallax layers, the floor with the socket for free
    /// pieces, the piece inventory and one staging. Each part of the playset adds itself in its
    /// own file through one of the partial Build methods; the finished tree is woken at once.
    /// The camera shows world x from -6.7 to 6.7 and y from -5 to 5 around the pan position; the
    /// pan reaches from -30 to 30, and the floor at y -3.5 spans the world from -40 to 40.
    /// </summary>
    public partial class PlaysetScene
    {
        public static PlaysetScene Current { get; private set; }

        public PlaysetSceneController Controller;
        public Camera Camera;
        public Transform Managers, Inventory, World, Far, Near, Attacher;
        public PanController Pan;
        public FloorSegment Floor;
        public Socket Ground, Air;
        public SnappingPieceAcceptor Acceptor;

        /// <summary>Launches the app, opens the Zoo pack and brings this scene in.</summary>
        public static PlaysetScene Open()
        {
            ZooApp.Start();
            ZooApp.OpenZoo();
            SceneNavigator.Instance.NavigateToScene(Build);
            ZooApp.Settle();
            return Current;
        }

        /// <summary>Builds the scene (the navigator calls this while it loads the scene).</summary>
        public static SceneController Build()
        {
            var scene = Current = new PlaysetScene();
            scene.BuildCore();
            scene.BuildPlay();
            scene.BuildPieces();
            scene.BuildCharacters();
            scene.BuildSpots();
            scene.BuildRides();
            // The floor goes last, so free pieces are drawn in front of everything.
            scene.Floor.transform.SetSiblingIndex(scene.World.childCount - 1);
            return SceneKit.Activate(scene.Controller);
        }

        partial void BuildPlay();
        partial void BuildPieces();
        partial void BuildCharacters();
        partial void BuildSpots();
        partial void BuildRides();

        void BuildCore()
        {
            var root = SceneKit.Make("Playset");
            Controller = root.Add<PlaysetSceneController>();
            Camera = ZooApp.BuildCamera(root.transform);
            ZooApp.BuildHomeButton(root.transform);

            Managers = SceneKit.Make("Managers", root.transform).transform;
            Managers.gameObject.Add<RigManager>();
            Managers.gameObject.Add<SpotManager>();
            Managers.gameObject.Add<SocketManager>();
            Managers.gameObject.Add<TimeStateManager>();
            Managers.gameObject.Add<MusicManager>("m_FadeDuration", 0.5f);
            Managers.gameObject.Add<AudioManager>();
            Managers.gameObject.Add<PieceManager>();
            var inventory = SceneKit.Make("Inventory", Managers);
            Inventory = inventory.transform;
            inventory.Add<PieceInventory>("m_Singles", SceneKit.Make("Singles", Inventory).transform);

            BuildPan(root.transform);
            BuildFloor();
            BuildStaging(root.transform);
            root.Add<LayerRootHelper>("m_RootLayers", new[] { World.GetComponent<Layer>() });
        }

        void BuildPan(Transform root)
        {
            var pan = SceneKit.Make("Pan", root);
            var grabbable = pan.Add<Grabbable>();
            var bounds = pan.Add<PanBounds>("m_MarginLeft", -30f, "m_MarginRight", 30f, "m_BleedLimit", 1f);
            var damper = pan.Add<PanDamper>("m_Damping", 0.1f);
            var parallax = SceneKit.Make("Parallax", pan.transform);
            var moveable = parallax.Add<Moveable>();
            parallax.Add<ParallaxTransform>();
            parallax.Add<ParallaxProjector>();
            var tracker = pan.Add<PanTargetTracker>("m_Bounds", bounds, "m_Camera", Camera, "m_Damper", damper, "m_Moveable", moveable,
                "m_Strength", 0.05f, "m_SafeArea", 0.6f, "m_ResponseFade", 0.1f);
            var grabber = pan.Add<PanGrabber>("m_Camera", Camera, "m_Grabbable", grabbable, "m_IsGrabEnabled", true,
                "m_DragOverAllowance", 0.2f, "m_Priority", -10);
            pan.Add<PanDragger>("m_Bounds", bounds, "m_Grabber", grabber, "m_Moveable", moveable, "m_TargetTracker", tracker,
                "m_MotionScale", 1f, "m_Stiffness", 0.5f);
            pan.Add<PanLimiter>("m_Bounds", bounds, "m_Moveable", moveable, "m_Grabbable", grabbable,
                "m_SpringStiffness", 0.1f, "m_SpringDamping", 0.5f, "m_BleedStepLimit", 0.2f);
            Pan = pan.Add<PanController>();

            Far = Layered("Far", parallax.transform, 2f);
            World = Layered("World", parallax.transform, 0f);
            Near = Layered("Near", parallax.transform, -0.2f);
            World.gameObject.Add<SocketProximityMap>();
            World.gameObject.Add<LookTargetMap>();
            World.gameObject.Add<EaterMap>();
            var blockers = World.gameObject.Add<SocketBlockerMap>();
            Acceptor = World.gameObject.Add<SnappingPieceAcceptor>("m_DistanceLimit", 0.8f, "m_SpeedLimit", 0.5f,
                "m_ProximityMaps", new[] { World.GetComponent<SocketProximityMap>() }, "m_BlockerMap", blockers);
        }

        /// <summary>A parallax layer at a depth, with its own depth-layer tree.</summary>
        static Transform Layered(string name, Transform parent, float depth)
        {
            var go = SceneKit.Make(name, parent);
            go.Add<ParallaxTransform>("m_LocalParallaxDepth", depth);
            go.Add<Layer>();
            return go.transform;
        }

        /// <summary>
        /// The floor owns the ground socket, where pieces stand; nested in it is the socket for
        /// free pieces, which drags them, keeps them on screen and out of the floor, and lets them
        /// fall until they land on the ground.
        /// </summary>
        void BuildFloor()
        {
            var floor = SceneKit.Make("Floor", World, 0f, -3.5f);
            var ground = SceneKit.Make("Ground", floor.transform);
            Ground = ground.Add<Socket>();
            ground.Add<DetachOnGrab>();
            Floor = floor.Add<FloorSegment>("m_Socket", Ground, "m_Left", new Vector2(-40f, 0f), "m_Right", new Vector2(40f, 0f));

            var air = SceneKit.Make("Air", floor.transform, 0f, 3.5f);
            Air = air.Add<Socket>();
            air.Add<PieceDragger>("m_Socket", Air, "m_AcceptorPriority", -100,
                "m_Confiner", air.Add<Confiner>("m_Left", -6.2f, "m_Right", 6.2f),
                "m_Dragger", air.Add<Dragger>("m_Stiffness", 0.5f, "m_GrabOffsetDecayRate", 0.5f),
                "m_Floorer", air.Add<Floorer>("m_Gravity", 0.02f));
            air.Add<AttachToFloor>("m_Socket", Air);
        }

        void BuildStaging(Transform root)
        {
            var stagings = SceneKit.Make("Stagings", root);
            stagings.Add<StagingController>("m_PanController", Pan, "m_PanDistance", 1f, "m_PanForce", 0.02f);
            var staging = SceneKit.Make("Staging", stagings.transform);
            staging.Add<Staging>("m_ProjectorPosition", 0f);
            var attacher = SceneKit.Make("Attacher", staging.transform);
            attacher.Add<PieceAttacher>();
            Attacher = attacher.transform;

            var giraffe = MakePiece("Giraffe", typeof(Zoo.AbbyGiraffe), 1f, 2f, 2f);
            giraffe.gameObject.Add<AudioOnEnable>("m_Audio", Sound("Hello"));
            Stock(giraffe, 2);
            Stock(Food("Apple", typeof(Zoo.Apple), Color.red), 3);
            Stage(typeof(Zoo.AbbyGiraffe), Ground, -2f, -3.5f);
        }

        //
        // Building blocks for the parts
        //

        /// <summary>
        /// A piece as its prefab has it, standing on its feet at its position: its body (moveable,
        /// socketable, depth layer), touch area and grab, floor contact, the pan's tracking, and
        /// the butt and foot anchors at the feet. It keeps its parts as its prefab does, so it is
        /// aligned even while still in its inactive pool. Stock it to put it into the inventory.
        /// </summary>
        public Piece MakePiece(string name, Type sku, float width, float height, float mass)
        {
            return MakePiece<Piece>(name, sku, width, height, mass);
        }

        public T MakePiece<T>(string name, Type sku, float width, float height, float mass) where T : Piece
        {
            var go = SceneKit.Make(name, Inventory);
            var piece = go.Add<T>("m_SKU", sku, "m_Mass", mass);
            SceneKit.Set(piece, "m_Alignable", go.Add<Alignable>("m_Moveable", piece.Moveable));
            SceneKit.Set(piece, "m_Floorable", go.Add<Floorable>());
            SceneKit.Set(piece, "m_Grabbable", go.Add<Grabbable>());
            go.Box(width, height, 0f, height / 2f);
            go.Add<TouchAreaGrabber>();
            go.Add<GrabbedPanTarget>();
            go.Add<LookTarget>();
            SceneKit.Make("Butt", go.transform).Add<ButtAnchor>();
            SceneKit.Make("Feet", go.transform).Add<FootAnchor>();
            return piece;
        }

        /// <summary>An inventory entry holding the piece, with its supply.</summary>
        public PieceInventoryEntry Stock(Piece piece, int supply)
        {
            var entry = SceneKit.Make(piece.name + "Entry", Inventory).Add<PieceInventoryEntry>("m_Supply", supply);
            piece.transform.SetParent(entry.transform, false);
            return entry;
        }

        /// <summary>
        /// A socket that pieces snap into by the anchor type (a piece put in sits on its butt or
        /// stands on its feet), found by the snapping acceptor (where the piece it sits on, if
        /// any, has moved to), that lets a held piece go, with a sound for each.
        /// </summary>
        public Socket MakeSocket(string name, Transform parent, float x, float y, Type anchor)
        {
            var go = SceneKit.Make(name, parent, x, y);
            var socket = go.Add<Socket>();
            go.Add<SocketSnapper>("m_Socket", socket, "m_AnchorType", anchor);
            go.Add<SocketProximityPoint>("m_Socket", socket, "m_Moveable", parent.GetComponent<Moveable>());
            go.Add<DetachOnGrab>("m_Socket", socket);
            go.Add<SocketAudio>("m_Socket", socket, "m_AttachAudio", Sound("Snap"), "m_DetachAudio", Sound("Unsnap"));
            return socket;
        }

        /// <summary>Stages a piece of the SKU into the socket at the world point when the scene starts.</summary>
        public PieceSocketMapping Stage(Type sku, Socket socket, float x, float y)
        {
            var mapping = SceneKit.Make(sku.Name, Attacher);
            mapping.transform.position = new Vector3(x, y, 0f);
            return mapping.Add<PieceSocketMapping>("m_SKU", sku, "m_Socket", socket);
        }

        /// <summary>A sound as the scene keeps it: an object with an audio source and its clip.</summary>
        public GameObject Sound(string clip)
        {
            var sounds = Managers.Find("Sounds") ?? SceneKit.Make("Sounds", Managers).transform;
            var found = sounds.Find(clip);
            if (found) return found.gameObject;
            var go = SceneKit.Make(clip, sounds);
            go.Add<AudioSource>().clip = new AudioClip(clip);
            return go;
        }

        /// <summary>A particle effect as its prefab has it: a short burst on a depth layer.</summary>
        public ParticleSystem Particles(string name)
        {
            var prefabs = Managers.Find("Prefabs") ?? SceneKit.Make("Prefabs", Managers).transform;
            var go = SceneKit.Make(name, prefabs);
            go.Add<Layer>();
            var particles = go.Add<ParticleSystem>();
            var main = particles.main;
            main.loop = false;
            main.duration = 0.5f;
            return particles;
        }

        /// <summary>Moves the view to world x at once, as the staging does when the scene starts.</summary>
        public void PanTo(float x)
        {
            Pan.ParallaxTransform.Projector.ParallaxPosition = new Vector2(x, 0f);
            Pan.Moveable.Velocity = Vector2.zero;
        }

        /// <summary>The screen point of a world point, for touches.</summary>
        public Vector2 ScreenOf(Vector2 world)
        {
            return Camera.WorldToScreenPoint(world);
        }
    }
}
