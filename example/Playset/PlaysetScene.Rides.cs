using System;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Effects.Bendy;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Rotation;
using DravoVik.Sockets;
using DravoVik.Spots.Common;
using DravoVik.Toggles;
using PelneTra;
using UnityEngine;
using Zoo.Pieces;
using Zoo.Rides;
using Zoo.Rigs;
using Zoo.Spots.Rides;
using Zoo.Spots.Scenery;
using Zoo.Spots.TireSwing;
using Zoo.Spots.Vet;
using Zoo.Spots.Weather;

namespace Playset
{
    /// <summary>
    /// The rides, at world x -36 to -20 (a view panned to -28 shows -34.7 to -21.3): a torch
    /// whose flame lights while its holder holds something, a seesaw with a penguin on its left
    /// seat and a rhino beside it, a tire swing hanging from a springy branch with a koala in the
    /// tire (the koala has a seat on its head), a swing that bounces off a rock, with a monkey on
    /// its seat, a ferris wheel with four cars, a vet scale with a needle, a rain cloud drifting
    /// above in its box, and a gator, a lemur and a bone on the ground.
    /// </summary>
    public partial class PlaysetScene
    {
        public Rotatable SeesawBar;
        public Socket SeesawLeft, SeesawRight;
        public TireSwingRopeModel TireRope;
        public Rotatable TireRopeView, TireBranchSpring;
        public Transform TireSwingRoot;
        public Socket TireSeat;
        public VetScale Scale;
        public Socket ScalePan;
        public Rotatable ScaleNeedle;
        public WeatherCloud Cloud;
        public Socket CloudSeat;
        public BendyMesh CloudPuff;
        public Rotatable Wheel;
        public Socket[] WheelCars;
        public Rotatable SwingArm, SwingLeftRope, SwingRightRope, SwingBranch;
        public Socket SwingSeat;
        public Socket TorchHolder;
        public Toggle TorchFlame;
        public GatorDriver Gator;
        public Piece Penguin, Rhino, Koala, Monkey, Lemur, Bone;

        partial void BuildRides()
        {
            Stock(Penguin = MakePiece("Penguin", typeof(Zoo.CharliePenguin), 0.6f, 0.8f, 1f), 1);
            Stock(Rhino = MakePiece("Rhino", typeof(Zoo.NoahRhino), 0.9f, 1f, 2f), 1);
            // The koala has a seat on its head, where a small rider can sit.
            Koala = MakePiece("Koala", typeof(Zoo.ColeKoala), 0.6f, 0.7f, 1f);
            SceneKit.Set(Koala, "m_Socket", MakeSocket("Head", Koala.transform, 0f, 0.9f, typeof(ButtAnchor)));
            Stock(Koala, 1);
            Stock(Monkey = MakePiece("Monkey", typeof(Zoo.MrTeenyMonkey), 0.5f, 0.6f, 0.5f), 1);
            Stock(Lemur = MakePiece("Lemur", typeof(Zoo.MiaLemur), 0.4f, 0.6f, 0.5f), 1);
            Stock(Bone = MakePiece("Bone", typeof(Zoo.Bone), 0.5f, 0.3f, 0.2f), 1);
            Stock(BuildGator(), 1);

            BuildTorch(-35.5f);
            BuildSeesaw(-33.5f);
            BuildTireSwing(-31.5f);
            BuildSwing(-26.5f);
            BuildFerrisWheel(-23f);
            BuildVetScale(-20.5f);
            BuildCloud(-29f);

            Stage(typeof(Zoo.CharliePenguin), SeesawLeft, -34.8f, -2.6f);
            Stage(typeof(Zoo.NoahRhino), Ground, -31f, -3.5f);
            Stage(typeof(Zoo.ColeKoala), TireSeat, -29.5f, -1.5f);
            Stage(typeof(Zoo.MrTeenyMonkey), SwingSeat, -26.5f, -1.8f);
            Stage(typeof(Zoo.Bone), Ground, -34.8f, -3.5f);
            Stage(typeof(Zoo.MiaLemur), Ground, -28f, -3.5f);
            Stage(typeof(Zoo.AllyGator), Ground, -24.8f, -3.5f);
        }

