using System.Linq;
using DravoVik.Core;
using DravoVik.Panning;
using DravoVik.Parallax;
using DravoVik.Pieces;
using DravoVik.Sockets;
using DravoVik.Toggles;
using PelneTra;
using Playset;
using UnityEngine;
using Xunit;
using Toggle = DravoVik.Toggles.Toggle;

namespace Zoo.Tests
{
    /// <summary>
    /// The rules the playset's motion and touch rest on, on small trees built as the editor has
    /// them: drag and grab, springs and pendulum, fall, alignment, the pan's rubber band,
    /// parallax, the proximity map and the toggle.
    /// </summary>
    public class CoreRuleTests : SceneTest
    {
        static Camera MakeCamera() => SceneKit.Activate(SceneKit.Make("Camera").Add<Camera>());

        /// <summary>A piece as a prefab has it: a unit box to touch, a grab, and its two anchors.</summary>
        static Piece MakeItem(string name, float x, float y, string mode = "FirstTouch")
        {
            var go = SceneKit.Make(name, (Transform)null, x, y);
            var piece = go.Add<Piece>("m_Mass", 1f);
            go.Add<Alignable>();
            go.Add<Grabbable>();
            go.Box(1f, 1f);
            go.Add<TouchAreaGrabber>("m_Mode", mode);
            SceneKit.Make("Butt", go.transform, 0.3f, 0.5f).Add<ButtAnchor>();
            SceneKit.Make("Feet", go.transform, 0f, -0.5f).Add<FootAnchor>();
            return SceneKit.Activate(piece);
        }

        [Fact]
        public void TheDraggerClosesAShareOfTheGapToTheFingerAndDecaysTheGrabOffsetWithSpeed()
        {
            MakeCamera();
            var item = MakeItem("Item", 0f, 0f);
            var dragger = SceneKit.Activate(SceneKit.Make("Dragger").Add<Dragger>("m_Stiffness", 0.5f, "m_GrabOffsetDecayRate", 0.25f));

            // Grabbed off centre: the touched spot, not the origin, is what follows the finger.
            Down(0, 0.25f, 0.25f);
            Near(new Vector2(0.25f, 0.25f), item.Grabbable.GrabOffset);
            Near(Vector2.zero, Dragger.CalculateDragVelocity(item, 0.5f));

            Move(0, 2.25f, 0.25f);
            Near(new Vector2(1f, 0f), Dragger.CalculateDragVelocity(item, 0.5f));
            Near(new Vector2(2f, 0f), Dragger.CalculateDragVelocity(item, 3f));
            dragger.ApplyDragger(item);
            Near(new Vector2(1f, 0f), item.Moveable.Position);
            dragger.DecayGrabOffset(item);
            Near(new Vector2(0.1875f, 0.1875f), item.Grabbable.GrabOffset);

            // On a rail the frozen axis stays put.
            dragger.FreezeY = true;
            Move(0, 3.1875f, 2.1875f);
            dragger.ApplyDragger(item);
            Near(new Vector2(2f, 0f), item.Moveable.Position);
            Near(new Vector2(1f, 0f), item.Moveable.Velocity);

            // A fast drag (speed times rate of 1 or more) centres the item under the finger.
            Move(0, 12.1875f, 0.1875f);
            dragger.ApplyDragger(item);
            dragger.DecayGrabOffset(item);
            Near(Vector2.zero, item.Grabbable.GrabOffset);

            // Let go, it has no gap to close: a fall's velocity is dropped and it stays.
            Up(0);
            item.Moveable.Velocity = Vector2.down;
            var rest = item.Moveable.Position;
            dragger.ApplyDragger(item);
            Near(rest, item.Moveable.Position);
            Near(Vector2.zero, item.Moveable.Velocity);
        }

