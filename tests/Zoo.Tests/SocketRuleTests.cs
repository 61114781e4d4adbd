/*
 * Builds small socket trees by hand with SceneKit and checks the socket and floor rules on them,
 * without opening the full scene. MakeWorld, MakePiece, MakeSocket and MakeAir each return one
 * part, and each test wires those parts together. Every test here activates the world before it
 * makes its pieces and attaches them. Fingers go through the inherited Down, Move and Up helpers,
 * and each of them steps the host one frame, so the frame counts in the assertions include those
 * steps. The base class resets the engine and the statics for every test, and it fails any test
 * that logged an exception.
 */
using System;
using System.Collections.Generic;
using DravoVik.Core;
using DravoVik.Flooring;
using DravoVik.Panning;
using DravoVik.Pieces;
using DravoVik.Sockets;
using PelneTra;
using Playset;
using TalsaVio.Depth;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// The rules of sockets and floors, on small trees built as the editor has them: holding and
    /// letting go, snapping, choosing and blocking sockets, detaching on grab and pluck, dragging
    /// free pieces, the snap's push and the socket manager's order.
    /// </summary>
    public class SocketRuleTests : SceneTest
    {
        /// <summary>A world layer with the socket manager and a camera, not yet woken.</summary>
        static Transform MakeWorld()
        {
            // The socket manager and the Layer sit on the world root, and the camera is made as
            // its child. The base class's Px mapping assumes the camera sits at the origin, which
            // holds as long as the world is not moved.
            var world = SceneKit.Make("World");
            world.Add<SocketManager>();
            world.Add<Layer>();
            SceneKit.Make("Camera", world.transform).Add<Camera>();
            return world.transform;
        }

        /// <summary>A piece standing on its feet at its position (butt 0.4 above), a unit box to touch.</summary>
        static Piece MakePiece(string name, float x, float y, float mass = 1f)
        {
            // Made with no parent, so the piece starts as a root object and its position is a
            // world position. The first test checks that attaching moves it under a socket and
            // that detaching leaves it with no parent again.
            var go = SceneKit.Make(name, (Transform)null, x, y);
            var piece = go.Add<Piece>("m_Mass", mass);
            go.Add<Alignable>();
            go.Add<Floorable>();
            go.Add<Grabbable>();
            // The tests press pieces between 0.2 and 0.5 above their position, so the touch box
            // has to cover that strip.
            go.Box(1f, 1f, 0f, 0.5f);
            go.Add<TouchAreaGrabber>();
            // The butt sits 0.4 above the piece and the feet sit at its origin. The 2.4 in the
            // snap test and the distances in the acceptor test all follow from these two offsets.
            SceneKit.Make("Butt", go.transform, 0f, 0.4f).Add<ButtAnchor>();
            SceneKit.Make("Feet", go.transform).Add<FootAnchor>();
            return SceneKit.Activate(piece);
        }

        /// <summary>
        /// With no anchor type the socket only holds pieces. With an anchor type it also gets a
        /// snapper that places that anchor on it and a proximity point that the acceptor's maps can
        /// find.
        /// </summary>
        static Socket MakeSocket(string name, Transform parent, float x, float y, Type anchor = null)
        {
            var go = SceneKit.Make(name, parent, x, y);
            var socket = go.Add<Socket>();
            if (anchor == null) return socket;
            go.Add<SocketSnapper>("m_Socket", socket, "m_AnchorType", anchor);
            go.Add<SocketProximityPoint>("m_Socket", socket);
            return socket;
        }

        /// <summary>A socket for free pieces: drags them, keeps them between -2 and 2, floors them.</summary>
        static PieceDragger MakeAir(string name, Transform parent, float y, int priority = 0)
        {
            var go = SceneKit.Make(name, parent, 0f, y);
            var air = go.Add<Socket>();
            // The confiner, the dragger and the floorer are separate components on the same
            // object, handed to the PieceDragger by field. The priority sets its place among
            // acceptors, and the manager test relies on -5 and 5.
            return go.Add<PieceDragger>("m_Socket", air, "m_AcceptorPriority", priority,
                "m_Confiner", go.Add<Confiner>("m_Left", -2f, "m_Right", 2f),
                "m_Dragger", go.Add<Dragger>("m_Stiffness", 0.5f, "m_GrabOffsetDecayRate", 0.5f),
                "m_Floorer", go.Add<Floorer>("m_Gravity", 0.1f));
        }

        /// <summary>
        /// The ball goes into the lap before the box is placed. Attaching the box therefore brings
        /// two pieces (box and ball) and a mass of 3 (2 + 1) to the shelf in one step.
        /// </summary>
        [Fact]
        public void AttachingAddsTheNestedCountAndMassUpTheChainAndTellsTheParentSockets()
        {
            var world = MakeWorld();
            var shelf = MakeSocket("Shelf", world, 0f, 0f);
            var bench = MakeSocket("Bench", world, 5f, 0f);
            SceneKit.Activate(world);
            var box = MakePiece("Box", 0f, 3f, 2f);
            var lap = SceneKit.Make("Lap", box.transform, 0f, 1f).Add<Socket>();
            var ball = MakePiece("Ball", 1f, 3f, 1f);
            var cup = MakePiece("Cup", 2f, 3f, 2f);
            // Each record reads "listener +socket piece" or "listener -socket piece", so the final
            // list shows which root socket heard an attach or detach made deeper in its tree.
            var heard = new List<string>();
            foreach (var s in new[] { shelf, bench })
            {
                var at = s;
                at.OnDidAttachInChildren += (socket, p) => heard.Add(at.name + " +" + socket.name + " " + ((Component)p).name);
                at.OnDidDetachInChildren += (socket, p) => heard.Add(at.name + " -" + socket.name + " " + ((Component)p).name);
            }

            lap.Attach(ball);
            shelf.Attach(box);
            Assert.Equal((2, 3f), (shelf.NestedChildCount, shelf.NestedChildMass));
            // Scale and turn are set before the attach so that the asserts below can show the
            // attach undid them.
            cup.transform.localScale = 2f * Vector3.one;
            cup.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
            lap.Attach(cup);
            // The cup adds one piece and a mass of 2. That gives the shelf 3 and 5, and the lap 2
            // (ball and cup) and 3 (1 + 2).
            Assert.Equal((3, 5f), (shelf.NestedChildCount, shelf.NestedChildMass));
            Assert.Equal((2, 3f), (lap.NestedChildCount, lap.NestedChildMass));

            // The piece goes under the socket in the hierarchy and the depth order, in front of
            // what the socket already holds, with its scale and turn undone.
            Assert.Same(lap.transform, cup.transform.parent);
            Assert.Same(lap, cup.Socketable.Socket);
            Assert.True(cup.Socketable.Layer.Rank > ball.Socketable.Layer.Rank && ball.Socketable.Layer.Rank > lap.Layer.Rank);
            Assert.Equal(Vector3.one, cup.transform.localScale);
            Assert.Equal(0f, cup.transform.eulerAngles.z, 3);

            // Moving the box leaves the shelf first, so nothing is counted twice.
            bench.Attach(box);
            Assert.Equal((0, 0f), (shelf.NestedChildCount, shelf.NestedChildMass));
            Assert.Equal((3, 5f), (bench.NestedChildCount, bench.NestedChildMass));
            Assert.Same(bench, lap.ParentSocket);
            // Taking out the ball (mass 1) brings the bench from 3 and 5 down to 2 and 4. The
            // event reaches the bench and not the shelf, because the box has already left the
            // shelf.
            lap.Detach(ball);
            Assert.Equal((2, 4f), (bench.NestedChildCount, bench.NestedChildMass));
            Assert.Null(ball.transform.parent);
            Assert.Null(ball.Socketable.Socket);
            Assert.Equal(new[] { "Shelf +Shelf Box", "Shelf +Lap Cup", "Shelf -Shelf Box", "Bench +Bench Box", "Bench -Lap Ball" }, heard);
        }

        [Fact]
        public void TheSnapperTurnsThePieceToTheSocketPutsTheChosenAnchorOnItAndStopsIt()
        {
            var world = MakeWorld();
            var seat = MakeSocket("Seat", world, 2f, 1f, typeof(ButtAnchor));
            // The seat is turned 90 degrees, so the piece that snaps to it is expected to turn to
            // 90 degrees as well.
            seat.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var perch = MakeSocket("Perch", world, -2f, 0f, typeof(FootAnchor));
            SceneKit.Activate(world);
            var piece = MakePiece("Piece", 5f, 5f);
            int snaps = 0;
            seat.GetComponent<SocketSnapper>().OnDidSnap += (s, p) => snaps++;

            piece.Moveable.Velocity = new Vector2(1f, 1f);
            // Worked example: the butt sits 0.4 above the feet, and turned 90 degrees that offset
            // becomes (-0.4, 0). Putting the butt on (2, 1) therefore puts the piece at (2.4, 1).
            // The starting velocity of (1, 1) has to come out as zero.
            seat.Attach(piece);
            Assert.Equal(90f, piece.transform.eulerAngles.z, 3);
            Near(new Vector2(2f, 1f), piece.GetAnchor(typeof(ButtAnchor)).Position);
            Near(new Vector2(2.4f, 1f), piece.Moveable.Position);
            Assert.Equal(Vector2.zero, piece.Moveable.Velocity);
            Assert.Equal(1, snaps);

            // The perch snaps the feet, which sit at the piece's own position, so the piece lands
            // exactly on (-2, 0). The perch's turn of 0 turns the piece back upright.
            perch.Attach(piece);
            Near(new Vector2(-2f, 0f), piece.Moveable.Position);
            Assert.Equal(0f, piece.transform.eulerAngles.z, 3);
        }

        [Fact]
        public void TheAcceptorChoosesTheNearestFreeUnblockedSocketForASlowLetGoUnflooredPiece()
        {
            var world = MakeWorld();
            var map = world.gameObject.Add<SocketProximityMap>();
            var blockers = world.gameObject.Add<SocketBlockerMap>();
            // The acceptor's limits are 0.8 in distance and 0.5 in speed. Its proximity map finds
            // the snapping sockets, and its blocker map rules out the sockets that a blocker
            // covers.
            var acceptor = world.gameObject.Add<SnappingPieceAcceptor>("m_DistanceLimit", 0.8f, "m_SpeedLimit", 0.5f,
                "m_ProximityMaps", new[] { map }, "m_BlockerMap", blockers);
            // Measured by the anchor each socket snaps: the butt is nearer the seat than the
            // feet are to the perch, though the piece itself is nearer the perch.
            var seat = MakeSocket("Seat", world, 0.6f, 0.35f, typeof(ButtAnchor));
            var perch = MakeSocket("Perch", world, 1f, -0.1f, typeof(FootAnchor));
            var floor = SceneKit.Make("Floor", world, 0f, -3f).Add<FloorSegment>("m_Left", new Vector2(-10f, 0f), "m_Right", new Vector2(10f, 0f));
            var bush = SceneKit.Make("Bush", world, 1f, 0f);
            bush.Add<Layer>();
            bush.Box(0.5f, 0.5f);
            bush.Add<SocketBlocker>();
            // The bush is built inactive so that it does not cover the perch until the test
            // switches it on.
            bush.SetActive(false);
            SceneKit.Activate(world);
            // Worked example: the butt at (0.6, 0.3) is 0.05 from the seat, and the feet at (0.6,
            // -0.1) are 0.4 from the perch. The piece's own position is 0.45 from the seat and
            // only 0.4 from the perch.
            var piece = MakePiece("Piece", 0.6f, -0.1f);

            Assert.Same(seat, acceptor.GetAcceptingSocket(piece));
            // A speed of about 0.447 is under the 0.5 limit. The next velocity, (0.5, 0.2), has a
            // speed of about 0.539, which is over it, so no socket is chosen.
            piece.Moveable.Velocity = new Vector2(0.4f, 0.2f);
            Assert.Same(seat, acceptor.GetAcceptingSocket(piece));
            piece.Moveable.Velocity = new Vector2(0.5f, 0.2f);
            Assert.Null(acceptor.GetAcceptingSocket(piece));
            piece.Moveable.Velocity = Vector2.zero;

            // The press lands inside the piece's box, so the piece counts as held and gets no
            // socket. Standing on the floor, it gets none either.
            Down(0, 0.6f, 0.2f);
            Assert.Null(acceptor.GetAcceptingSocket(piece));
            Up(0);
            piece.Floorable.ApplyFloor(floor.GetFloorAt(0.6f));
            Assert.Null(acceptor.GetAcceptingSocket(piece));
            piece.Floorable.LeaveFloor();

            // The seat taken, the perch is next; the perch blocked by a bush in front, none; and
            // none beyond the distance limit.
            seat.Attach(MakePiece("Other", 0f, 0f));
            Assert.Same(perch, acceptor.GetAcceptingSocket(piece));
            bush.SetActive(true);
            Assert.Null(acceptor.GetAcceptingSocket(piece));
            bush.SetActive(false);
            // From (1, 0.8) the feet are 0.9 from the perch and the butt is about 0.94 from the
            // seat, both past the 0.8 limit.
            piece.Moveable.Position = new Vector2(1f, 0.8f);
            Assert.Null(acceptor.GetAcceptingSocket(piece));
        }

        [Fact]
        public void ABlockerCoversOnlySocketsRankedBehindItAndKeepsItsCollidersOff()
        {
            var world = MakeWorld();
            var map = world.gameObject.Add<SocketBlockerMap>();
            GameObject Bush(string name, bool allowsEating)
            {
                var go = SceneKit.Make(name, world);
                go.Add<Layer>();
                go.Box(2f, 2f);
                go.Add<SocketBlocker>("m_AllowsEating", allowsEating);
                return go;
            }
            // Back is made before the socket and Front after it. By the asserts, only the later
            // one ranks in front of the socket and covers it.
            var back = Bush("Back", false);
            var socket = MakeSocket("Socket", world, 0.5f, 0f);
            var aside = MakeSocket("Aside", world, 3f, 0f);
            var front = Bush("Front", true);
            SceneKit.Activate(world);

            // Both 2 by 2 bushes sit at the origin, reaching x -1 to 1. They cover the socket at
            // (0.5, 0) but not the one at (3, 0).
            Assert.True(map.IsBlocked(socket));
            Assert.False(map.IsBlocked(aside));
            Assert.False(back.GetComponent<Collider2D>().enabled || front.GetComponent<Collider2D>().enabled);
            // The front bush lets eaters through; the back one is behind the socket.
            Assert.False(map.IsEaterBlocked(socket.Position, socket.Layer.Rank));
            front.SetActive(false);
            Assert.False(map.IsBlocked(socket));
            // Asked at a rank one below the back bush, the back bush does cover the point, so a
            // blocker is compared against the rank passed in, not against any socket.
            Assert.True(map.IsBlocked(socket.Position, back.GetComponent<Layer>().Rank - 1));
        }

        [Fact]
        public void DetachOnGrabLetsGoAtOnceOrOnceTheTouchStopsBeingATap()
        {
            var world = MakeWorld();
            var crate = MakeSocket("Crate", world, -2f, 0f);
            // The lid is a child of the crate and uses the Immediate mode. The nest's DetachOnGrab
            // sits on the socket itself with its default mode, which the test shows waits on the
            // tap.
            SceneKit.Make("Lid", crate.transform).Add<DetachOnGrab>("m_Mode", "Immediate");
            var nest = MakeSocket("Nest", world, 2f, 0f);
            nest.gameObject.Add<DetachOnGrab>();
            // The bench sits at the nest's own point (2, 0), so moving the egg there keeps it
            // under the finger.
            var bench = MakeSocket("Bench", world, 2f, 0f);
            var air = MakeAir("Air", world, 0f).GetComponent<Socket>();
            SceneKit.Activate(world);
            var toy = MakePiece("Toy", -2f, 0f);
            var egg = MakePiece("Egg", 2f, 0f);
            crate.Attach(toy);
            nest.Attach(egg);

            // Taken out, a held piece goes to the socket that takes free pieces.
            Down(0, -2f, 0.5f);
            Assert.Same(air, toy.Socketable.Socket);
            Up(0);

            // A tap leaves the egg in the nest; held still past half a second, it comes out.
            Down(1, 2f, 0.5f);
            Up(1);
            // After a plain tap, even 60 frames later, the egg is still in the nest.
            Host.Step(60);
            Assert.Same(nest, egg.Socketable.Socket);
            Down(1, 2f, 0.5f);
            // Down steps one frame, so 26 frames have passed here and 36 after the next ten. At 60
            // frames a second the half second falls between these two checks.
            Host.Step(25);
            Assert.Same(nest, egg.Socketable.Socket);
            Host.Step(10);
            Assert.Same(air, egg.Socketable.Socket);
            Up(1);

            // Moved a tenth of a unit, under the touch's own tap distance, it comes out at once.
            nest.Attach(egg);
            Down(1, 2f, 0.5f);
            // 0.12 units is about 9.2 pixels at 76.8 pixels a unit.
            Move(1, 2.12f, 0.5f);
            Assert.Same(air, egg.Socketable.Socket);
            Up(1);

            // Put elsewhere while the tap waits, it stays where it went.
            nest.Attach(egg);
            Down(1, 2f, 0.5f);
            bench.Attach(egg);
            Host.Step(40);
            Assert.Same(bench, egg.Socketable.Socket);
            Up(1);
        }

        [Fact]
        public void DetachOnPluckTakesThePieceOutWhenPulledFarEnoughAlongItsDirection()
        {
            var world = MakeWorld();
            var branch = MakeSocket("Branch", world, -2f, 0f);
            // A direction of -90 degrees points straight down, and the pluck needs a pull of 1
            // unit along it. The peg's pluck has no direction and needs 0.5 in any way.
            var pluck = branch.gameObject.Add<DetachOnPluck>("m_IsDirectional", true, "m_Direction", -90f, "m_Distance", 1f);
            var peg = MakeSocket("Peg", world, 2f, 0f);
            peg.gameObject.Add<DetachOnPluck>("m_Distance", 0.5f);
            SceneKit.Activate(world);
            var pear = MakePiece("Pear", -2f, 0f);
            var hat = MakePiece("Hat", 2f, 0f);
            branch.Attach(pear);
            peg.Attach(hat);
            var heard = new List<string>();
            pluck.OnGrab += (g, t) => heard.Add("grab");
            pluck.OnRelease += (g, t) => heard.Add("release");
            pluck.OnDetach += (s, p) => heard.Add("detach " + ((Component)p).name);

            // A press and release with no pull raises grab and release, and nothing is detached.
            Down(0, -2f, 0.5f);
            Up(0);
            // Two units sideways is no pull downward; 1.2 down is.
            Down(0, -2f, 0.5f);
            Move(0, 0f, 0.5f);
            Host.Step(3);
            Assert.Same(branch, pear.Socketable.Socket);
            // Going from y 0.5 to -0.7 is 1.2 down, which passes the 1 unit distance.
            Move(0, 0f, -0.7f);
            Assert.Null(pear.Socketable.Socket);
            Up(0);
            Assert.Equal(new[] { "grab", "release", "grab", "detach Pear" }, heard);

            // Without a direction, any way counts.
            Down(1, 2f, 0.5f);
            // A move of 0.4 from the press is under the peg's 0.5; the next move, 0.6, passes it.
            Move(1, 2.4f, 0.5f);
            Assert.Same(peg, hat.Socketable.Socket);
            Move(1, 2.6f, 0.5f);
            Assert.Null(hat.Socketable.Socket);
            Up(1);
        }

        [Fact]
        public void ThePieceDraggerKeepsPiecesInsideTheConfinerAndOutOfTheFloor()
        {
            var world = MakeWorld();
            // The floor sits at world y -3 and carries its own socket, the ground. The air socket
            // is placed at floor-local y 3, which is world y 0.
            var floor = SceneKit.Make("Floor", world, 0f, -3f);
            var ground = SceneKit.Make("Ground", floor.transform).Add<Socket>();
            floor.Add<FloorSegment>("m_Socket", ground, "m_Left", new Vector2(-10f, 0f), "m_Right", new Vector2(10f, 0f));
            var dragger = MakeAir("Air", floor.transform, 3f);
            dragger.gameObject.Add<AttachToFloor>();
            var air = dragger.GetComponent<Socket>();
            SceneKit.Activate(world);
            var piece = MakePiece("Piece", 1.5f, 0f);
            air.Attach(piece);
            // Each frame here steps the host and then steps the socket drivers by hand.
            void Frames(int n) { for (int i = 0; i < n; i++) { Host.Step(); SocketManager.Instance.UpdateDrivers(); } }

            // Held, it follows the finger up to the right limit and down to the floor, no further.
            Down(0, 1.5f, 0.5f);
            // The finger goes to x 6, but the confiner's right limit of 2 holds the piece. The
            // expected point is the finger's clamped point minus the grab offset.
            Move(0, 6f, 1.5f);
            Frames(30);
            Near(new Vector2(2f, 1.5f) - piece.Grabbable.GrabOffset, piece.Moveable.Position, 0.01f);
            // Dragged down to y -6, the piece stops on the floor at y -3.
            Move(0, 0f, -6f);
            Frames(30);
            Near(new Vector2(0f, -3f), piece.Moveable.Position, 0.01f);
            Assert.Same(air, piece.Socketable.Socket);

            // Let go above the floor, it falls, lands on it and stands in the floor's socket.
            Move(0, 0f, 1f);
            Frames(30);
            Up(0);
            // One frame after release the piece is still in the air socket. It reaches the ground
            // socket only after it has fallen.
            Frames(1);
            Assert.Same(air, piece.Socketable.Socket);
            Frames(50);
            Near(new Vector2(0f, -3f), piece.Moveable.Position);
            Assert.Same(ground, piece.Socketable.Socket);
            Assert.Same(floor.GetComponent<FloorSegment>(), piece.Floorable.CurrentFloor);
        }

        [Fact]
        public void TheSnapPushesByItsDistanceTimesTheNestedMassAtThePiecesRootSocket()
        {
            var world = MakeWorld();
            var stand = MakeSocket("Stand", world, 0f, 0f);
            SceneKit.Activate(world);
            var holder = MakePiece("Holder", 0f, 0f);
            // The cup is in the holder's tree, so the stand that holds the holder is the root
            // socket where the push is applied.
            var cup = MakeSocket("Cup", holder.transform, 0f, 1f, typeof(FootAnchor));
            var force = holder.gameObject.Add<SnappingForce>();
            stand.Attach(holder);
            var pushes = new List<(Vector2, Vector2, Socket)>();
            force.OnForceAt += (f, at) => pushes.Add((f, at, null));
            force.OnForceAtSocket += (f, s) => pushes.Add((f, Vector2.zero, s));
            var cherry = MakePiece("Cherry", 0.3f, 1f, 2f);

            // Worked example: the cherry's feet at (0.3, 1) snap to the cup at (0, 1), a move of
            // (-0.3, 0). Times the nested mass of 2, that gives (-0.6, 0), applied at the stand's
            // position; a second event names the stand itself.
            cup.Attach(cherry);
            Assert.Equal(2, pushes.Count);
            Near(new Vector2(-0.6f, 0f), pushes[0].Item1);
            Near(stand.Position, pushes[0].Item2);
            Assert.Same(stand, pushes[1].Item3);

            // Worked example with the clamp: from (0, 2) the move is (0, -1), which times 2 is (0,
            // -2). Cut to a length of 0.5, that becomes (0, -0.5).
            SceneKit.Set(force, "m_ForceClamp", 0.5f);
            cup.Detach(cherry);
            cherry.Moveable.Position = new Vector2(0f, 2f);
            cup.Attach(cherry);
            Near(new Vector2(0f, -0.5f), pushes[2].Item1);
        }

        [Fact]
        public void TheManagerAsksAcceptorsHighestFirstRunsEveryDriverAndThenTheDelayedCallsOnce()
        {
            var world = MakeWorld();
            // The low and high air sockets have acceptor priorities of -5 and 5, and the snapping
            // acceptor has 10.
            var low = MakeAir("Low", world, 0f, -5);
            var high = MakeAir("High", world, 0f, 5);
            var map = world.gameObject.Add<SocketProximityMap>();
            world.gameObject.Add<SnappingPieceAcceptor>("m_AcceptorPriority", 10, "m_DistanceLimit", 0.8f, "m_SpeedLimit", 0.5f,
                "m_ProximityMaps", new[] { map });
            var seat = MakeSocket("Seat", world, 0f, 4f, typeof(FootAnchor));
            SceneKit.Activate(world);
            var manager = SocketManager.Instance;
            var a = MakePiece("A", 5f, 0f);
            var b = MakePiece("B", -5f, 0f);

            // Far from the seat, the snapping acceptor offers nothing, and the air socket with the
            // highest priority takes the piece.
            Assert.Same(high.GetComponent<Socket>(), manager.FindAcceptingSocket(a));
            a.Moveable.Position = new Vector2(0.2f, 4f);
            // Near the seat, the snapping acceptor's priority of 10 wins over the air socket's 5.
            Assert.Same(seat, manager.FindAcceptingSocket(a));
            high.enabled = false;
            a.Moveable.Position = new Vector2(5f, 0f);
            Assert.Same(low.GetComponent<Socket>(), manager.FindAcceptingSocket(a));
            high.enabled = true;

            // Both drivers, of equal priority, run before the delayed call, which runs once; one it
            // adds runs on the next update.
            low.GetComponent<Socket>().Attach(a);
            high.GetComponent<Socket>().Attach(b);
            var seen = new List<string>();
            manager.DelayCall += () =>
            {
                seen.Add(a.Moveable.Position.x + " " + b.Moveable.Position.x);
                manager.DelayCall += () => seen.Add("late");
            };
            manager.UpdateDrivers();
            Assert.Equal(new[] { "2 -2" }, seen);
            // The call added inside the first delayed call runs on the second update. The third
            // update adds nothing, so each call runs once.
            manager.UpdateDrivers();
            manager.UpdateDrivers();
            Assert.Equal(new[] { "2 -2", "late" }, seen);
        }
    }
}