        /// <summary>
        /// A torch on the floor: its flame is lit while its holder holds something; lighting it
        /// restarts the flame's animation, a rig behaviour of the torch's rig.
        /// </summary>
        void BuildTorch(float x)
        {
            var torch = SceneKit.Make("Torch", World, x, -3.5f);
            torch.Add<RigDriver>();
            TorchHolder = MakeSocket("Holder", torch.transform, 0f, 1.2f, typeof(ButtAnchor));
            var flames = SceneKit.Make("Flames", torch.transform, 0f, 1.4f);
            TorchFlame = flames.Add<Toggle>();
            SceneKit.Make("Dark", flames.transform);
            var flame = SceneKit.Make("Flame", flames.transform);
            var trigger = flame.Add<AnimatorTrigger>("m_Animator", flame.Add<Animator>(), "m_StateName", "Burn");
            flame.Add<RigBehaviourDriver>("m_Behaviour", trigger);
            // Saved unlit, as the toggle shows it.
            flame.SetActive(false);
            torch.Add<ToggleTorchFlame>("m_Toggle", TorchFlame, "m_Socket", TorchHolder);
        }

        /// <summary>
        /// A seesaw: its bar turns about the pivot as a weighted pendulum; a finger on the bar
        /// tilts it; the seats follow the bar's dock; a rider snapping into a seat pushes the bar,
        /// with a force of at most 0.1, so a heavy rider tips it over without being thrown back
        /// off; the bar stops at 15 degrees with a bounce, throwing a rider rising faster than 0.1
        /// a step into the air.
        /// </summary>
        void BuildSeesaw(float x)
        {
            var seesaw = SceneKit.Make("Seesaw", World, x, -2.9f);
            var bar = SceneKit.Make("Bar", seesaw.transform);
            SeesawBar = bar.Add<Rotatable>();
            bar.Add<Pendulum>("m_Rotatable", SeesawBar, "m_Gravity", 0.01f, "m_Damping", 0.05f);
            bar.Add<Grabbable>();
            bar.Box(3f, 0.3f);
            bar.Add<TouchAreaGrabber>();
            var dock = bar.Add<MoveableDock>();
            SeesawLeft = RideSeat("Left", seesaw.transform, -1.3f, 0.15f, typeof(ButtAnchor), dock);
            SeesawLeft.gameObject.Add<DetachOnGrab>("m_Socket", SeesawLeft);
            SeesawRight = RideSeat("Right", seesaw.transform, 1.3f, 0.15f, typeof(ButtAnchor), dock);
            SeesawRight.gameObject.Add<DetachOnGrab>("m_Socket", SeesawRight);
            seesaw.Add<SnappingForce>("m_ForceClamp", 0.1f);
            seesaw.Add<SeesawDriver>("m_StopAngle", 15f, "m_StopBounce", 0.3f, "m_DragStiffness", 0.3f, "m_DragDamping", 0.2f,
                "m_EscapeVelocity", 0.1f, "m_EscapeVelocityGrabbed", 0.5f, "m_EscapeDest", Air, "m_Docks", new[] { dock });
        }

        /// <summary>
        /// A tire swing: a branch juts right from a trunk; the swing hangs from it and follows its
        /// bend. The rope is a pendulum whose drawn twin bends slack under a light load; the tire
        /// follows the drawn rope's end and the tire's seat follows the tire. The dragger turns off
        /// the colliders under the swing, so the tire's grab handle is held through the seat's
        /// touch area; a rider in the seat drags the swing too, until it is plucked off.
        /// </summary>
        void BuildTireSwing(float x)
        {
            var tree = SceneKit.Make("TireTree", World, x, -3.5f);
            // The branch's length runs along its local y, which points right.
            var branch = SceneKit.Make("Branch", tree.transform, 0f, 5f);
            branch.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
            var spring = SceneKit.Make("Spring", branch.transform);
            TireBranchSpring = spring.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 3f));
            spring.Add<RotationSpring>("m_Rotatable", TireBranchSpring, "m_Stiffness", 0.1f, "m_Damping", 0.1f, "m_RotationLimit", 10f);
            var limb = SceneKit.Make("Limb", branch.transform);
            RideMesh(limb);
            var limbDock = limb.Add<BendyDock>();