        [Fact]
        public void TheFirstTouchModeKeepsItsFingerWhileTheLastTouchModeHandsOver()
        {
            MakeCamera();
            var first = MakeItem("First", -2f, 0f).Grabbable;
            var last = MakeItem("Last", 2f, 0f, "LastTouch").Grabbable;
            int grabs = 0, releases = 0;
            first.OnGrab += (g, t) => grabs++;
            first.OnRelease += (g, t) => releases++;

            Down(0, -2f, 0f);
            Down(1, -2.2f, 0.2f);
            Assert.Equal(0, first.Touch.FingerId);
            // Sliding off the area keeps the grab; only the holding finger's lift lets go.
            Move(0, -5f, 3f);
            Up(1);
            Assert.True(first.IsGrabbed);
            Up(0);
            Assert.False(first.IsGrabbed);
            Assert.Equal((1, 1), (grabs, releases));

            Down(2, 2f, 0f);
            Down(3, 2.3f, -0.3f);
            Assert.Equal(3, last.Touch.FingerId);
            Near(new Vector2(0.3f, -0.3f), last.GrabOffset);
            Up(2);
            Assert.Equal(3, last.Touch.FingerId);
            Up(3);
            Assert.False(last.IsGrabbed);
        }

        [Fact]
        public void TheRotationSpringSwingsToRestTheShortWayAndCapsAPushAtItsLimit()
        {
            var go = SceneKit.Make("Arm");
            var arm = go.Add<Rotatable>("m_LocalRadialVector", Vector2.right);
            var spring = go.Add<RotationSpring>("m_Stiffness", 0.5f, "m_Damping", 0.1f, "m_RestAngle", 30f, "m_RotationLimit", 90f);
            SceneKit.Activate(arm);

            // Stiffness 0.5 turns half of the offset into the first step's speed.
            spring.ApplySpring();
            Assert.Equal(15f, arm.Degrees, 3);
            for (int i = 0; i < 300; i++) spring.ApplySpring();
            Assert.Equal(30f, arm.Degrees, 2);

            // 330 degrees off counts as 30 the other way, across the half turn.
            spring.RestAngle = 160f;
            arm.Degrees = -170f;
            arm.AngularVelocity = 0f;
            spring.ApplySpring();
            Assert.Equal(175f, arm.Degrees, 3);

            // A hard push at rest leaves only the speed that swings it up to the limit (a soft
            // spring here, so that the steps overshoot little).
            spring.RestAngle = 30f;
            spring.Damping = 0f;
            spring.Stiffness = 0.05f;
            arm.Degrees = 30f;
            arm.AngularVelocity = 0f;
            float capped = Mathf.PI / 2f * Mathf.Sqrt(0.05f);
            spring.ApplyForce(10f * new Vector2(-Mathf.Sin(30f * Mathf.Deg2Rad), Mathf.Cos(30f * Mathf.Deg2Rad)));
            Assert.Equal(capped, arm.LinearVelocity.magnitude, 4);
            Assert.True(arm.AngularVelocity > 0f);
            float peak = 30f;
            for (int i = 0; i < 30; i++) { spring.ApplySpring(); peak = Mathf.Max(peak, arm.Degrees); }
            Assert.InRange(peak, 115f, 121f);

            arm.Degrees = 30f;
            arm.AngularVelocity = 0f;
            spring.ApplyTorque(-5f);
            Assert.Equal(-capped, arm.AngularVelocity, 4);
            // No limit, no cap.
            spring.RotationLimit = 0f;
            arm.AngularVelocity = 0f;
            spring.ApplyTorque(5f);
            Assert.Equal(5f, arm.AngularVelocity);
        }

        [Fact]
        public void AGlobalRestAngleIsKeptInTheWorldUnderATurnedParent()
        {
            var parent = SceneKit.Make("Base");
            parent.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            var go = SceneKit.Make("Arm", parent.transform);
            var arm = go.Add<Rotatable>();
            var spring = go.Add<RotationSpring>("m_Stiffness", 0.5f, "m_Damping", 0.2f, "m_RestAngle", 30f, "m_GlobalRestAngle", true);
            SceneKit.Activate(parent.transform);

            for (int i = 0; i < 300; i++) spring.ApplySpring();
            Assert.Equal(30f, arm.GlobalDegrees, 2);
            Assert.Equal(-60f, arm.Degrees, 2);
        }

