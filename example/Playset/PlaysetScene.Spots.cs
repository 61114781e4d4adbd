using System;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Effects.Color;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Spots.Common;
using DravoVik.Spots.Ground;
using DravoVik.Spots.Trash;
using DravoVik.Spots.Vehicles;
using DravoVik.Spots.Water;
using DravoVik.Time;
using PelneTra;
using TalsaVio.Depth;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The spots' part of the playset, at world x 20 to 36 on the floor: a puddle whose waves
    /// scroll (20.3); a rug, a ground spot that tells the peacock standing beside it (22.8) when it
    /// is put on it, with a burst (21.5); a windmill that a swipe or a piece swept past spins
    /// (23.8, its hub at y -1); a spring ride pulled by its seat (25.8); a trash bin that takes
    /// the trashable can beside it (28.2, can at 27); a pond at y -3.2 (29.5 to 32.7) with two
    /// floating sockets (30 and 32.2, a squid floating on the second; a trashable bottle stands
    /// at 29.3) that sinks trashable pieces and floats anything let go over its water; and a cart
    /// with a tiger in its seat that a finger drives by its body or its passenger, within x 33.3
    /// to 35.7. In the sky a sun (23, 3.5) and a moon
    /// (33, 3.5) switch day and night: at night the sky tints, the stars fade in, the moon disc
    /// rises, and the peacock sleeps, its snore growing louder.
    /// </summary>
    public partial class PlaysetScene
    {
        public Piece Peacock, Can, Bottle, Squid, Tiger;
        public Socket RugSpot, BinSocket, PondSocketA, PondSocketB, Submerged, CartSeat;
        public Spinner Windmill;
        public SpringRideDragger SpringRide;
        public PondDriver Pond;
        public PondWave PondWave, PuddleWave;
        public VehicleMover Cart;
        public VehicleSuspension CartBody;
        public VehiclePipeSocketAnchor CartPipe;
        public MaterialColorer SkyTint;
        public MeshRenderer Stars;
        public Moveable MoonDisc;
        public ProximityAudioBehaviour Snore;

        partial void BuildSpots()
        {
            Peacock = MakeCharacter("Peacock", typeof(Zoo.BachPeacock), 0.8f, 1.2f, 1.5f);
            var router = Peacock.gameObject.Add<SpotMessageRouter>();
            Peacock.Add<Piece>("m_SpotMessageRouter", router);
            var react = Peacock.gameObject.Add<FaceReactionOnAttach>("m_TriggerRigReaction", Peacock.GetComponent<TriggerRigReaction>());
            var flap = Peacock.gameObject.Add<FlapWhileAttached>("m_Flappers", AddWings(Peacock, 0.8f, 1.2f));
            foreach (var (message, receiver) in new (Type, MonoBehaviour)[] { (typeof(AttachedMessage), react), (typeof(AttachedMessage), flap), (typeof(DetachedMessage), flap) })
                SceneKit.Make(message.Name, router.transform).Add<SpotMessageRouting>("m_SpotType", typeof(GroundSpot), "m_MessageType", message, "m_Receiver", receiver);
            Stock(Peacock, 1);
            Stock(Can = Topped(MakePiece("Can", typeof(Zoo.PopCola), 0.4f, 0.9f, 0.5f), 0.9f, true), 1);
            Stock(Bottle = Topped(MakePiece("Bottle", typeof(Zoo.WaterBottle), 0.4f, 1f, 0.5f), 1f, true), 1);
            Stock(Squid = Topped(MakePiece("Squid", typeof(Zoo.ToySquid), 0.6f, 0.9f, 0.5f), 0.9f, false), 1);
            Stock(Tiger = Topped(MakePiece("Tiger", typeof(Zoo.ToyTiger), 0.5f, 0.9f, 1.5f), 0.9f, false), 1);

            BuildPuddle(20.3f);
            BuildRug(21.5f);
            BuildWindmill(23.8f);
            BuildSpringRide(25.8f);
            BuildBin(28.2f);
            BuildPond(31.1f);
            BuildCart(34.5f);
            BuildSky();

            Stage(typeof(Zoo.BachPeacock), Ground, 22.8f, -3.5f);
            Stage(typeof(Zoo.PopCola), Ground, 27f, -3.5f);
            Stage(typeof(Zoo.WaterBottle), Ground, 29.3f, -3.5f);
            Stage(typeof(Zoo.ToySquid), PondSocketB, 32.2f, -3.2f);
            Stage(typeof(Zoo.ToyTiger), CartSeat, 34.5f, -2.5f);
        }

        /// <summary>
        /// A piece with a socket on its top, where another piece rides; trashable or not. It is
        /// taller than the snapping distance, so a piece let go is never offered its own top.
        /// </summary>
        Piece Topped(Piece piece, float height, bool trashable)
        {
            piece.Add<Piece>("m_Socket", MakeSocket("Top", piece.transform, 0f, height, typeof(ButtAnchor)), "m_IsTrashable", trashable);
            return piece;
        }

        /// <summary>A plain mesh with its own material, its properties set so the renderer can take them.</summary>
        static MeshRenderer Renderer(GameObject go, string material, params string[] properties)
        {
            var renderer = go.Add<MeshRenderer>();
            renderer.sharedMaterial = new Material { name = material };
            foreach (var property in properties) renderer.sharedMaterial.SetFloat(property, 0f);
            return renderer;
        }

        /// <summary>A puddle: waves only, with no sockets.</summary>
        void BuildPuddle(float x)
        {
            var puddle = SceneKit.Make("Puddle", World, x, -3.5f);
            puddle.Add<PondWaveDriver>();
            var wave = SceneKit.Make("Wave", puddle.transform);
            Renderer(wave, "Water", "_Amplitude", "_Wavelength", "_Phase");
            PuddleWave = wave.Add<PondWave>("m_Amplitude", 0.05f, "m_Wavelength", 1f, "m_Velocity", 0.01f);
        }

        /// <summary>
        /// A rug on the ground: a ground spot telling what is put on it and taken off, with a burst
        /// of confetti each time a piece lands.
        /// </summary>
        void BuildRug(float x)
        {
            var rug = SceneKit.Make("Rug", World, x, -3.5f);
            rug.Add<GroundSpot>("m_NotifyAttachedDetached", true);
            RugSpot = MakeSocket("Spot", rug.transform, 0f, 0f, typeof(FootAnchor));
            RugSpot.gameObject.Add<ParticlesOnAttach>("OnAttach", ParticlesOnAttach.TriggerType.Play,
                "m_ParallaxParticles", RugSpot.gameObject.Add<ParallaxParticles>("m_ParticleSystem", Particles("Confetti")));
        }

        /// <summary>
        /// A windmill on a pole: its wheel turns when swiped or when a piece is swept past it in
        /// the air, and blows a breeze while it is held.
        /// </summary>
        void BuildWindmill(float x)
        {
            var pole = SceneKit.Make("Windmill", World, x, -3.5f);
            var wheel = SceneKit.Make("Wheel", pole.transform, 0f, 2.5f);
            wheel.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 0.8f));
            SceneKit.Make("Tip", wheel.transform, 0f, 0.8f);
            var grabbable = wheel.Add<Grabbable>();
            wheel.Box(1.6f, 1.6f);
            wheel.Add<TouchAreaGrabber>();
            Windmill = wheel.Add<Spinner>("m_Camera", Camera);
            pole.Add<SpinnerDriver>("m_AirSocket", Air, "m_HandSocket", Ground, "m_Friction", 0.02f, "m_MaxAngularVelocity", 5f);
            wheel.Add<ParticlesOnGrab>("TriggerOnGrab", ParticlesOnGrab.TriggerType.Play, "TriggerOnRelease", ParticlesOnGrab.TriggerType.Stop,
                "Grabbable", grabbable, "GrabbableSockets", new Socket[0],
                "m_ParallaxParticles", wheel.Add<ParallaxParticles>("m_ParticleSystem", Particles("Breeze")));
            wheel.Add<Layer>();
        }

        /// <summary>
        /// A spring ride: a coil that stretches and leans toward the finger holding its seat, as
        /// far as its limit, and springs back when let go.
        /// </summary>
        void BuildSpringRide(float x)
        {
            var ride = SceneKit.Make("SpringRide", World, x, -3.5f);
            ride.Add<RigDriver>();
            var coil = SceneKit.Make("Coil", ride.transform);
            var stretch = coil.Add<Stretchable>("m_Mass", 1f);
            coil.Add<StretchSpring>("m_Stiffness", 0.1f, "m_Damping", 0.1f, "m_StretchLimit", 0.5f);
            var lean = coil.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 1.5f), "m_Mass", 1f);
            coil.Add<RotationSpring>("m_Stiffness", 0.1f, "m_Damping", 0.1f, "m_RotationLimit", 30f);
            coil.Add<PartDriver>();
            var seat = SceneKit.Make("Seat", coil.transform, 0f, 1.5f);
            seat.Box(0.8f, 0.5f);
            seat.Add<TouchAreaGrabber>();
            SpringRide = ride.Add<SpringRideDragger>("m_Rotatable", lean, "m_Stretchable", stretch, "m_Grabbable", seat.Add<Grabbable>(),
                "m_Strength", 0.5f, "m_Damping", 0.2f, "m_Limit", 0.5f);
            ride.Add<SpringRideDriver>();
        }

        /// <summary>
        /// A trash bin: a trashable piece put in rises, drops in and is gone after the bin's
        /// timeline (1.2 s) with a puff and a sound; the bin bounces when pieces land in it.
        /// </summary>
        void BuildBin(float x)
        {
            var bin = SceneKit.Make("Bin", World, x, -3.5f);
            SceneKit.Make("Body", bin.transform).Add<Stretchable>();
            var mouth = SceneKit.Make("Mouth", bin.transform, 0f, 1f);
            BinSocket = mouth.Add<Socket>();
            mouth.Add<Moveable>();
            mouth.Add<SocketSnapper>("m_Socket", BinSocket, "m_AnchorType", typeof(ButtAnchor));
            mouth.Add<SocketProximityPoint>("m_Socket", BinSocket);
            mouth.Add<DetachOnGrab>("m_Socket", BinSocket);
            bin.Add<SnappingForce>("m_ForceClamp", 2f);
            bin.Add<TrashDriver>("m_Mass", 2f, "m_SpringStiffness", 0.3f, "m_SpringDamping", 0.2f,
                "m_Delay", 0.5f, "m_AnticipationTime", 0.2f, "m_AnticipationDistance", 0.3f, "m_PrincipalTime", 0.3f, "m_RecoveryTime", 0.2f,
                "m_StretchResponse", 0.5f, "m_StretchLimit", 0.2f, "m_TeeterResponse", 0.1f, "m_Audio", Sound("Crunch"),
                "m_Particles", mouth.Add<ParallaxParticles>("m_ParticleSystem", Particles("Dust")));
        }

        /// <summary>
        /// A pond, its water at y -3.2 from x -1.6 to 1.6 around its centre: two floating sockets
        /// that sag under their pieces' weight (a piece taken out drips), the socket below the
        /// water where trashable pieces sink to, and a wave. A piece let go over the water floats
        /// on a clone of the template socket, which splashes as it appears.
        /// </summary>
        void BuildPond(float x)
        {
            var pond = SceneKit.Make("Pond", World, x, -3.2f);
            pond.Add<Layer>();
            var wave = SceneKit.Make("Wave", pond.transform);
            Renderer(wave, "Water", "_Amplitude", "_Wavelength", "_Phase");
            PondWave = wave.Add<PondWave>("m_Amplitude", 0.1f, "m_Wavelength", 2f, "m_Velocity", 0.005f);
            var floats = SceneKit.Make("Floats", pond.transform);
            floats.Add<Layer>();
            floats.Add<SnappingForce>("m_ForceClamp", 2f);
            PondSocketA = PondSocket("PondSocketA", floats.transform, -1.1f);
            PondSocketB = PondSocket("PondSocketB", floats.transform, 1.1f);
            // The socket that is cloned for a piece let go over the water: kept empty, as nothing
            // snaps into it.
            var template = PondSocket("Template", floats.transform, 0f);
            template.GetComponent<SocketProximityPoint>().enabled = false;
            var clonable = template.transform.parent.gameObject;
            clonable.Add<ParticlesOnEnable>("TriggerOnEnable", ParticlesOnEnable.TriggerType.Play,
                "m_ParallaxParticles", clonable.Add<ParallaxParticles>("m_ParticleSystem", Particles("Splash")));
            var submerged = SceneKit.Make("Submerged", pond.transform, 0f, -0.8f);
            Submerged = submerged.Add<Socket>();
            floats.Add<PondSocketDriver>("m_Mass", 2f, "m_Gravity", 0.02f, "m_FloatWeightLimit", 0.1f, "m_FloatStiffness", 0.2f,
                "m_FloatDamping", 0.2f, "m_SinkDelay", 1f, "m_SinkWeightLimit", 0.02f, "m_SinkDamping", 0.1f,
                "m_SubmergedSocket", Submerged, "m_SubmergedDepth", 0.8f, "m_ClonablePondSocket", clonable);
            Pond = pond.Add<PondDriver>("m_LeftBound", -1.6f, "m_RightBound", 1.6f, "m_WaterHeight", 0f);
        }

        /// <summary>A floating socket on its own depth layer; a piece taken out of it is given drips.</summary>
        Socket PondSocket(string name, Transform parent, float x)
        {
            var root = SceneKit.Make(name, parent, x, 0f);
            root.Add<Layer>();
            var socket = MakeSocket("Socket", root.transform, 0f, 0f, typeof(FootAnchor));
            socket.gameObject.Add<Moveable>();
            socket.gameObject.Add<ParticleGiver>("m_Socket", socket, "OnDetach", ParticleGiver.TriggerType.Give,
                "ParallaxParticles", socket.gameObject.Add<ParallaxParticles>("m_ParticleSystem", Particles("Drips")));
            return socket;
        }

        /// <summary>
        /// A cart: dragged by its body (through the handle that follows it) or by its passenger,
        /// it follows the finger within its bounds while the view tracks it; its wheels roll, its
        /// body sags with its passengers' mass, and the exhaust pipe on the body's dock winds up
        /// with speed, puffs and recoils.
        /// </summary>
        void BuildCart(float x)
        {
            var road = SceneKit.Make("Road", World, x, -3.5f);
            var car = SceneKit.Make("Cart", road.transform);
            var moveable = car.Add<Moveable>();
            var grabbable = car.Add<Grabbable>();
            car.Add<RigDriver>();
            var wheels = new Rotatable[2];
            for (int i = 0; i < 2; i++)
            {
                wheels[i] = SceneKit.Make(i == 0 ? "WheelL" : "WheelR", car.transform, i == 0 ? -0.5f : 0.5f, 0.3f)
                    .Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 0.3f));
                SceneKit.Make("Valve", wheels[i].transform, 0f, 0.25f);
            }
            var body = SceneKit.Make("Body", car.transform);
            body.Add<Moveable>();
            body.Add<SnappingForce>("m_ForceClamp", 2f);
            var center = SceneKit.Make("Center", body.transform, 0f, 0.4f).Add<MoveableDock>();
            var pipeDock = SceneKit.Make("PipeDock", body.transform, -0.8f, 0.4f).Add<MoveableDock>();
            var seat = SceneKit.Make("Seat", body.transform, 0f, 0.6f);
            CartSeat = seat.Add<Socket>();
            seat.Add<SocketSnapper>("m_Socket", CartSeat, "m_AnchorType", typeof(ButtAnchor));
            seat.Add<SocketProximityPoint>("m_Socket", CartSeat);
            seat.Add<DetachOnPluck>("m_Socket", CartSeat, "m_Distance", 1.5f);
            var pipe = SceneKit.Make("Pipe", car.transform, -0.8f, 0.4f);
            pipe.Add<Moveable>();
            CartPipe = pipe.Add<VehiclePipeSocketAnchor>("m_Dock", pipeDock, "m_Gravity", 0.01f);
            pipe.Add<Stretchable>();
            pipe.Add<StretchSpring>("m_Stiffness", 0.3f, "m_Damping", 0.2f, "m_StretchLimit", 0.3f);
            pipe.Add<PartDriver>();
            pipe.Add<VehiclePipeDriver>("m_Audio", Sound("Putt"), "m_Freq", 1f, "m_WindupDist", 0.3f);
            CartBody = body.Add<VehicleSuspension>("m_UpperLimit", 0.2f, "m_LowerLimit", -0.2f, "m_Mass", 5f, "m_Stiffness", 0.3f,
                "m_Damping", 0.3f, "m_Gravity", 0.02f, "m_PipeAnchor", CartPipe, "m_Recoil", 3f);
            body.Add<PartDriver>("m_Dock", center);
            SceneKit.Make("PipeDriver", body.transform).Add<PartDriver>("m_Dock", pipeDock);
            car.Add<VehicleDragger>("m_Response", 0.3f, "m_PanTargets", new[] { moveable });
            Cart = car.Add<VehicleMover>("m_Mass", 2f, "m_Friction", 0.1f, "m_Wheels", wheels, "m_LeftBound", -1.2f, "m_RightBound", 1.2f);
            car.Add<VehicleDriver>();

            // The dragger switches off the colliders under it, so the body is held through a
            // handle beside it that follows the body's dock.
            var handle = SceneKit.Make("Handle", road.transform, 0f, 0.6f);
            handle.Add<Moveable>();
            handle.Add<MoveableAnchor>("m_Dock", center);
            handle.Box(1.6f, 0.8f);
            handle.Add<TouchAreaGrabber>("m_Grabbable", grabbable);
        }

        /// <summary>
        /// The sky: a sun and a moon that set the time of day when tapped, and what listens: the
        /// sky's tint, the stars' fade, the moon disc's rise and the volume of the peacock's snore.
        /// </summary>
        void BuildSky()
        {
            foreach (var (name, x, time) in new[] { ("Sun", 23f, TimeState.Day), ("Moon", 33f, TimeState.Night) })
            {
                var go = SceneKit.Make(name, World, x, 3.5f);
                go.Box(0.8f, 0.8f);
                go.Add<TouchAreaGrabber>();
                go.Add<TimeStateSwitcher>("TimeState", time, "Grabbable", go.Add<Grabbable>());
            }

            var sky = SceneKit.Make("Sky", World, 28f, 2f);
            SkyTint = sky.Add<MaterialColorer>("m_Renderer", Renderer(sky, "Sky"), "m_PropertyName", "_Color", "m_Color", Color.white);
            sky.Add<TimeStateColorer>("MaterialColorer", SkyTint, "TintTime", TimeState.Night, "TintColor", new Color(0.2f, 0.2f, 0.5f, 1f),
                "Response", 0.1f, "Damping", 0.7f);

            var stars = SceneKit.Make("Stars", World, 28f, 3f);
            Stars = Renderer(stars, "Stars");
            Stars.sharedMaterial.color = new Color(1f, 1f, 1f, 0f);
            stars.Add<TimeStateFader>("OpaqueTime", TimeState.Night, "Renderer", Stars, "Response", 0.1f, "Damping", 0.7f);

            var moon = SceneKit.Make("MoonDisc", World, 29f, -6f);
            MoonDisc = moon.Add<Moveable>();
            var targets = new[] { new TimeStateMoveTarget { TimeState = TimeState.Day, TargetTransform = SceneKit.Make("Set", World, 29f, -6f).transform },
                new TimeStateMoveTarget { TimeState = TimeState.Night, TargetTransform = SceneKit.Make("Risen", World, 29f, 2.5f).transform } };
            moon.Add<TimeStateMover>("Moveable", MoonDisc, "Targets", targets, "Response", 0.05f, "Damping", 0.8f);

            // The peacock snores the louder the longer it sleeps, and stops as it wakes.
            Snore = Peacock.GetComponentInChildren<ProximityAudioBehaviour>(true);
            Snore.Volume = 0f;
            Peacock.gameObject.Add<TimeStateAudioController>("m_AudioProximityPoint", Snore, "FadeResponse", 0.1f,
                "VolumeTargets", new[] { new TimeStateVolumeTarget { TimeState = TimeState.Day, VolumeTarget = 0f },
                    new TimeStateVolumeTarget { TimeState = TimeState.Night, VolumeTarget = 1f } });
        }
    }
}