            var swing = SceneKit.Make("TireSwing", tree.transform, 2f, 5f);
            TireSwingRoot = swing.transform;
            swing.Add<Moveable>();
            swing.Add<BendyAnchor>("m_Dock", limbDock);
            var rope = SceneKit.Make("Rope", swing.transform);
            var ropeArm = rope.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -3f));
            TireRope = rope.Add<TireSwingRopeModel>("m_AngleLimit", 60f);
            rope.Add<Pendulum>("m_Rotatable", ropeArm, "m_Gravity", 0.01f, "m_Damping", 0.005f);
            rope.Add<TireSwingMotionReactor>("m_Target", TireRope, "m_Response", 0.5f);
            var view = SceneKit.Make("RopeView", swing.transform);
            TireRopeView = view.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -3f));
            RideMesh(view);
            var ropeDock = view.Add<BendyDock>();
            var target = SceneKit.Make("Target", swing.transform).Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -3f));
            var tire = SceneKit.Make("Tire", swing.transform, 0f, -3f);
            tire.Add<Moveable>();
            tire.Add<BendyAnchor>("m_Dock", ropeDock);
            var tireDock = tire.Add<MoveableDock>();
            var handle = tire.Add<Grabbable>();
            view.Add<TireSwingRopeView>("m_MoveableDock", tireDock, "m_SlackBendRatio", 0.5f, "m_MaxBendStep", 0.05f,
                "m_SlackMass", 1f, "m_TautMass", 2f);

            TireSeat = RideSeat("TireSeat", tree.transform, 2f, 2f, typeof(ButtAnchor), tireDock);
            TireSeat.gameObject.Add<DetachOnPluck>("m_Socket", TireSeat, "m_Distance", 1f);
            var push = TireSeat.gameObject.Add<SnappingForce>("m_ForceClamp", 1f);
            TireSeat.gameObject.Box(1.2f, 0.6f);
            TireSeat.gameObject.Add<TouchAreaGrabber>("m_Grabbable", handle);

            swing.Add<TireSwingDragger>("m_Socket", TireSeat, "m_Target", target, "m_Response", 0.3f);
            swing.Add<TireSwingDriver>("m_Socket", TireSeat);
            branch.Add<TireSwingBranch>("m_SnappingForces", new[] { push });
        }

        /// <summary>
        /// A swing on a tree: the seat hangs from the bough on an arm that swings as a pendulum
        /// and is dragged by a handle at the seat; two ropes spring toward the seat's ends. When
        /// the seat's left end passes the rock, the swing bounces back with a bump and dust,
        /// lets go of the finger, shakes the tree and throws its riders into the air.
        /// </summary>
        void BuildSwing(float x)
        {
            var root = SceneKit.Make("Swing", World, x, -3.5f);
            var frame = SceneKit.Make("Frame", root.transform);
            var tree = SceneKit.Make("Tree", frame.transform, -0.9f, 0f);
            SwingBranch = tree.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 4.5f));
            var shake = tree.Add<RotationSpring>("m_Rotatable", SwingBranch, "m_Stiffness", 0.1f, "m_Damping", 0.05f, "m_RotationLimit", 10f);
            tree.Add<BendyPartDriver>("m_BendyMesh", RideMesh(tree), "m_BendyDock", tree.Add<BendyDock>());
            frame.Add<SwingCollisionDriver>("m_AirSocket", Air, "BendAmount", 0.5f, "RotationSpring", shake);
            SwingLeftRope = SwingRope("LeftRope", frame.transform, -0.4f);
            SwingRightRope = SwingRope("RightRope", frame.transform, 0.4f);

            var ride = SceneKit.Make("Ride", frame.transform, 0f, 4.5f);
            var arm = SceneKit.Make("Arm", ride.transform);
            SwingArm = arm.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -3f));
            arm.Add<Pendulum>("m_Rotatable", SwingArm, "m_Gravity", 0.01f, "m_Damping", 0.005f);
            var dock = arm.Add<MoveableDock>();
            var handle = SceneKit.Make("Handle", arm.transform, 0f, -3f);
            var grabbable = handle.Add<Grabbable>();
            handle.Box(1.2f, 0.4f);
            handle.Add<TouchAreaGrabber>();
            var collision = SceneKit.Make("Collision", arm.transform, -0.6f, -3f);
            var leftTie = SceneKit.Make("LeftTie", arm.transform, -0.4f, -3f).Add<RotationSpringTarget>("Rotatable", SwingLeftRope, "Stiffness", 0.3f, "Damping", 0.3f);
            var rightTie = SceneKit.Make("RightTie", arm.transform, 0.4f, -3f).Add<RotationSpringTarget>("Rotatable", SwingRightRope, "Stiffness", 0.3f, "Damping", 0.3f);
            var target = SceneKit.Make("Target", ride.transform).Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -3f));
            var riders = SceneKit.Make("Riders", ride.transform);
            SwingSeat = RideSeat("Seat", riders.transform, 0f, -2.8f, typeof(ButtAnchor), dock);
            SwingSeat.gameObject.Add<DetachOnPluck>("m_Socket", SwingSeat, "m_Distance", 1f);
            var rock = SceneKit.Make("Rock", ride.transform, -1.5f, -3f);
            rock.Add<TalsaVio.Depth.Layer>();
            var dust = rock.Add<ParallaxParticles>("m_ParticleSystem", Particles("Dust"));

            var swing = ride.Add<Swing>("m_ParallaxParticles", dust, "m_CollisionPosition", collision.transform,
                "m_ObstaclePosition", rock.transform, "m_CollisionSound", Sound("Bump"));
            var driver = ride.Add<SwingDriver>("Rotatable", SwingArm, "Dock", dock, "AngleLimit", 60f, "Swing", swing,
                "m_BounceForce", 0.6f, "m_Grabbable", grabbable, "LeftRope", leftTie, "RightRope", rightTie);
            riders.Add<SwingDragger>("SwingDriver", driver, "m_Rotatable", SwingArm, "m_Target", target, "m_Grabbable", grabbable,
                "m_Response", 0.3f, "CollisionPoint", collision.transform);
            root.Add<UpdateSwingDriver>();
        }

        /// <summary>A rope hanging from the bough: its arm points from its top to the seat.</summary>
        Rotatable SwingRope(string name, Transform frame, float x)
        {
            var rope = SceneKit.Make(name, frame, x, 4.5f);
            rope.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
            return rope.Add<Rotatable>("m_LocalRadialVector", new Vector2(-3f, 0f));
        }

        /// <summary>
        /// A ferris wheel: a swipe over the wheel spins it, a rider landing in a car pushes it,
        /// and it starts with a small spin; the cars follow the wheel's dock, staying upright.
        /// </summary>
        void BuildFerrisWheel(float x)
        {
            var root = SceneKit.Make("FerrisWheel", World, x, 0.5f);
            var wheel = SceneKit.Make("Wheel", root.transform);
            Wheel = wheel.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -2f));
            wheel.Add<Grabbable>();
            wheel.Box(4f, 4f);
            wheel.Add<TouchAreaGrabber>();
            wheel.Add<Spinner>("m_Camera", Camera);
            var dock = wheel.Add<MoveableDock>();
            WheelCars = new Socket[4];
            for (int i = 0; i < 4; i++)
            {
                float angle = i * Mathf.PI / 2f;
                WheelCars[i] = RideSeat("Car" + i, root.transform, 2f * Mathf.Sin(angle), 2f * Mathf.Cos(angle), typeof(ButtAnchor), dock);
                SceneKit.Set(WheelCars[i].GetComponent<MoveableAnchor>(), "m_RotationTracking", 0f);
                WheelCars[i].gameObject.Add<DetachOnGrab>("m_Socket", WheelCars[i]);
            }
            root.Add<SnappingForce>("m_ForceClamp", 2f);
            root.Add<FerrisWheelDriver>("m_Docks", new[] { dock }, "m_Friction", 0.01f, "m_MaxAngularVelocity", 15f);
        }

        /// <summary>
        /// A vet scale: the platform sinks on a spring under the weight in its pan and is held
        /// between its limits; past half its travel the needle sweeps.
        /// </summary>
        void BuildVetScale(float x)
        {
            var root = SceneKit.Make("VetScale", World, x, -2.8f);
            var platform = SceneKit.Make("Platform", root.transform);
            Scale = platform.Add<VetScale>("m_UpperLimit", 0.2f, "m_LowerLimit", -0.6f, "m_Mass", 10f,
                "m_Stiffness", 0.5f, "m_Damping", 0.1f, "m_Gravity", 0.1f);
            platform.Add<SnappingForce>("m_ForceClamp", 1f);
            ScalePan = MakeSocket("Pan", platform.transform, 0f, 0.1f, typeof(FootAnchor));
            ScaleNeedle = SceneKit.Make("Needle", root.transform, 0f, 1.5f).Add<Rotatable>();
            root.Add<VetScaleDriver>("m_Needle", ScaleNeedle);
        }

        /// <summary>
        /// A rain cloud, itself a piece, staged in its sky socket: it bobs, drifts toward a target
        /// that a finger drags around inside its box, sags under the riders on its top and lifts
        /// back; its springs, pushed by its motion, bend and stretch its puff.
        /// </summary>
        void BuildCloud(float x)
        {
            var root = SceneKit.Make("Weather", World, x, 2.8f);
            var sky = SceneKit.Make("Sky", root.transform).Add<Socket>();
            var target = SceneKit.Make("Target", sky.transform, 0f, 0.4f).Add<Moveable>();
            var cloud = SceneKit.Make("Cloud", Inventory);
            Cloud = cloud.Add<WeatherCloud>("m_SKU", typeof(Zoo.AlbusCloud), "m_Mass", 5f, "m_Grabbable", cloud.Add<Grabbable>());
            cloud.Box(2.4f, 1f);
            cloud.Add<TouchAreaGrabber>();
            var bob = SceneKit.Make("Bob", cloud.transform);
            bob.Add<WeatherCloudBobber>("m_Amp", 0.1f, "m_Freq", 0.5f);
            var springs = SceneKit.Make("Springs", bob.transform);
            var rotatable = springs.Add<Rotatable>();
            springs.Add<RotationSpring>("m_Rotatable", rotatable, "m_Stiffness", 0.2f, "m_Damping", 0.1f, "m_RotationLimit", 15f);
            var stretchable = springs.Add<Stretchable>();
            springs.Add<StretchSpring>("m_Stretchable", stretchable, "m_Stiffness", 0.2f, "m_Damping", 0.1f, "m_StretchLimit", 0.2f);
            springs.Add<RotatingMotionReactor>();
            springs.Add<StretchingMotionReactor>();
            var puff = SceneKit.Make("Puff", bob.transform);
            CloudPuff = RideMesh(puff);
            var puffDock = puff.Add<BendyDock>();
            CloudSeat = RideSeat("Top", bob.transform, 0f, 0.4f, typeof(ButtAnchor), null);
            CloudSeat.gameObject.Add<BendyAnchor>("m_Dock", puffDock);
            CloudSeat.gameObject.Add<DetachOnPluck>("m_Socket", CloudSeat, "m_Distance", 1f);
            bob.Add<SnappingForce>("m_ForceClamp", 1f);
            cloud.Add<WeatherCloudMover>("m_Cloud", Cloud.Moveable, "m_Target", target, "m_Extents", new Vector2(2f, 0.4f),
                "m_Response", 0.2f, "m_Friction", 0.1f, "m_Gravity", 0.1f, "m_Lift", 0.2f, "m_Mass", 10f);
            cloud.Add<WeatherCloudDeformer>("m_BendyMeshes", new[] { CloudPuff }, "m_BendyDocks", new[] { puffDock });
            Stock(Cloud, 1);
            Stage(typeof(Zoo.AlbusCloud), sky, x, 3.2f);
            root.Add<WeatherCloudDriver>();
        }

        /// <summary>The gator: a piece of its own kind, that hears day and night.</summary>
        Piece BuildGator()
        {
            Gator = MakePiece<GatorDriver>("Gator", typeof(Zoo.AllyGator), 1.4f, 0.6f, 2f);
            Gator.gameObject.Add<Zoo.Time.TimeStatePieceBehaviour>();
            return Gator;
        }

        //
        // Building blocks of the rides
        //

        /// <summary>
        /// A snapping seat that moves with its ride: riders snap in by the anchor type, with a
        /// sound, and it follows the ride's dock (turning with it) when one is given.
        /// </summary>
        Socket RideSeat(string name, Transform parent, float x, float y, Type anchor, MoveableDock dock)
        {
            var go = SceneKit.Make(name, parent, x, y);
            var socket = go.Add<Socket>();
            go.Add<Moveable>();
            go.Add<SocketSnapper>("m_Socket", socket, "m_AnchorType", anchor);
            go.Add<SocketProximityPoint>("m_Socket", socket);
            go.Add<SocketAudio>("m_Socket", socket, "m_AttachAudio", Sound("Snap"), "m_DetachAudio", Sound("Unsnap"));
            if (dock) go.Add<MoveableAnchor>("m_Dock", dock, "m_RotationTracking", 1f);
            return socket;
        }

        /// <summary>A bendable mesh: a blank mesh whose material takes the bend.</summary>
        static BendyMesh RideMesh(GameObject go)
        {
            var material = new Material { name = go.name };
            material.SetFloat("_Bend", 0f);
            var renderer = go.Add<MeshRenderer>();
            renderer.sharedMaterial = material;
            go.Add<MeshFilter>().sharedMesh = new Mesh { name = go.name };
            return go.Add<BendyMesh>("m_Renderer", renderer);
        }
    }
}