        [Fact]
        public void TheScaleAndStretchSpringsSettleAtTheirRestOffsetAndCapAPush()
        {
            var go = SceneKit.Make("Body");
            var scaleable = go.Add<Scaleable>();
            var scale = go.Add<ScaleSpring>("m_Stiffness", 0.5f, "m_Damping", 0.2f, "m_RestOffset", 0.2f, "m_ScaleLimit", 0.4f);
            var part = SceneKit.Make("Neck", go.transform);
            var stretchable = part.Add<Stretchable>();
            var stretch = part.Add<StretchSpring>("m_Stiffness", 0.5f, "m_Damping", 0.2f, "m_RestOffset", -0.2f, "m_StretchLimit", 0.4f);
            SceneKit.Activate(go.transform);

            scale.ApplySpring();
            stretch.ApplySpring();
            Assert.Equal(0.1f, scaleable.ScaleDistance, 4);
            Assert.Equal(-0.1f, stretchable.StretchDistance, 4);
            for (int i = 0; i < 200; i++) { scale.ApplySpring(); stretch.ApplySpring(); }
            Near(new Vector2(1.2f, 1.2f), go.transform.localScale);
            Near(new Vector2(1.2f, 0.8f), part.transform.localScale);

            // Energy limit 0.5 * 0.5 * 0.4^2 = 0.04: a push at rest keeps the speed sqrt(0.08).
            scale.ApplyForce(5f * Vector2.up);
            stretch.ApplyForce(-5f * Vector2.up);
            Assert.Equal(Mathf.Sqrt(0.08f), scaleable.DistanceVelocity, 3);
            Assert.Equal(-Mathf.Sqrt(0.08f), stretchable.DistanceVelocity, 3);

            // A zero limit turns the cap off.
            scale.ScaleLimit = 0f;
            scaleable.DistanceVelocity = 0f;
            scale.ApplyForce(5f * Vector2.up);
            Assert.Equal(5f, scaleable.DistanceVelocity, 4);
        }

        [Fact]
        public void APendulumFallsTowardTheBottomSwingsThroughAndDampingStillsIt()
        {
            var go = SceneKit.Make("Swing");
            var arm = go.Add<Rotatable>();
            var pendulum = go.Add<Pendulum>("m_Gravity", 0.01f);
            SceneKit.Activate(arm);

            // Held out sideways, it starts down; at the far side it has climbed back as high.
            arm.Degrees = 90f;
            float start = Pendulum.CalculateEnergy(0.01f, arm.RadialVector, arm.LinearVelocity);
            Assert.Equal(0.01f, start, 5);
            pendulum.ApplyPendulum();
            Assert.True(arm.Degrees < 90f);
            float low = 90f;
            for (int i = 0; i < 60; i++) { pendulum.ApplyPendulum(); low = Mathf.Min(low, arm.Degrees); }
            Assert.InRange(low, -95f, -85f);
            // Straight up is the highest it can be: twice the gravity times the length.
            Assert.Equal(0.02f, Pendulum.CalculateEnergy(0.01f, Vector2.up, Vector2.zero), 5);

            SceneKit.Set(pendulum, "m_Damping", 0.05f);
            for (int i = 0; i < 600; i++) pendulum.ApplyPendulum();
            Assert.Equal(0f, arm.Degrees, 1);
            Assert.True(Pendulum.CalculateEnergy(0.01f, arm.RadialVector, arm.LinearVelocity) < 1e-5f);
        }

        [Fact]
        public void TheDropperAddsGravityBeforeEachStepSoTheFallSpeedsUp()
        {
            var item = MakeItem("Item", 0f, 0f);
            var dropper = SceneKit.Activate(SceneKit.Make("Dropper").Add<Dropper>("m_Gravity", 0.1f));
            item.Moveable.Velocity = new Vector2(0.5f, 0f);

            for (int i = 0; i < 3; i++) dropper.ApplyDropper(item);
            Near(new Vector2(0.5f, -0.3f), item.Moveable.Velocity);
            Near(new Vector2(1.5f, -0.6f), item.Moveable.Position);
        }

