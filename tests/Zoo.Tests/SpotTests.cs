/*
 * Opens the full playset scene for each test and steps it 60 frames. Each test then pans to the
 * spot it checks and drives that spot with touch scripts, Carry and direct calls. Results are read
 * from the scene's parts and from Host.Reports, where audio and particle calls appear as text
 * lines. Touch points are given in world-layer units through At and Local, so they still land
 * where meant after PanTo has moved the view.
 */
using System.Collections.Generic;
using System.Linq;
using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Rigs.Bird;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Time;
using Playset;
using TalsaVio.Depth;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// The spots' part at world x 20 to 36: the rug spot and its messages, the windmill, the spring
    /// ride, the trash bin, the pond, the cart, their particles, and day and night.
    /// </summary>
    public class SpotTests : SceneTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the base constructor runs first, so the
        /// scene is opened on a freshly reset host every time.
        /// </summary>
        readonly PlaysetScene m_Scene;

        public SpotTests()
        {
            m_Scene = PlaysetScene.Open();
            // The tests' frame counts start after these 60 frames.
            Host.Step(60);
        }

        //
        // Spots and their messages
        //

        [Fact]
        public void APieceOnTheRugHearsItLandedAndLeftThroughItsRoutings()
        {
            // Touch maps world points through the camera, so the view is panned before the piece
            // is carried.
            PanTo(24f);
            var flappers = m_Scene.Peacock.GetComponentsInChildren<BirdWingFlapper>();
            Carry(m_Scene.Peacock, m_Scene.RugSpot);

            Assert.Same(m_Scene.RugSpot, m_Scene.Peacock.Socketable.Socket);
            // Any one of the three sounds is accepted as the landing reaction.
            Assert.Contains(Host.Reports, r => r == "audio: play Happy" || r == "audio: play Laugh" || r == "audio: play Wink");
            // Landing on the rug sets every wing flapper's target to 1, and leaving it sets each
            // back to 0.
            Assert.All(flappers, f => Assert.Equal(1f, f.TargetAmount));

            Carry(m_Scene.Peacock, 25f, -3.5f);
            Assert.All(flappers, f => Assert.Equal(0f, f.TargetAmount));
        }

        [Fact]
        public void WhatRidesOnAPieceHearsTooButOnlyFromTheSpotTypeItsRoutingsName()
        {
            PanTo(24f);
            // The can goes on the rug and the peacock onto the can's socket, so the peacock hears
            // the rug only through what it rides on.
            Carry(m_Scene.Can, m_Scene.RugSpot);
            Carry(m_Scene.Peacock, m_Scene.Can.Socket);
            Assert.Same(m_Scene.Can.Socket, m_Scene.Peacock.Socketable.Socket);
            Assert.All(m_Scene.Peacock.GetComponentsInChildren<BirdWingFlapper>(), f => Assert.Equal(1f, f.TargetAmount));

            // The same move under a plain Spot (the routings name GroundSpot only) tells nothing.
            var spot = SceneKit.Make("PlainSpot", m_Scene.World, 26f, -3.5f);
            spot.SetActive(false);
            spot.Add<Spot>("m_NotifyAttachedDetached", true);
            var socket = m_Scene.MakeSocket("Spot", spot.transform, 0f, 0f, typeof(FootAnchor));
            spot.SetActive(true);
            socket.Attach(m_Scene.Peacock);
            Assert.All(m_Scene.Peacock.GetComponentsInChildren<BirdWingFlapper>(), f => Assert.Equal(0f, f.TargetAmount));
        }

        /// <summary>Records its step; the first to step can switch another driver off.</summary>
        class Driver : MonoBehaviour, ISpotDriver
        {
            /// <summary>
            /// Priority is both the value that goes into the log and the order in which drivers
            /// step.
            /// </summary>
            public int Priority;
            public List<int> Log;
            public Driver Victim;
            public int DriverPriority => Priority;
            public void UpdateDriver() { Log.Add(Priority); if (Victim) Victim.enabled = false; }
            /// <summary>
            /// Registration follows the enabled state, so switching a driver off removes it from
            /// the manager.
            /// </summary>
            void OnEnable() => SpotManager.Instance.AddDriver(this);
            void OnDisable() => SpotManager.Instance.RemoveDriver(this);
        }

        [Fact]
        public void TheSpotManagerStepsDriversByPriorityEvenWhenOneSwitchesAnotherOff()
        {
            var log = new List<int>();
            var go = SceneKit.Make("Drivers", m_Scene.Managers);
            go.SetActive(false);
            // The object is inactive while the drivers are added, so their OnEnable runs only when
            // it turns on. By then Priority and Log are already set.
            var drivers = new[] { 1, 5, -2, 3 }.Select(p => { var d = go.AddComponent<Driver>(); d.Priority = p; d.Log = log; return d; }).ToArray();
            go.SetActive(true);
            SpotManager.Instance.UpdateDrivers();
            // Stepped highest priority first: 5, 3, 1, -2.
            Assert.Equal(new[] { 5, 3, 1, -2 }, log);

            // A bin stashing a piece that carries a driver takes that driver out mid-step.
            log.Clear();
            // The priority 5 driver switches off the -2 driver each time it steps. By the expected
            // log, -2 still steps in that pass and is gone from the next.
            drivers[1].Victim = drivers[2];
            SpotManager.Instance.UpdateDrivers();
            SpotManager.Instance.UpdateDrivers();
            Assert.Equal(new[] { 5, 3, 1, -2, 5, 3, 1 }, log);
        }

        //
        // Windmill
        //

        [Fact]
        public void ASwipeSpinsTheWindmillAndFrictionSlowsIt()
        {
            PanTo(24f);
            var wheel = m_Scene.Windmill.Rotatable;
            Vector2 hub = wheel.Position;
            // The press is right of the hub and the swipe goes up, a counterclockwise stroke,
            // which has to give a positive spin and a positive angle.
            Touch("down 1", hub + new Vector2(0.5f, -0.3f));
            Touch("move 1", hub + new Vector2(0.5f, 0.6f), 6);
            TouchScript.Run("up 1");
            float spin = wheel.AngularVelocity;
            Assert.True(spin > 0f && wheel.Degrees > 0f);
            Host.Step(30);
            // After 30 frames, friction has to leave between 40 and 70 percent of the spin.
            Assert.InRange(wheel.AngularVelocity, spin * 0.4f, spin * 0.7f);
        }

        [Fact]
        public void CirclingFingersSpinItOnlyUpToItsLimitAndPiecesSweptPastPushItToo()
        {
            PanTo(24f);
            var wheel = m_Scene.Windmill.Rotatable;
            Vector2 hub = wheel.Position;
            Touch("down 1", hub + new Vector2(0.5f, 0f));
            // Each move goes 0.4 radians further round a circle of radius 0.5 about the hub, 60
            // moves in all.
            for (int i = 1; i <= 60; i++) Touch("move 1", hub + 0.5f * new Vector2(Mathf.Cos(i * 0.4f), Mathf.Sin(i * 0.4f)));
            // The upper bound is the limit, 5 degrees, about 0.0873 radians. The lower bound of
            // 0.08 shows the spin got close to that limit.
            Assert.InRange(wheel.AngularVelocity, 0.08f, 5f * Mathf.Deg2Rad);
            TouchScript.Run("up 1");

            // Swept clockwise past the wheel, the can turns it back.
            wheel.AngularVelocity = 0f;
            m_Scene.Air.Attach(m_Scene.Can);
            // The can sits above and left of the hub, and the finger sweeps it to the right above
            // the hub, clockwise about it, so the spin has to turn negative.
            m_Scene.Can.Moveable.Position = hub + new Vector2(-0.6f, 1f);
            Touch("down 2", hub + new Vector2(-0.6f, 1.3f));
            Touch("move 2", hub + new Vector2(0.6f, 1.3f), 10);
            Assert.True(wheel.AngularVelocity < 0f);
            TouchScript.Run("up 2");
        }

        //
        // Spring ride
        //

        [Fact]
        public void ThePulledSpringRideFollowsWithinItsLimitAndSpringsBack()
        {
            PanTo(26f);
            var seat = m_Scene.SpringRide.transform.Find("Coil/Seat");
            Vector2 rest = seat.position;
            Touch("down 1", rest);
            // Pulled 2 to the right and 3 up, the seat moves only 0.3 to 0.5 from rest, toward the
            // finger.
            Touch("move 1", rest + new Vector2(2f, 3f), 10);
            Host.Step(40);
            float pulled = ((Vector2)seat.position - rest).magnitude;
            Assert.InRange(pulled, 0.3f, 0.5f);
            Assert.True(seat.position.x > rest.x && seat.position.y > rest.y);

            TouchScript.Run("up 1");
            // 90 frames after release, the seat has to be back within 0.02 of rest.
            Host.Step(90);
            Assert.True(((Vector2)seat.position - rest).magnitude < 0.02f);
        }

        //
        // Trash bin
        //

        [Fact]
        public void TheBinTakesATrashablePieceAfterItsTimelineAndWhatRodeOnItTakesItsPlace()
        {
            PanTo(28f);
            // The squid rides the can, so it is there to take the can's place in the bin.
            Carry(m_Scene.Squid, m_Scene.Can.Socket);
            Vector2 mouth = m_Scene.BinSocket.Position;
            int attached = 0;
            // Only the frame of the first attach is kept; later attaches leave it as it is.
            m_Scene.BinSocket.OnDidAttach += (s, p) => attached = attached > 0 ? attached : UnityEngine.Time.frameCount;
            Carry(m_Scene.Can, m_Scene.BinSocket);
            Host.Step(5);
            Assert.Same(m_Scene.BinSocket, m_Scene.Can.Socketable.Socket);
            // Five frames after the can lands, the bin's socket has sunk more than 0.02 below
            // where it was.
            Assert.True(m_Scene.BinSocket.Position.y < mouth.y - 0.02f);

            // 1.2 s in all (72 frames): a delay, a rise, the drop by the piece's height, a pause.
            while (m_Scene.Can.gameObject.activeInHierarchy && UnityEngine.Time.frameCount < attached + 100) Host.Step();
            // 72 frames is the 1.2 seconds, and the range allows two frames more.
            Assert.InRange(UnityEngine.Time.frameCount - attached, 72, 74);
            Assert.Contains("audio: play Crunch", Host.Reports);
            Assert.Contains("particles: play Particle : Mouth", Host.Reports);
            Assert.Same(m_Scene.BinSocket, m_Scene.Squid.Socketable.Socket);

            // The squid is no trash: it stays.
            Host.Step(120);
            Assert.Same(m_Scene.BinSocket, m_Scene.Squid.Socketable.Socket);
            Assert.Equal(1, Host.Reports.Count(r => r == "audio: play Crunch"));
        }

        //
        // Pond
        //

        [Fact]
        public void ATrashablePieceSinksAndIsStashedAndWhatRodeOnItFloatsAgainOnAScrollingPond()
        {
            PanTo(30f);
            bool sank = false;
            // OR-ing keeps the flag set once the bottle has reached the submerged socket.
            m_Scene.Submerged.OnDidAttach += (s, p) => sank |= p == (ISocketable)m_Scene.Bottle;
            // Both wave phases are saved so the end of the test can show that they moved.
            float phase = m_Scene.PondWave.Phase, puddle = m_Scene.PuddleWave.Phase;
            Carry(m_Scene.Bottle, m_Scene.PondSocketA);
            Carry(m_Scene.Squid, m_Scene.Bottle.Socket);
            Assert.Same(m_Scene.Bottle.Socket, m_Scene.Squid.Socketable.Socket);
            // Under the bottle and the squid, socket A sits more than 0.03 below socket B.
            Assert.True(m_Scene.PondSocketA.Position.y < m_Scene.PondSocketB.Position.y - 0.03f);

            // After 250 frames the bottle has sunk and gone inactive, and its socket's proximity
            // point is on. The squid has moved down into socket A, which sits at y -3.3 to -3.2.
            Host.Step(250);
            Assert.True(sank);
            Assert.False(m_Scene.Bottle.gameObject.activeInHierarchy);
            Assert.True(m_Scene.Bottle.Socket.GetComponent<SocketProximityPoint>().enabled);
            Assert.Same(m_Scene.PondSocketA, m_Scene.Squid.Socketable.Socket);
            Assert.InRange(m_Scene.PondSocketA.Position.y, -3.3f, -3.2f);

            Assert.NotEqual(phase, m_Scene.PondWave.Phase);
            Assert.NotEqual(puddle, m_Scene.PuddleWave.Phase);
            var block = new MaterialPropertyBlock();
            m_Scene.PondWave.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            // The pond's phase reaches its renderer through a property block, read back here by
            // the _Phase id.
            Assert.Equal(m_Scene.PondWave.Phase, block.GetFloat(Shader.PropertyToID("_Phase")));
        }

        [Fact]
        public void APieceLetGoOverOpenWaterFloatsOnACloneThatGoesWhenItLeaves()
        {
            PanTo(30f);
            Vector2 water = m_Scene.Pond.transform.position;
            // The squid is pressed 0.3 above its position, dragged to 2 above the pond's middle,
            // let go, and left 30 frames to fall.
            Touch("down 1", m_Scene.Squid.Moveable.Position + new Vector2(0f, 0.3f));
            Touch("move 1", water + new Vector2(0f, 2f), 20);
            Host.Step(10);
            TouchScript.Run("up 1");
            Host.Step(30);

            var socket = m_Scene.Squid.Socketable.Socket;
            // The squid's socket hangs under an object named Template(Clone), the name Unity gives
            // an Instantiate copy of Template.
            Assert.Equal("Template(Clone)", socket.transform.parent.name);
            Assert.InRange(socket.Position.x, water.x - 0.1f, water.x + 0.1f);
            Assert.Contains("particles: play Particle : Template(Clone)", Host.Reports);

            Carry(m_Scene.Squid, 33f, -3.5f);
            Host.Step(10);
            // Once the squid is carried off, the clone's socket compares false as a Unity object,
            // which means it was destroyed.
            Assert.False(socket);
            Assert.Same(m_Scene.Ground, m_Scene.Squid.Socketable.Socket);
        }

        //
        // Cart
        //

        [Fact]
        public void DraggedByItsBodyTheCartStopsAtItsBoundRollingItsWheelsAndSaggingWithItsPassenger()
        {
            PanTo(30f);
            var car = m_Scene.Cart.GetComponent<Moveable>();
            // With the tiger aboard, the body sits at local y -0.1; without it, it sits at 0.
            Assert.Equal(-0.1f, m_Scene.CartBody.Body.LocalPosition.y, 2);
            var wheel = m_Scene.Cart.transform.Find("WheelL").GetComponent<Rotatable>();
            Touch("down 1", car.Position + new Vector2(0.6f, 0.6f));
            // Dragged 4.6 units to the left, the cart stops between local x -1.2 and -1.1.
            Touch("move 1", car.Position + new Vector2(-4f, 0.6f), 30);
            Host.Step(60);
            Assert.InRange(car.LocalPosition.x, -1.2f, -1.1f);
            Assert.NotEqual(0f, wheel.Degrees);
            Assert.Contains("audio: play Putt", Host.Reports);
            TouchScript.Run("up 1");

            // Without its passenger the body rises back to rest.
            m_Scene.Ground.Attach(m_Scene.Tiger);
            Host.Step(60);
            Assert.Equal(0f, m_Scene.CartBody.Body.LocalPosition.y, 2);
        }

        [Fact]
        public void ItsPassengerDrivesItUntilPluckedOffAndThePipeRecoilsOnTheBody()
        {
            PanTo(30f);
            var car = m_Scene.Cart.GetComponent<Moveable>();
            Vector2 tiger = m_Scene.Tiger.Moveable.Position + new Vector2(0f, 0.5f);
            Touch("down 1", tiger);
            Touch("move 1", tiger + new Vector2(0.8f, 0f), 20);
            Host.Step(30);
            // Dragging the passenger 0.8 to the right moves the cart 0.8, checked to one decimal,
            // while the tiger stays in the seat.
            Assert.Equal(0.8f, car.LocalPosition.x, 1);
            Assert.Same(m_Scene.CartSeat, m_Scene.Tiger.Socketable.Socket);

            // Pulled 2 up, the tiger leaves the seat for the air socket. After that, the cart
            // moves back at most 0.2 while the finger goes on.
            Touch("move 1", tiger + new Vector2(-1f, 2f), 10);
            Host.Step(10);
            Assert.Same(m_Scene.Air, m_Scene.Tiger.Socketable.Socket);
            float x = car.Position.x;
            Touch("move 1", tiger + new Vector2(-2f, 2f), 10);
            Assert.InRange(car.Position.x, x - 0.2f, x);
            TouchScript.Run("up 1");

            // The pipe, jolted up, falls back onto its anchor and kicks the body up.
            m_Scene.CartPipe.Moveable.Position += new Vector2(0f, 0.5f);
            float rise = 0f, last = m_Scene.CartBody.Body.LocalPosition.y;
            for (int i = 0; i < 30; i++)
            {
                Host.Step();
                rise = Mathf.Max(rise, m_Scene.CartBody.Body.LocalPosition.y - last);
                last = m_Scene.CartBody.Body.LocalPosition.y;
            }
            Assert.True(rise > 0.02f);
        }

        //
        // Particles
        //

        [Fact]
        public void BurstsOnAttachAndOnGrabAreLayeredAndGoWhenDone()
        {
            PanTo(24f);
            Carry(m_Scene.Peacock, m_Scene.RugSpot);
            Assert.Contains("particles: play Particle : Spot", Host.Reports);
            var burst = m_Scene.RugSpot.transform.Find("Particle : Spot");
            // The burst ranks in front of the peacock and takes the z of its own layer's
            // transform.
            Assert.True(burst.GetComponent<Layer>().Rank > m_Scene.Peacock.Socketable.Layer.Rank);
            Assert.Equal(burst.GetComponent<Layer>().Transform.position.z, burst.position.z);
            Host.Step(40);
            // 40 frames later the burst object has been destroyed.
            Assert.False(burst);

            // Pressing the windmill plays the Wheel particles, and releasing it stops them.
            Touch("down 1", m_Scene.Windmill.Rotatable.Position);
            Assert.Contains("particles: play Particle : Wheel", Host.Reports);
            TouchScript.Run("up 1");
            Assert.Contains("particles: stop Particle : Wheel", Host.Reports);
        }

        [Fact]
        public void APieceTakenOutOfThePondIsGivenItsOwnDripsThatFollowItsLayer()
        {
            PanTo(30f);
            Carry(m_Scene.Squid, 33f, -3.5f);
            // Drips is found by its name prefix among the squid's direct children.
            var drips = m_Scene.Squid.transform.Cast<Transform>().First(t => t.name.StartsWith("Drips particle system"));
            var layer = m_Scene.Squid.Socketable.Layer;
            // Drips is first in the squid's layer and ranks exactly one above it.
            Assert.Equal(0, layer.IndexOf(drips.GetComponent<Layer>()));
            Assert.Equal(layer.Rank + 1, drips.GetComponent<Layer>().Rank);
            Assert.Contains("particles: play Particle : Drips particle system from: Socket", Host.Reports);
        }

        //
        // Day and night
        //

        [Fact]
        public void ATapOnTheMoonBringsNightAndOnTheSunDay()
        {
            PanTo(28f);
            // The moon is tapped at world-layer (33, 3.5); the sun is tapped at (23, 3.5) further
            // on.
            Touch("tap", At(33f, 3.5f));
            Assert.Equal(TimeState.Night, TimeStateManager.Instance.TimeState);
            Host.Step(100);
            var block = new MaterialPropertyBlock();
            m_Scene.SkyTint.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            // After 100 frames of night, the sky tint's colour has blue 0.5 and red 0.2, the stars
            // are fully opaque, the moon disc is at (29, 2.5), and the snore plays at full volume.
            Assert.Equal(0.5f, block.GetColor(Shader.PropertyToID("_Color")).b, 3);
            Assert.Equal(0.2f, block.GetColor(Shader.PropertyToID("_Color")).r, 3);
            Assert.Equal(1f, m_Scene.Stars.sharedMaterial.color.a);
            Assert.Equal(At(29f, 2.5f), m_Scene.MoonDisc.Position);
            Assert.Equal(1f, m_Scene.Snore.Volume, 2);
            Assert.Contains("audio: play Snore", Host.Reports);

            Touch("tap", At(23f, 3.5f));
            Host.Step(100);
            Assert.Equal(TimeState.Day, TimeStateManager.Instance.TimeState);
            Assert.Equal(0f, m_Scene.Stars.sharedMaterial.color.a);
            Assert.Equal(At(29f, -6f), m_Scene.MoonDisc.Position);
            Assert.Equal(0f, m_Scene.Snore.Volume, 2);
            Assert.Contains("audio: stop Snore", Host.Reports);

            // A drag that starts on the moon is no tap.
            Touch("down 1", At(33f, 3.5f));
            Touch("move 1", At(32f, 3.5f), 5);
            TouchScript.Run("up 1");
            Assert.Equal(TimeState.Day, TimeStateManager.Instance.TimeState);

            // Put away and back in the middle of nightfall, each still follows the next change.
            Touch("tap", At(33f, 3.5f));
            Host.Step(5);
            var listeners = new Component[] { m_Scene.SkyTint, m_Scene.Stars, m_Scene.MoonDisc, m_Scene.Peacock };
            foreach (var listener in listeners) listener.gameObject.SetActive(false);
            foreach (var listener in listeners) listener.gameObject.SetActive(true);
            Touch("tap", At(23f, 3.5f));
            Host.Step(100);
            m_Scene.SkyTint.GetComponent<MeshRenderer>().GetPropertyBlock(block);
            Assert.Equal(1f, block.GetColor(Shader.PropertyToID("_Color")).r, 3);
            Assert.Equal(0f, m_Scene.Stars.sharedMaterial.color.a);
            Assert.Equal(At(29f, -6f), m_Scene.MoonDisc.Position);
            Assert.Equal(0f, m_Scene.Snore.Volume, 2);

            // A mover with no place for the first time it hears waits for a time it has one for.
            var disc = SceneKit.Make("Disc", m_Scene.World, 29f, 0f).Add<Moveable>();
            var risen = SceneKit.Make("DiscRisen", m_Scene.World, 29f, 2f).transform;
            disc.gameObject.Add<TimeStateMover>("Moveable", disc, "Response", 0.05f, "Damping", 0.8f, "Targets",
                new List<TimeStateMoveTarget> { new TimeStateMoveTarget { TimeState = TimeState.Night, TargetTransform = risen } });
            TimeStateManager.Instance.SetTime(TimeState.Day);
            Host.Step(5);
            TimeStateManager.Instance.SetTime(TimeState.Night);
            Host.Step(100);
            Assert.Equal((Vector2)risen.position, disc.Position);
        }
    }
}
