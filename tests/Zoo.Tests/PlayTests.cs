/*
 * Drives the playset scene with scripted touches and frame steps, then checks where pieces ended
 * up, which sockets hold them, the scene's audio and draw reports, the pan position and which
 * child of each toggle is active. The constructor opens a new scene and steps it 60 frames before
 * any test runs, and keeps the ground's first content as the giraffe most tests move. Touch,
 * Carry, PanTo and Host come from the SceneTest base. Shown and DrawnX turn toggle children and
 * draw reports into values the tests can compare.
 */
using System;
using System.Globalization;
using System.Linq;
using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Toggles;
using Playset;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// Play in the start view: grabbing and dragging pieces, dropping them into sockets or onto the
    /// floor, taking them out of sockets, panning, the toggling props and the socket hints.
    /// </summary>
    public class PlayTests : SceneTest
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so each test gets its own scene and giraffe.
        /// </summary>
        readonly PlaysetScene m_Scene;
        readonly Piece m_Giraffe;

        public PlayTests()
        {
            m_Scene = PlaysetScene.Open();
            // The sixty steps let the opening staging settle, so the giraffe is already standing
            // in the ground. The cast on the next line throws if the ground's first content is not
            // a Piece.
            Host.Step(60);
            m_Giraffe = (Piece)m_Scene.Ground.GetFirstContent();
        }

        //
        // Grab and drag
        //

        [Fact]
        public void AGrabbedPieceLeavesTheGroundAndFollowsTheFinger()
        {
            // Not while the ground's detaching is off.
            var detach = m_Scene.Ground.GetComponent<DetachOnGrab>();
            detach.enabled = false;
            Touch("down 0", -2f, -2.5f);
            Touch("move 0", 1f, 0.5f, 20);
            Touch("up 0");
            // With DetachOnGrab disabled, the same grab, drag and release leave the giraffe in the
            // ground socket.
            Assert.Same(m_Scene.Ground, m_Giraffe.Socketable.Socket);
            detach.enabled = true;

            Touch("down 0", -2f, -2.5f);
            Touch("move 0", 1f, 0.5f, 20);
            // The extra 20 steps let the piece catch up with the finger, which has stopped at (1,
            // 0.5), to within 0.1.
            Host.Step(20);

            Assert.Same(m_Scene.Air, m_Giraffe.Socketable.Socket);
            Assert.True((m_Giraffe.Moveable.Position - new Vector2(1f, 0.5f)).magnitude < 0.1f);
        }

        [Fact]
        public void AHeldPieceGoesDownToTheFloorButNotIntoItNorOffScreen()
        {
            Touch("down 0", -2f, -2.5f);
            Touch("move 0", -1f, 1f, 20);
            // This move aims at (6.6, -4.7), which is 1.2 below the floor line at -3.5 and 0.4
            // past the x limit of 6.2. The held piece is expected to be clamped to both.
            Touch("move 0", 6.6f, -4.7f, 5);

            // Held, it stands on the floor line without landing in the ground, inside the limit.
            Assert.Equal(-3.5f, m_Giraffe.Moveable.Position.y, 3);
            Assert.True(m_Giraffe.Moveable.Position.x <= 6.2f + 1e-4f);
            Assert.Same(m_Scene.Air, m_Giraffe.Socketable.Socket);
        }

        //
        // Drop
        //

        [Fact]
        public void LetGoAboveTheSeatItSnapsInByItsButtWithASoundAndTheSnapSpinsThePinwheel()
        {
            // Clearing the reports first means the Where below can only find sounds from this
            // drop. The sequence must hold exactly one Snap.
            Host.Reports.Clear();
            Carry(m_Giraffe, 2f, -2.2f);
            Host.Step(60);

            Assert.Same(m_Scene.Seat, m_Giraffe.Socketable.Socket);
            Assert.Equal(new[] { "audio: play Snap" }, Host.Reports.Where(r => r.StartsWith("audio:")));
            // Exact equality means the seat lines up with the giraffe's ButtAnchor child, not with
            // the piece's own origin.
            Assert.True(m_Scene.Seat.Position == (Vector2)m_Giraffe.GetComponentInChildren<ButtAnchor>().transform.position);
            Assert.True(m_Giraffe.Moveable.Velocity == Vector2.zero);
            // The snap moved the giraffe down; the stool's force router turned that into a push.
            Assert.True(m_Scene.Pinwheel.Degrees < -10f);
        }

        [Fact]
        public void LetGoFarFromAnySocketItFallsAndStandsOnTheGround()
        {
            Touch("down 0", -2f, -2.5f);
            Touch("move 0", -1f, 1f, 20);
            // Right after release the piece is still in Air. It reaches the ground and floor only
            // during the 60 steps that follow.
            Touch("up 0");
            Assert.Same(m_Scene.Air, m_Giraffe.Socketable.Socket);
            Host.Step(60);

            Assert.Same(m_Scene.Ground, m_Giraffe.Socketable.Socket);
            Assert.Equal(-3.5f, m_Giraffe.Moveable.Position.y, 3);
            Assert.Same(m_Scene.Floor, m_Giraffe.Floorable.CurrentFloor);
        }

        [Fact]
        public void AnOccupiedSeatTakesNoOtherPiece()
        {
            // The pear is attached straight to the seat, so the carry to the same point as the
            // snap test finds the seat taken.
            m_Scene.Seat.Attach(m_Scene.Pear);
            Carry(m_Giraffe, 2f, -2.2f);
            Host.Step(60);

            Assert.Same(m_Scene.Ground, m_Giraffe.Socketable.Socket);
            Assert.Same(m_Scene.Seat, m_Scene.Pear.Socketable.Socket);
        }

        //
        // Taking pieces out of sockets
        //

        [Fact]
        public void TouchingTheSlothTakesItOutOfTheCrateAtOnce()
        {
            // The sloth goes to Air on the touch down itself, before any move.
            Touch("down 1", 4.5f, -2.1f);
            Assert.Same(m_Scene.Air, m_Scene.Sloth.Socketable.Socket);

            Touch("move 1", 2f, 1f, 20);
            Host.Step(20);
            // The point touched stays under the finger, drifting to the piece's feet.
            Assert.InRange(Vector2.Distance(m_Scene.Sloth.Moveable.Position, new Vector2(2f, 1f)), 0f, 0.4f);
        }

        [Fact]
        public void ATapLeavesTheGiraffeStandingInTheGround()
        {
            // After the tap, the giraffe's local position in the ground is still the staged (-2,
            // 0).
            Touch("tap", -2f, -2.5f);
            Host.Step(30);

            Assert.Same(m_Scene.Ground, m_Giraffe.Socketable.Socket);
            Assert.Equal(-2f, m_Giraffe.transform.localPosition.x, 3);
            Assert.Equal(0f, m_Giraffe.transform.localPosition.y, 3);
        }

        [Fact]
        public void ThePearComesOffOnlyWhenPulledDownPastItsDistance()
        {
            Touch("down 2", -5f, 0.8f);
            // The sideways move to -3 and the drop to 0.3, which is 0.5 below the grab, both keep
            // the pear on the branch. Only the move to -0.5, 1.3 below the grab, takes it off.
            Touch("move 2", -3f, 0.8f, 10);
            Touch("move 2", -5f, 0.3f, 10);
            Assert.Same(m_Scene.Branch, m_Scene.Pear.Socketable.Socket);

            Touch("move 2", -5f, -0.5f, 10);
            Assert.Same(m_Scene.Air, m_Scene.Pear.Socketable.Socket);
            Touch("move 2", -3f, -0.5f, 10);
            Host.Step(20);
            Assert.True(m_Scene.Pear.Moveable.Position.x > -3.2f);

            // Let go at the branch, it does not go back behind the leaves.
            Touch("up 2");
            // Carried back to a point near the branch, the pear falls to the ground instead of
            // returning to that socket.
            Carry(m_Scene.Pear, -5f, 0.5f);
            Host.Step(90);
            Assert.Same(m_Scene.Ground, m_Scene.Pear.Socketable.Socket);
        }

        //
        // Panning
        //

        [Fact]
        public void DraggingTheBackgroundPansEachLayerByItsDepth()
        {
            Touch("down 0", 5f, 3f);
            Touch("move 0", -5f, 3f, 30);
            Touch("up 0");
            Host.Step(60);

            // The finger moved 10 to the left, and the pan is expected to end past -10. Each layer
            // then scales the pan by its depth. For example, a pan of -12 puts Far at -4 and Near
            // at -15.
            float pan = m_Scene.World.position.x;
            Assert.True(pan < -10f);
            Assert.Equal(pan, m_Scene.Pan.Moveable.Position.x, 3);
            Assert.Equal(pan / 3f, m_Scene.Far.position.x, 3);
            Assert.Equal(pan * 1.25f, m_Scene.Near.position.x, 3);
        }

        [Fact]
        public void ATapOnTheBackgroundDoesNotPan()
        {
            // A tap with no movement is expected to leave the world at x 0.
            Touch("tap", 5f, 3f);
            Host.Step(30);

            Assert.Equal(0f, m_Scene.World.position.x, 3);
        }

        [Fact]
        public void PanningPastTheEndGivesAtMostItsBleedAndSpringsBack()
        {
            m_Scene.PanTo(28f);
            Touch("down 0", 34f, 3f);
            // This 12-unit drag would carry the pan past -30. While the finger is held, the pan is
            // expected between -31.01 and -30.2, and after release it returns to -30.
            Touch("move 0", 22f, 3f, 30);
            Assert.InRange(m_Scene.Pan.Moveable.Position.x, -31.01f, -30.2f);

            Touch("up 0");
            Host.Step(90);
            Assert.Equal(-30f, m_Scene.Pan.Moveable.Position.x, 2);
        }

        [Fact]
        public void HoldingAPieceNearTheEdgePansTowardItButNotInTheMiddle()
        {
            Touch("down 0", -2f, -2.5f);
            // At x 1 the held piece is away from the edge, so the pan stays at 0. At x 6.5 it is
            // near the edge, and the pan has moved by more than 0.5.
            Touch("move 0", 1f, 0f, 10);
            Host.Step(30);
            Assert.Equal(0f, m_Scene.Pan.Moveable.Position.x, 3);

            Touch("move 0", 6.5f, 0f, 10);
            Host.Step(20);
            float held = m_Scene.Pan.Moveable.Position.x;
            Assert.True(held < -0.5f);

            Touch("up 0");
            Host.Step(120);
            // After release the pan may keep gliding the same way but must stay between -30 and
            // where it was held.
            Assert.InRange(m_Scene.Pan.Moveable.Position.x, -30f, held);
        }

        //
        // Toggles
        //

        [Fact]
        public void TheCushionShowsItsNextVariantWhenAPieceSitsDown()
        {
            Assert.Equal("Plain", Shown(m_Scene.Cushion));

            Carry(m_Giraffe, 2f, -2.2f);
            Host.Step(60);
            Assert.Equal("Dotted", Shown(m_Scene.Cushion));
        }

        [Fact]
        public void ATouchOnTheFlowerOpensItAndStillPansButOneBesideItDoesNothing()
        {
            // At -3.2, beside the flower, the tap changes nothing. At -4 the tap opens it, and the
            // next touch there both closes it and pans the world past 1.
            Touch("tap", -3.2f, -3.1f);
            Assert.Equal("Closed", Shown(m_Scene.Blossom));

            Touch("tap", -4f, -3.1f);
            Assert.Equal("Open", Shown(m_Scene.Blossom));

            Touch("down 0", -4f, -3.1f);
            Touch("move 0", -1f, -3.1f, 20);
            Assert.Equal("Closed", Shown(m_Scene.Blossom));
            Assert.True(m_Scene.World.position.x > 1f);
        }

        [Fact]
        public void ThePinwheelShowsItsNextColourOnEachPassOfFortyFiveDegrees()
        {
            // At rest on a multiple of the interval it keeps its colour.
            for (int i = 0; i < 3; i++)
            {
                Host.Step();
                Assert.Equal("Red", Shown(m_Scene.Petals));
            }

            Carry(m_Giraffe, 2f, -2.2f);
            Host.Step(60);
            float degrees = m_Scene.Pinwheel.Degrees;
            // The expected colour index comes from the angle: at -100 degrees, Floor(-100 / 45)
            // gives -3, so passes is 3 and 3 % 3 selects Red.
            int passes = -(int)Mathf.Floor(degrees / 45f);
            Assert.True(passes >= 1);
            Assert.Equal(new[] { "Red", "Yellow", "Blue" }[passes % 3], Shown(m_Scene.Petals));

            // Turning back past a multiple is a pass too; a jump over several counts once.
            m_Scene.Pinwheel.AngularVelocity = 0f;
            // Jumping from below zero up to 10 crosses several multiples of 45, yet the expected
            // colour moves on by exactly one.
            m_Scene.Pinwheel.Degrees = 10f;
            Host.Step(2);
            Assert.Equal(new[] { "Red", "Yellow", "Blue" }[(passes + 1) % 3], Shown(m_Scene.Petals));
        }

        //
        // Socket hints
        //

        [Fact]
        public void HintsShowOnFreeSocketsOnScreenOnly()
        {
            Host.Reports.Clear();
            Touch("down 1", 4.5f, -2.1f);
            var drawn = Host.Reports.Where(r => r.StartsWith("draw:")).ToList();
            // Finger 1 on the sloth shows hints on the free sockets on screen. The pear's branch
            // socket at (-5.0, 0.5) is occupied, so it gets no hint.
            Assert.Contains("draw: SocketHint at (4.5, -2.5)", drawn);
            Assert.Contains("draw: SocketHint at (2.0, -2.7)", drawn);
            Assert.DoesNotContain("draw: SocketHint at (-5.0, 0.5)", drawn);

            // Panned away, the hints left the screen with their sockets.
            Touch("up 1");
            Host.Step(60);
            Host.Reports.Clear();
            PanTo(-20f);
            // After the pan, every drawn x must lie within ±6.7. The hint for the socket at x 22
            // must not appear at all.
            Assert.All(Host.Reports.Where(r => r.StartsWith("draw:")), r => Assert.InRange(DrawnX(r), -6.7f, 6.7f));
            Assert.DoesNotContain("draw: SocketHint at (22.0, -2.7)", Host.Reports);
        }

        //
        // Helpers
        //

        static string Shown(Toggle toggle)
        {
            // Cast enumerates the direct children. Single throws unless exactly one of them is
            // active, which makes the test fail on zero or several shown variants.
            return toggle.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf).name;
        }

        static float DrawnX(string line)
        {
            // Splitting "draw: SocketHint at (4.5, -2.5)" on '(' and ',' gives "4.5" at index 1.
            // The invariant culture reads the '.' as a decimal point whatever the machine's
            // locale.
            return float.Parse(line.Split('(', ',')[1], CultureInfo.InvariantCulture);
        }
    }
}