        [Fact]
        public void AligningLandsTheChosenAnchorOnThePointAndNothingMovesWithoutOne()
        {
            var item = MakeItem("Item", 1f, 1f);
            var alignable = item.Alignable;
            var heard = new System.Collections.Generic.List<string>();
            alignable.OnWillAlign += (a, anchor, p) => heard.Add("will " + anchor.Position);
            alignable.OnDidAlign += (a, anchor, p) => heard.Add("did " + anchor.Position);

            alignable.AlignAnchorWithPoint(item.GetAnchor(typeof(FootAnchor)), new Vector2(5f, 3f));
            Near(new Vector2(5f, 3.5f), item.Moveable.Position);
            Near(new Vector2(5.3f, 4f), item.GetAnchor(typeof(ButtAnchor)).Position);
            Assert.Equal(new[] { "will " + new Vector2(1f, 0.5f), "did " + new Vector2(5f, 3f) }, heard);

            alignable.AlignAnchorWithPoint(item.GetAnchor(typeof(ButtAnchor)), Vector2.zero);
            Near(new Vector2(-0.3f, -0.5f), item.Moveable.Position);

            // Anchors are found by their exact type: the base type names none.
            heard.Clear();
            alignable.AlignAnchorWithPoint(item.GetAnchor(typeof(AlignableAnchor)), new Vector2(9f, 9f));
            Near(new Vector2(-0.3f, -0.5f), item.Moveable.Position);
            Assert.Empty(heard);
        }

        [Fact]
        public void ThePanLimiterPullsAnOverdragBackAlongXAndSlowsAnOutwardGlide()
        {
            MakeCamera();
            var pan = SceneKit.Make("Pan");
            var grabbable = pan.Add<Grabbable>();
            pan.Box(20f, 20f);
            pan.Add<TouchAreaGrabber>();
            pan.Add<PanBounds>("m_MarginLeft", -30f, "m_MarginRight", 30f, "m_BleedLimit", 1f);
            var view = SceneKit.Make("View", pan.transform, 32f, 1f).Add<Moveable>();
            var limiter = pan.Add<PanLimiter>("m_Grabbable", grabbable, "m_SpringStiffness", 0.1f, "m_SpringDamping", 0.5f, "m_BleedStepLimit", 0.2f);
            SceneKit.Activate(pan.transform);

            // Two past the right margin: pulled back by 0.1 * 2, damped by half on the way in.
            limiter.ApplyLimiter();
            Near(new Vector2(-0.1f, 0f), view.Velocity);
            for (int i = 0; i < 200; i++) { limiter.ApplyLimiter(); view.ApplyVelocity(); }
            Near(new Vector2(30f, 1f), view.Position, 0.01f);

            // Gliding out at 0.5 past the left margin: capped to 0.2 of the half unit left.
            view.Position = new Vector2(-30.5f, 1f);
            view.Velocity = new Vector2(-1f, 0f);
            limiter.ApplyLimiter();
            Near(new Vector2(-0.1f, 0f), view.Velocity);

            // Inside the margins, or while held, the limiter leaves the pan alone.
            view.Position = new Vector2(10f, 1f);
            limiter.ApplyLimiter();
            Near(new Vector2(-0.1f, 0f), view.Velocity);
            view.Position = new Vector2(32f, 1f);
            Down(0, 0f, 0f);
            limiter.ApplyLimiter();
            Near(new Vector2(-0.1f, 0f), view.Velocity);
            Up(0);
        }

