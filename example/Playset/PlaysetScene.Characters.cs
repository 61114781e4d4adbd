using System;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Effects.Bendy;
using DravoVik.Effects.Color;
using DravoVik.Effects.Rain;
using DravoVik.Flooring;
using DravoVik.Looking;
using DravoVik.Pieces;
using DravoVik.Pooping;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Rigs.Bird;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Spots.Splats;
using DravoVik.Time;
using TalsaVio.Depth;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The characters' part of the playset, at world x -19 to -7 (left of the start view).
    /// </summary>
    public partial class PlaysetScene
    {
        public Piece Hippo, Parrot;
        public Socket Perch, VineSeat;
        public SplatEmitter Splatter;
        public PoopDriver Pooping;
        public FoodSplatDriver Splats;
        public BendyPartDriver Palm;
        public PartDriver Vine;

        /// <summary>
        /// A hippo stands on the ground at x -13 with a watermelon at -10.5, a tomato at -9.5 and a toy elephant at
        /// -16.5 (out of its view); it eats what is let go over its open mouth, and poops a melon's
        /// poop (or, every second meal of other food, a plain one) onto the floor behind it. A palm
        /// at -17.5 bends in the wind and carries its perch, where a parrot with a hat socket
        /// flaps its wings. A splatter spot on the ground at -15 splats the food dropped on it. A
        /// vine at -9 sways and its seat rides the curve. A moon (-18, 3) and a sun (-8, 3) switch
        /// night and day; at night the characters sleep. Every meal bursts into drops of the
        /// food's colours.
        /// </summary>
        partial void BuildCharacters()
        {
            Hippo = MakeCharacter("Hippo", typeof(Zoo.CharlotteHippo), 1.4f, 1.4f, 3f);
            Stock(Hippo, 1);
            Parrot = MakeCharacter("Parrot", typeof(Zoo.WellingtonParrot), 0.6f, 1f, 0.5f);
            var flappers = AddWings(Parrot, 0.6f, 1f);
            AddHatSocket(Parrot);
            AddTail(Parrot);
            var router = Parrot.gameObject.Add<SpotMessageRouter>();
            Parrot.Add<Piece>("m_SpotMessageRouter", router);
            var flap = Parrot.gameObject.Add<FlapWhileAttached>("m_Flappers", flappers);
            foreach (var message in new[] { typeof(AttachedMessage), typeof(DetachedMessage) })
                SceneKit.Make(message.Name, Parrot.transform).Add<SpotMessageRouting>("m_SpotType", typeof(Spot), "m_MessageType", message, "m_Receiver", flap);
            Stock(Parrot, 1);
            Stock(Food("Watermelon", typeof(Zoo.Watermelon), new Color(0f, 1f, 0f, 1f), Color.red), 2);
            Stock(Food("Tomato", typeof(Zoo.Tomato), Color.red), 2);
            Stock(MakePiece("ToyElephant", typeof(Zoo.ToyElephant), 0.6f, 0.6f, 0.5f), 1);
            Stock(MakePiece("Poop", typeof(Zoo.Poop), 0.4f, 0.3f, 0.2f), 3);

            BuildEatObservers();
            BuildPalm(-17.5f);
            BuildVine(-9f);
            Splatter = SceneKit.Make("Splatter", World, -15f, -3.2f).Add<SplatEmitter>();
            Switcher("Moon", -18f, TimeState.Night);
            Switcher("Sun", -8f, TimeState.Day);

            Stage(typeof(Zoo.CharlotteHippo), Ground, -13f, -3.5f);
            Stage(typeof(Zoo.Watermelon), Ground, -10.5f, -3.5f);
            Stage(typeof(Zoo.Tomato), Ground, -9.5f, -3.5f);
            Stage(typeof(Zoo.ToyElephant), Ground, -16.5f, -3.5f);
            Stage(typeof(Zoo.WellingtonParrot), Perch, -17.5f, 0f);
        }

        Piece Food(string name, Type sku, params Color[] colors)
        {
            var food = MakePiece(name, sku, 0.6f, 0.4f, 0.5f);
            return food.Add<Piece>("m_IsEdible", true, "m_EdibleColors", colors);
        }

        /// <summary>
        /// The world hears every meal: a burst of drops (a pool of twelve) and, for the hippo, a
        /// poop: a watermelon maps to one, other food gives one every second meal.
        /// </summary>
        void BuildEatObservers()
        {
            World.gameObject.Add<SplattingEatObserver>();
            var splats = SceneKit.Make("Splats", World);
            Splats = splats.Add<FoodSplatDriver>("m_Density", 6, "m_Impact", 0.08f, "m_ImpactDeviation", 0.3f,
                "m_AngleDeviation", 0.3f, "m_Directionality", 0.02f, "m_Gravity", 0.01f, "m_Hold", 20, "m_Decay", 0.1f);
            var pool = SceneKit.Make("Drops", splats.transform);
            pool.Add<RaindropPool>();
            for (int i = 0; i < 12; i++)
            {
                var drop = SceneKit.Make("Drop", pool.transform);
                drop.Add<Moveable>();
                drop.Add<Raindrop>();
                var renderer = drop.Add<MeshRenderer>();
                renderer.sharedMaterial = new Material { name = "Drop" };
                drop.Add<MaterialColorer>("m_Renderer", renderer, "m_PropertyName", "_Color");
            }

            World.gameObject.Add<PoopingEatObserver>();
            var pooping = SceneKit.Make("Pooping", World);
            var poopers = SceneKit.Make("Poopers", pooping.transform).Add<PieceSKUList>();
            SceneKit.Make("Hippo", poopers.transform).Add<SerializedPieceSKU>("m_SKU", typeof(Zoo.CharlotteHippo));
            SceneKit.Make("Map", pooping.transform).Add<PieceSKUMap>().gameObject.Add<PieceSKUMapping>(
                "m_InputSKU", typeof(Zoo.Watermelon), "m_OutputSKU", typeof(Zoo.Poop));
            pooping.Add<MapPieceSpawner>();
            Pooping = pooping.Add<PoopDriver>("m_Audio", Sound("Plop"), "m_Socket", Ground, "m_PoopingPieceList", poopers,
                "m_PoopSKU", typeof(Zoo.Poop), "m_Rarity", 2, "m_Delay", 0.5f, "m_Force", 0.05f, "m_MinAngle", 150f, "m_MaxAngle", 170f,
                "m_Dropper", pooping.Add<Dropper>("m_Gravity", 0.01f), "m_Floorer", pooping.Add<Floorer>("m_Gravity", 0f));
        }

        /// <summary>
        /// A palm whose trunk bends in the wind (a sway spring driven by a periodic torque, its
        /// angle over its length bending the trunk's mesh) and carries the perch at its top, a spot
        /// where a bird sits on its feet.
        /// </summary>
        void BuildPalm(float x)
        {
            var palm = SceneKit.Make("Palm", World, x, -3.5f);
            palm.Add<RigDriver>();
            var trunk = SceneKit.Make("Trunk", palm.transform);
            var material = new Material { name = "Bendy" };
            material.SetFloat("_Bend", 0f);
            var renderer = trunk.Add<MeshRenderer>();
            renderer.sharedMaterial = material;
            var mesh = trunk.Add<BendyMesh>("m_Renderer", renderer);
            var dock = trunk.Add<BendyDock>();
            var sway = SceneKit.Make("Sway", palm.transform);
            sway.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 3.5f), "m_Mass", 2f);
            var spring = sway.Add<RotationSpring>("m_Stiffness", 0.05f, "m_Damping", 0.05f, "m_RotationLimit", 20f);
            Palm = sway.Add<BendyPartDriver>("m_BendyDock", dock, "m_BendyMesh", mesh);
            Wind(palm, spring);

            var spot = SceneKit.Make("PerchSpot", palm.transform, 0f, 3.5f);
            spot.Add<Spot>("m_NotifyAttachedDetached", true);
            Perch = MakeSocket("Perch", spot.transform, 0f, 0f, typeof(FootAnchor));
            Perch.gameObject.Add<BendyAnchor>("m_Dock", dock, "m_RotationTracking", 1f);
        }

        /// <summary>
        /// A vine hung between two points that sways in the wind; its seat (a piece sits on it)
        /// rides the curve at its middle and tilts with it.
        /// </summary>
        void BuildVine(float x)
        {
            var vine = SceneKit.Make("Vine", World, x, 0f);
            vine.Add<RigDriver>();
            var rope = SceneKit.Make("Rope", vine.transform);
            rope.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, -1f));
            var spring = rope.Add<RotationSpring>("m_Stiffness", 0.05f, "m_Damping", 0.05f, "m_RotationLimit", 20f);
            var curve = rope.Add<DravoVik.Bezier.BezierRenderer>("m_Start", new Vector2(-1.2f, 0f), "m_StartHandle", new Vector2(-0.5f, -1.2f),
                "m_EndHandle", new Vector2(0.5f, -1.2f), "m_End", new Vector2(1.2f, 0f));
            var dock = rope.Add<BezierDock>("m_BezierRenderer", curve);
            Vine = rope.Add<PartDriver>("m_Dock", dock);
            Wind(vine, spring);

            VineSeat = MakeSocket("Seat", vine.transform, 0f, -0.9f, typeof(ButtAnchor));
            VineSeat.gameObject.Add<Rotatable>();
            VineSeat.gameObject.Add<BezierAnchor>("m_Dock", dock, "m_CurveProgress", 0.5f, "m_RotationAmount", 1f);
        }

        /// <summary>The wind of a rig: its only behaviour, a periodic torque on the spring.</summary>
        static void Wind(GameObject rig, RotationSpring spring)
        {
            var wind = SceneKit.Make("Wind", rig.transform);
            var torque = wind.Add<PeriodicTorque>("m_Amp", 0.004f, "m_Freq", 0.25f, "m_DutyCycle", 0.3f);
            SceneKit.Make("Push", wind.transform).Add<TorqueRouting>("m_Target", spring);
            wind.Add<RigBehaviourDriver>("m_Behaviour", torque);
        }

        /// <summary>A tap on it sets the time of day.</summary>
        void Switcher(string name, float x, TimeState time)
        {
            var go = SceneKit.Make(name, World, x, 3f);
            go.Box(0.8f, 0.8f);
            go.Add<TouchAreaGrabber>();
            go.Add<TimeStateSwitcher>("TimeState", time, "Grabbable", go.Add<Grabbable>());
        }

        /// <summary>
        /// A tail feather on the old docks: a springy tail part drives a dock at its tip, and the
        /// feather follows the dock in position, turns with it and scales with it.
        /// </summary>
        void AddTail(Piece bird)
        {
            var tail = SceneKit.Make("Tail", bird.transform, 0f, 0.3f);
            tail.Add<Rotatable>("m_LocalRadialVector", new Vector2(-0.4f, 0f), "m_Mass", 0.5f);
            tail.Add<RotationSpring>("m_Stiffness", 0.2f, "m_Damping", 0.1f, "m_RotationLimit", 40f);
            tail.Add<RotatingMotionReactor>();
#pragma warning disable CS0618
            var dock = SceneKit.Make("Tip", tail.transform, -0.4f, 0f).Add<PartDock>();
            tail.Add<PartDriver>("m_Dock", dock);
            var feather = SceneKit.Make("Feather", bird.transform, -0.4f, 0.3f);
            feather.Add<Moveable>();
            feather.Add<PartAnchor>("m_Dock", dock);
            feather.Add<AlignWithDock>("m_Dock", dock);
            feather.Add<ScaleWithDock>("m_Dock", dock);
#pragma warning restore CS0618
        }

        //
        // Building blocks for characters
        //

        /// <summary>
        /// A rigged character piece, on top of MakePiece (its Piece keeps its Alignable, Floorable
        /// and Grabbable, so it can be staged into a snapping socket). The root gets a RigDriver, a
        /// TriggerRigReaction (tap or attach: face reaction, else body reaction) and a
        /// TimeStateSleeper (night: sleep). Its parts, each a child of the root:
        ///   Body  Stretchable + StretchSpring + StretchingMotionReactor, PartDriver (priority 2)
        ///         updating its dock Body/Neck;
        ///   Head  Moveable + MoveableAnchor on the neck dock, Rotatable + RotationSpring +
        ///         RotatingMotionReactor, Scaleable + ScaleSpring + ScalingMotionReactor, PartDriver
        ///         (priority 1) updating its dock Head/Top (for a hat socket); the parts wobble when
        ///         the piece is moved;
        ///   Head/Face  the Face (transition face "Blink", 0.3 s) with its Mouth (FacePart Mouth)
        ///         and two Eyes (pupils FacePart Eyes; the eye shapes Head/EyeShapeL/R lie outside
        ///         the face, so expressions swap the pupils only), and Head/Face/MouthPoint with the
        ///         EatingMouth (and its Layer);
        ///   Brain RigBehaviourDriver (priority 10) + RigBehaviourSwitcher + EatingMouthActivator +
        ///         BodyReactionActivator, with one child per state, each a CompoundBehaviour:
        ///         Idle (faces Smile/Calm by cycle, LookTargetFocuser, Breathe, PeriodicTorque on
        ///         the head), Look (face Looking or Hungry, LookBehaviour, focuser,
        ///         LookTargetDefocuser), EatReaction (face Chomp with its voice, LerpingForce on the
        ///         body, timeout 1 s), FaceReaction (faces Happy/Laugh/Wink at random with their
        ///         voices, Impulse on the body, the cheeks Head/Variants Plain/Blush advanced by
        ///         ToggleOnBehaviour on each reaction, timeout 1.5 s), Sleep (face Sleep, a Snore loop through
        ///         ProximityAudioBehaviour, slow Breathe, a PeriodicForce puffing the body up and
        ///         down), and BodyReaction (an Impulse on the head's ScaleSpring).
        /// Each expression has a mesh per key: "NameMouth" and "NameEyes".
        /// </summary>
        public Piece MakeCharacter(string name, Type sku, float width, float height, float mass)
        {
            var piece = MakePiece(name, sku, width, height, mass);
            var root = piece.gameObject;
            root.Add<RigDriver>();

            var body = SceneKit.Make("Body", root.transform);
            body.Add<Stretchable>("m_Mass", 1f);
            var stretch = body.Add<StretchSpring>("m_Stiffness", 0.3f, "m_Damping", 0.15f, "m_StretchLimit", 0.2f);
            body.Add<StretchingMotionReactor>();
            var neck = SceneKit.Make("Neck", body.transform, 0f, 0.7f * height).Add<MoveableDock>();
            body.Add<PartDriver>("m_Dock", neck, "m_DriverPriority", 2);

            var head = SceneKit.Make("Head", root.transform, 0f, 0.7f * height);
            head.Add<Moveable>();
            head.Add<MoveableAnchor>("m_Dock", neck);
            head.Add<Rotatable>("m_LocalRadialVector", new Vector2(0f, 0.3f * height), "m_Mass", 1f);
            var nod = head.Add<RotationSpring>("m_Stiffness", 0.2f, "m_Damping", 0.2f, "m_RotationLimit", 30f);
            head.Add<RotatingMotionReactor>();
            head.Add<Scaleable>();
            var squash = head.Add<ScaleSpring>("m_Stiffness", 0.3f, "m_Damping", 0.2f, "m_ScaleLimit", 0.2f);
            head.Add<ScalingMotionReactor>();
            var top = SceneKit.Make("Top", head.transform, 0f, 0.3f * height).Add<MoveableDock>();
            head.Add<PartDriver>("m_Dock", top, "m_DriverPriority", 1);

            var faceGo = SceneKit.Make("Face", head.transform, 0f, 0.15f * height);
            var face = faceGo.Add<Face>("m_Transition", Expression("Blink"), "m_TransitionDuration", 0.3f);
            FacePart(faceGo.transform, "Mouth", 0f, -0.1f * height, FacePartKey.Mouth);
            foreach (var side in new[] { -1f, 1f })
            {
                var eye = SceneKit.Make(side < 0 ? "EyeL" : "EyeR", faceGo.transform, side * 0.15f * width, 0.05f * height);
                var pupil = FacePart(eye.transform, "Pupil", 0f, 0f, FacePartKey.Eyes);
                var shape = FacePart(head.transform, side < 0 ? "EyeShapeL" : "EyeShapeR", side * 0.15f * width, 0.2f * height, FacePartKey.Eyes);
                shape.GetComponent<MeshFilter>().sharedMesh = Mesh("EyeShape", 0.3f, 0.3f);
                eye.Add<Eye>("m_Shape", shape, "m_Pupil", pupil, "m_PupilResponse", 0.3f);
            }
            var mouthPoint = SceneKit.Make("MouthPoint", faceGo.transform, 0f, -0.1f * height);
            var splatLayer = mouthPoint.Add<Layer>();
            var mouth = mouthPoint.Add<EatingMouth>();

            var brain = SceneKit.Make("Brain", root.transform);
            var driver = brain.Add<RigBehaviourDriver>("m_DriverPriority", 10);
            SceneKit.Set(mouth, "m_MessageDispatcher", driver);
            SceneKit.Set(mouth, "m_SplatLayer", splatLayer);
            var moveable = piece.GetComponent<Moveable>();

            var idle = State(brain, "Idle", face, FaceBehaviour.FaceExpressionMode.Cycle, false, "Smile", "Calm");
            var focuser = Focuser(idle.gameObject, face, piece);
            idle.Add<Breathe>("m_MotionTarget", moveable, "m_Amp", new Vector2(0f, 1f), "m_AmpScale", 0.002f,
                "m_Freq", Vector2.one, "m_FreqScale", 0.5f);
            var sway = idle.Add<PeriodicTorque>("m_Amp", 0.002f, "m_Freq", 0.3f, "m_DutyCycle", 0.2f);
            SceneKit.Make("Sway", idle.transform).Add<TorqueRouting>("m_Target", nod);
            Compound(idle, idle.GetComponent<FaceBehaviour>(), focuser, idle.GetComponent<Breathe>(), sway);

            var look = State(brain, "Look", face, FaceBehaviour.FaceExpressionMode.Cycle, false, "Looking");
            var looking = look.Add<LookBehaviour>("m_HungryExpression", Expression("Hungry"), "m_LookingExpression", Expression("Looking"),
                "m_HeadSpring", nod, "m_HeadAngleLimit", 30f, "m_HeadAngleResponse", 0.2f, "m_MaxLookDistance", 3f);
            var defocuser = look.Add<LookTargetDefocuser>("m_Face", face, "m_AttentionSpan", 1f, "m_Interval", 0.2f, "m_ViewExtent", 2f);
            Compound(look, look.GetComponent<FaceBehaviour>(), looking, Focuser(look.gameObject, face, piece), defocuser);

            var eat = State(brain, "EatReaction", face, FaceBehaviour.FaceExpressionMode.Cycle, true, "Chomp");
            eat.Add<ForceRouting>("m_Target", stretch);
            var gulp = eat.Add<LerpingForce>("m_StartMagnitude", 0.02f, "m_EndMagnitude", -0.02f, "m_Duration", 0.3f);
            Compound(eat, eat.GetComponent<FaceBehaviour>(), Voice(eat, moveable), gulp, eat.Add<TimeoutBehaviour>("m_Duration", 1f));

            var react = State(brain, "FaceReaction", face, FaceBehaviour.FaceExpressionMode.Random, true, "Happy", "Laugh", "Wink");
            react.Add<ForceRouting>("m_Target", stretch);
            var hop = react.Add<Impulse>("m_Angle", 90f, "m_Magnitude", 0.05f);
            var blush = react.Add<ToggleOnBehaviour>("m_Toggle", Variants(head.transform, "Plain", "Blush"));
            Compound(react, react.GetComponent<FaceBehaviour>(), Voice(react, moveable), hop, blush, react.Add<TimeoutBehaviour>("m_Duration", 1.5f));

            var sleep = State(brain, "Sleep", face, FaceBehaviour.FaceExpressionMode.Cycle, false, "Sleep");
            var snore = sleep.Add<ProximityAudioBehaviour>("m_AudioClip", new AudioClip("Snore"), "m_IsLoop", true,
                "m_ProximityAudio", new AudioProximityPoint { Moveable = moveable });
            var slow = sleep.Add<Breathe>("m_MotionTarget", moveable, "m_Amp", new Vector2(0f, 1f), "m_AmpScale", 0.004f,
                "m_Freq", Vector2.one, "m_FreqScale", 0.25f);
            var puff = sleep.Add<PeriodicForce>("m_AxisAngle", 90f, "m_Amp", 0.006f, "m_Freq", 0.25f, "m_DutyCycle", 0.2f);
            SceneKit.Make("Puff", sleep.transform).Add<ForceRouting>("m_Target", stretch);
            Compound(sleep, sleep.GetComponent<FaceBehaviour>(), snore, slow, puff);

            var jolt = SceneKit.Make("BodyReaction", brain.transform);
            jolt.Add<ForceRouting>("m_Target", squash);
            var bodyReaction = jolt.Add<Impulse>("m_Angle", 90f, "m_Magnitude", 0.1f);

            SceneKit.Set(driver, "m_Behaviour", idle);
            brain.Add<RigBehaviourSwitcher>("m_IdleState", idle, "m_LookState", look, "m_EatReactionState", eat,
                "m_FaceReactionState", react, "m_SleepState", sleep);
            brain.Add<EatingMouthActivator>("m_Mouth", mouth);
            brain.Add<BodyReactionActivator>("m_BodyReaction", bodyReaction);

            root.Add<TriggerRigReaction>("m_Face", face);
            root.Add<TimeStateSleeper>("m_MessageDispatcher", driver);
            return piece;
        }

        /// <summary>
        /// Two flapping wings on a character, one each side at half its height, each a Rotatable
        /// with its RotationSpring, BirdWingFlapper (at rest until its target amount is raised) and
        /// BirdWingDriver; a Tip child marks the wing's end.
        /// </summary>
        public BirdWingFlapper[] AddWings(Piece character, float width, float height)
        {
            var flappers = new BirdWingFlapper[2];
            for (int i = 0; i < 2; i++)
            {
                float side = i == 0 ? -1f : 1f;
                var wing = SceneKit.Make(i == 0 ? "WingL" : "WingR", character.transform, side * 0.4f * width, 0.5f * height);
                wing.Add<Rotatable>("m_LocalRadialVector", new Vector2(side * 0.5f * width, 0f), "m_Mass", 0.5f);
                wing.Add<RotationSpring>("m_Stiffness", 0.3f, "m_Damping", 0.3f);
                flappers[i] = wing.Add<BirdWingFlapper>("m_IsInverted", side > 0, "m_AmountResponse", 0.1f, "m_Range", 30f, "m_Period", 12);
                wing.Add<BirdWingDriver>();
                SceneKit.Make("Tip", wing.transform, side * 0.5f * width, 0f);
            }
            return flappers;
        }

        /// <summary>
        /// A hat socket on a character's head: a snapping socket (a piece sits on its butt) that
        /// follows the head's top dock and turns with it, and that makes the head heavier and its
        /// arm longer as pieces stack on it. The character must be taller than the snapping
        /// distance (0.8), or, let go, it snaps into its own hat.
        /// </summary>
        public Socket AddHatSocket(Piece character)
        {
            var head = character.transform.Find("Head");
            var top = head.Find("Top").GetComponent<MoveableDock>();
            var socket = MakeSocket("Hat", character.transform, 0f, top.Position.y - character.transform.position.y, typeof(ButtAnchor));
            socket.gameObject.Add<MoveableAnchor>("m_Dock", top);
            socket.gameObject.Add<RiggedSocket>("m_Socket", socket, "m_Rotatable", head.GetComponent<Rotatable>(),
                "m_Stretchable", character.transform.Find("Body").GetComponent<Stretchable>());
            return socket;
        }

        /// <summary>A face expression with a mesh per face part key and its voiceovers (one clip each).</summary>
        public static FaceExpression Expression(string name, params string[] voices)
        {
            var expression = ScriptableObject.CreateInstance<FaceExpression>();
            expression.name = name;
            SceneKit.Set(expression, "m_Meshes", new[] { Mesh(name + "Mouth", 0.3f, 0.1f), Mesh(name + "Eyes", 0.1f, 0.1f) });
            var voiceovers = new AudioClipWithVolume[voices.Length];
            for (int i = 0; i < voices.Length; i++) voiceovers[i] = new AudioClipWithVolume { AudioClip = new AudioClip(voices[i]), Volume = 1f };
            SceneKit.Set(expression, "m_Voiceovers", voiceovers);
            return expression;
        }

        static Mesh Mesh(string name, float width, float height)
        {
            return new Mesh { name = name, bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f)) };
        }

        static FacePart FacePart(Transform parent, string name, float x, float y, FacePartKey key)
        {
            var go = SceneKit.Make(name, parent, x, y);
            go.Add<MeshFilter>();
            go.Add<MeshRenderer>();
            return go.Add<FacePart>("m_Key", key);
        }

        /// <summary>A state of the brain: its own object with its face behaviour (expressions named, each voiced by its own name when voiced).</summary>
        static CompoundBehaviour State(GameObject brain, string name, Face face, FaceBehaviour.FaceExpressionMode mode, bool voiced, params string[] expressions)
        {
            var go = SceneKit.Make(name, brain.transform);
            var list = Array.ConvertAll(expressions, e => voiced ? Expression(e, e) : Expression(e));
            go.Add<FaceBehaviour>("m_Face", face, "m_ExpressionMode", mode, "m_IgnoreAudio", voiced, "m_Expressions", list);
            return go.Add<CompoundBehaviour>();
        }

        /// <summary>The voice of a state's face, heard by its distance from the character's body.</summary>
        static FaceAudioBehaviour Voice(CompoundBehaviour state, Moveable moveable)
        {
            return state.Add<FaceAudioBehaviour>("m_ProximityAudio", new AudioProximityPoint { Moveable = moveable });
        }

        static LookTargetFocuser Focuser(GameObject state, Face face, Piece self)
        {
            return state.Add<LookTargetFocuser>("m_Face", face, "m_ExcludeTarget", self.GetComponent<LookTarget>(),
                "m_Interval", 0.2f, "m_ViewExtent", 2f);
        }

        static void Compound(CompoundBehaviour compound, params MonoBehaviour[] behaviours)
        {
            SceneKit.Set(compound, "m_Behaviours", behaviours);
        }
    }
}