        [Fact]
        public void TheProjectorShiftsEachLayerByItsDepth()
        {
            var root = SceneKit.Make("Parallax");
            root.Add<ParallaxTransform>();
            var projector = root.Add<ParallaxProjector>();
            Transform Layer(string name, float depth, float x = 0f) => SceneKit.Make(name, root.transform)
                .Add<ParallaxTransform>("m_LocalParallaxDepth", depth, "m_LocalParallaxPosition", new Vector2(x, 1f)).transform;
            Transform near = Layer("Near", -0.5f), world = Layer("World", 0f), far = Layer("Far", 1f, 4f);
            SceneKit.Activate(root.transform);

            // Focal length 1: depth d scales the view's offset by 1 / (1 + d).
            projector.ParallaxPosition = new Vector2(2f, 0f);
            Near(new Vector2(-4f, 2f), near.position);
            Near(new Vector2(-2f, 1f), world.position);
            // What sits 4 along at depth 1 is seen at (4 - 2) / 2.
            Near(new Vector2(1f, 0.5f), far.position);

            var point = new Vector2(3f, -1f);
            Near(point, projector.InverseProjectPoint(projector.ProjectPoint(point, 1f), 1f));
            // Depths at or past the focal point are held to a ratio of 1000.
            Near(new Vector2(1000f, 0f), projector.ProjectPoint(Vector2.right, -2f), 0.01f);

            // A part moved out from its layer to the root is placed by the next pass where it was.
            var inner = SceneKit.Make("Inner", far).Add<ParallaxTransform>("m_LocalParallaxPosition", new Vector2(1f, 0f),
                "m_LocalParallaxDepth", 1f).transform;
            inner.SetParent(root.transform);
            projector.ParallaxPosition = Vector2.zero;
            Near(projector.ProjectPoint(new Vector2(5f, 1f), 2f), inner.position);
        }

        [Fact]
        public void TheProximityMapCutsARangeByXAndKeepsUpWithMovesAndRemovals()
        {
            var world = SceneKit.Make("World");
            var map = world.Add<SocketProximityMap>();
            var points = new[] { -3f, -1f, 1f, 3f }.Select(x =>
            {
                var go = SceneKit.Make("S" + x, world.transform, x, 0f);
                go.Add<Moveable>();
                return go.Add<SocketProximityPoint>("m_Socket", go.Add<Socket>());
            }).ToArray();
            SceneKit.Activate(world.transform);
            float[] Range(float from, float to) =>
                map.GetPoints(new Vector2(from, -1f), new Vector2(to, 1f)).Select(p => p.Position.x).ToArray();

            Assert.Equal(new[] { -1f, 1f }, Range(-1.5f, 1.5f));
            Assert.Equal(new[] { -3f, -1f, 1f, 3f }, Range(-10f, 10f));

            // A socket that moves is sorted in again before the next read.
            points[0].GetComponent<Moveable>().Position = new Vector2(0.5f, 0f);
            Assert.Equal(new[] { -1f, 0.5f, 1f }, Range(-1.5f, 1.5f));
            points[2].enabled = false;
            Assert.Equal(new[] { -1f, 0.5f }, Range(-1.5f, 1.5f));
            Assert.Empty(Range(1.5f, 2.5f));
        }

        [Fact]
        public void AToggleShowsOneChildAndCyclesOrPicksAnotherAtRandom()
        {
            Toggle Variants(string name, string mode, int count)
            {
                var go = SceneKit.Make(name);
                for (int i = 0; i < count; i++) SceneKit.Make(name + i, go.transform);
                return SceneKit.Activate(go.Add<Toggle>("Mode", mode));
            }
            int[] Shown(Toggle t) => Enumerable.Range(0, t.transform.childCount).Where(i => t.transform.GetChild(i).gameObject.activeSelf).ToArray();
            var cycle = Variants("Cycle", "Cycle", 3);
            var random = Variants("Random", "Random", 3);
            var single = Variants("Single", "Random", 1);
            Host.Step();

            Assert.Equal(new[] { 0 }, Shown(cycle));
            var order = Enumerable.Range(0, 4).Select(i => { cycle.ToggleNext(); return Shown(cycle).Single(); });
            Assert.Equal(new[] { 1, 2, 0, 1 }, order.ToArray());

            for (int i = 0; i < 20; i++)
            {
                int before = Shown(random).Single();
                random.ToggleNext();
                Assert.NotEqual(before, Shown(random).Single());
            }
            single.ToggleNext();
            Assert.Equal(new[] { 0 }, Shown(single));
        }
    }
}
