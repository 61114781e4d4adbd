using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Time;
using Playset;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// The rides at world x -36 to -20: each is touched through the scene as a player would, and
    /// the rules they rest on are checked where a touch cannot reach them.
    /// </summary>
    public class RideTests : SceneTest
    {
        readonly PlaysetScene m_Scene;
        readonly List<Vector2> m_Thrown = new List<Vector2>();

        public RideTests()
        {
            m_Scene = PlaysetScene.Open();
            Host.Step(60);
        }

        //
        // Seesaw
        //

        [Fact]
        public void AFingerTiltsTheSeesawToItsStopAndThePenguinTipsItBackWithABounce()
        {
            PanTo(-31f);
            RecordThrows(m_Scene.Penguin);
            Rotatable bar = m_Scene.SeesawBar;
            Assert.InRange(bar.Degrees, 14f, 15f);

            // Pushed down on its right half, the bar turns past level to the stop and stays there.
            Touch("down 1", -32.53f, -2.64f);
            Touch("move 1", -32.53f, -3.3f, 10);
            Host.Step(15);
            Assert.InRange(bar.Degrees, -15f, -13f);
            // Held, the bar must rise faster than 0.5 a step to throw a rider: the penguin stays.
            Assert.Empty(m_Thrown);

            // Let go, the penguin's weight tips it back; it bounces off the stop, never past it.
            Touch("up 1");
            bool bounced = false;
            for (int i = 0; i < 40; i++)
            {
                float before = bar.AngularVelocity;
                Host.Step();
                bounced |= before > 0f && bar.AngularVelocity < 0f && bar.Degrees > 12f;
                Assert.InRange(bar.Degrees, -15f, 15f);
            }
            Assert.True(bounced);
        }

        [Fact]
        public void TheRhinoOnTheHighSeatTipsTheSeesawAndThrowsThePenguinOff()
        {
            PanTo(-31f);
            RecordThrows(m_Scene.Penguin);

            // Held still 0.3 above the high seat and let go, the rhino snaps in.
            Carry(m_Scene.Rhino, -32.28f, -2.2f);
            Host.Step(30);

            Assert.Same(m_Scene.SeesawRight, m_Scene.Rhino.Socketable.Socket);
            Assert.InRange(m_Scene.SeesawBar.Degrees, -15f, -13f);
            // At the stop the rising penguin went to the air, flying up with its seat's speed, and
            // it falls to the ground, not back into its seat.
            Assert.Single(m_Thrown);
            Assert.True(m_Thrown[0].y > 0.1f);
            Host.Step(60);
            Assert.Same(m_Scene.Ground, m_Scene.Penguin.Socketable.Socket);
        }

        //
        // Tire swing
        //

        [Fact]
        public void AFingerSwingsTheTireAndItSwingsOnAsAPendulum()
        {
            PanTo(-28f);
            Rotatable rope = m_Scene.TireRope.Rotatable;

            // Held beside the koala and carried right, the tire turns until it is under the finger.
            Touch("down 1", -29f, -1.5f);
            Touch("move 1", -27.5f, -1f, 20);
            Host.Step(20);
            Assert.InRange(rope.Degrees, 27f, 33f);
            Assert.Equal(rope.Degrees, m_Scene.TireRopeView.Degrees, 3);
            Vector2 hang = m_Scene.TireSeat.Position - rope.Position;
            Assert.Equal(rope.Degrees, Mathf.Atan2(hang.x, -hang.y) * Mathf.Rad2Deg, 0);

            Touch("up 1");
            Host.Step(50);
            Assert.True(rope.Degrees < -15f);
        }

        [Fact]
        public void AFlungTireLosesTheEnergyToLoopAndSwingsBackBelowItsLimit()
        {
            PanTo(-28f);
            Rotatable rope = m_Scene.TireRope.Rotatable;
            Touch("down 1", -29f, -1.5f);
            Touch("move 1", -30.5f, -1.5f, 10);
            Host.Step(20);
            Touch("move 1", -26f, 0.5f, 6);
            // Flung this hard, a free rope would swing over its branch.
            Assert.True(Energy(rope) > 2f * 0.01f * rope.Length);

            Touch("up 1");
            float high = 0f, low = 0f;
            for (int i = 0; i < 90; i++)
            {
                Host.Step();
                high = Mathf.Max(high, rope.Degrees);
                low = Mathf.Min(low, rope.Degrees);
            }
            Assert.InRange(high, 55f, 70f);
            Assert.True(low < -40f);
        }

        [Fact]
        public void RidersWeighTheRopeTautAndItHangsSlackOnceTheyAllLeave()
        {
            PanTo(-28f);
            Rotatable rope = m_Scene.TireRope.Rotatable;
            Assert.Equal(2f, rope.Mass);

            // The lemur sits on the koala's head: a second rider, one on the other.
            Carry(m_Scene.Lemur, -29.5f, -0.4f);
            Host.Step(10);
            Assert.Same(m_Scene.Koala.Socket, m_Scene.Lemur.Socketable.Socket);
            Assert.Equal(2.5f, rope.Mass);

            // The koala is plucked out of the tire with the lemur aboard: the rope is as light as
            // it was empty, and, swinging from the pluck, it is drawn slack.
            Touch("down 1", -29.5f, -1.2f);
            Touch("move 1", -28f, -3.2f, 20);
            Touch("up 1");
            Assert.Same(m_Scene.Air, m_Scene.Koala.Socketable.Socket);
            Assert.Same(m_Scene.Koala.Socket, m_Scene.Lemur.Socketable.Socket);
            Assert.Equal(1f, rope.Mass, 4);
            Host.Step(20);
            Assert.True(Mathf.Abs(rope.Degrees) > 5f);
            Assert.True(Mathf.Abs(m_Scene.TireRopeView.Degrees - rope.Degrees) > 1f);
        }

        [Fact]
        public void ALandingRiderBendsTheBranchAndTheTireLagsBehindItsSupport()
        {
            PanTo(-28f);
            Carry(m_Scene.Lemur, -29.5f, -0.4f);
            float bend = 0f, dip = 0f;
            for (int i = 0; i < 10; i++)
            {
                Host.Step();
                bend = Mathf.Min(bend, m_Scene.TireBranchSpring.Degrees);
                dip = Mathf.Min(dip, m_Scene.TireSwingRoot.localPosition.y - 5f);
            }
            Assert.True(bend < -2f);
            Assert.True(dip < -0.1f);

            // The support moving right leaves the hanging tire behind: it swings left.
            Rotatable rope = m_Scene.TireRope.Rotatable;
            float before = rope.AngularVelocity;
            var support = m_Scene.TireSwingRoot.GetComponent<Moveable>();
            support.Velocity += new Vector2(0.1f, 0f);
            support.ApplyVelocity();
            Assert.True(rope.AngularVelocity < before - 0.005f);
        }

        //
        // Vet scale
        //

        [Fact]
        public void TheScaleWeighsTheGatorAndItsNeedleSweeps()
        {
            PanTo(-23f);
            Assert.Equal(0f, m_Scene.ScaleNeedle.GlobalDegrees, 1);

            Carry(m_Scene.Gator, -20.5f, -2.0f);
            float lowest = 0f;
            for (int i = 0; i < 90; i++)
            {
                Host.Step();
                lowest = Mathf.Min(lowest, m_Scene.Scale.Body.LocalPosition.y);
            }
            Assert.Same(m_Scene.ScalePan, m_Scene.Gator.Socketable.Socket);
            // Landing, it hits the lower limit and stops there; it settles where its weight of
            // 2 x 0.1 meets the spring of 0.5: 0.4 down, three quarters of the travel.
            Assert.Equal(-0.6f, lowest, 3);
            Assert.Equal(-0.4f, m_Scene.Scale.Body.LocalPosition.y, 1);
            Assert.InRange(m_Scene.ScaleNeedle.GlobalDegrees, -105f, -75f);
        }

        //
        // Weather cloud
        //

        [Fact]
        public void AFingerDragsTheCloudInsideItsBoxAndItsPuffBends()
        {
            PanTo(-28f);
            float bend = 0f;
            Touch("down 1", -28.8f, 3.2f);
            for (int i = 0; i < 30; i++)
            {
                Touch("move 1", -28.8f + (i + 1) * 0.15f, 3.2f + (i + 1) * 0.03f);
                bend = Mathf.Max(bend, Mathf.Abs(m_Scene.CloudPuff.BendAmount));
            }
            Host.Step(20);
            Touch("up 1");

            Assert.Equal(2f, m_Scene.Cloud.Moveable.LocalPosition.x, 3);
            Assert.Equal(0.4f, m_Scene.Cloud.Moveable.LocalPosition.y, 2);
            Assert.True(bend > 0.1f);

            // A finger on the cloud and one on its rider: the cloud aims at the average of their
            // moves, half of the one that moved, and never past it.
            Carry(m_Scene.Lemur, m_Scene.CloudSeat);
            Host.Step(30);
            Vector2 cloud = Local(m_Scene.Cloud), lemur = Local(m_Scene.Lemur);
            Transform target = m_Scene.Cloud.transform.parent.Find("Target");
            Touch("down 1", cloud.x - 0.8f, cloud.y);
            Touch("down 2", lemur.x, lemur.y + 0.4f);
            Touch("move 1", cloud.x - 2.3f, cloud.y);
            float least = 2f;
            for (int i = 0; i < 30; i++)
            {
                Host.Step();
                least = Mathf.Min(least, target.localPosition.x);
            }
            Assert.Equal(1.25f, target.localPosition.x, 2);
            Assert.True(least > 1.24f, "the cloud aimed at " + least);
            Assert.Same(m_Scene.CloudSeat, m_Scene.Lemur.Socketable.Socket);
        }

        [Fact]
        public void TheCloudBobsSagsUnderARiderAndLiftsBackWhenItLeaves()
        {
            PanTo(-28f);
            Carry(m_Scene.Lemur, -29f, 3.9f);
            float low = 1f, high = -1f;
            for (int i = 0; i < 100; i++)
            {
                Host.Step();
                float bob = m_Scene.Cloud.transform.Find("Bob").localPosition.y;
                low = Mathf.Min(low, bob);
                high = Mathf.Max(high, bob);
            }
            Assert.Same(m_Scene.CloudSeat, m_Scene.Lemur.Socketable.Socket);
            Assert.True(low < -0.09f && high > 0.09f && high < 0.101f);
            // The lift of 0.2 x the gap holds the weight of 0.1 x 0.5 a quarter below the top.
            Assert.Equal(0.15f, m_Scene.Cloud.Moveable.LocalPosition.y, 1);

            // Pulled off, it leaves the cloud, but not while the seat's plucking is off.
            Vector2 lemur = Local(m_Scene.Lemur);
            var pluck = m_Scene.CloudSeat.GetComponent<DravoVik.Sockets.DetachOnPluck>();
            pluck.enabled = false;
            Touch("down 1", lemur.x, lemur.y + 0.3f);
            Touch("move 1", lemur.x + 1f, -3f, 20);
            Touch("up 1");
            Assert.Same(m_Scene.CloudSeat, m_Scene.Lemur.Socketable.Socket);
            pluck.enabled = true;
            Host.Step(80);

            lemur = Local(m_Scene.Lemur);
            Touch("down 1", lemur.x, lemur.y + 0.3f);
            Touch("move 1", lemur.x + 1f, -3f, 20);
            Touch("up 1");
            Host.Step(80);
            Assert.Same(m_Scene.Ground, m_Scene.Lemur.Socketable.Socket);
            Assert.Equal(0.4f, m_Scene.Cloud.Moveable.LocalPosition.y, 2);
        }

        //
        // Ferris wheel
        //

        [Fact]
        public void TheWheelStartsWithASpinAndASwipeSpinsItTheOtherWay()
        {
            PanTo(-23f);
            Rotatable wheel = m_Scene.Wheel;
            Assert.True(wheel.Degrees < -30f && wheel.AngularVelocity < 0f);

            Touch("down 1", -21.5f, -0.5f);
            Touch("move 1", -21.5f, 1.5f, 10);
            Touch("up 1");
            float degrees = wheel.Degrees;
            Host.Step(20);
            Assert.True(wheel.Degrees > degrees + 5f);

            // The cars ride the rim, upright.
            foreach (var car in m_Scene.WheelCars)
            {
                Assert.Equal(2f, (car.Position - wheel.Position).magnitude, 2);
                Assert.Equal(0f, car.transform.eulerAngles.z, 3);
            }
        }

        [Fact]
        public void ARiderLandingInACarPushesTheWheelAndItsSpeedIsCappedAndWanes()
        {
            PanTo(-23f);
            Rotatable wheel = m_Scene.Wheel;
            var car = m_Scene.WheelCars.OrderBy(c => c.Position.y).First();
            Vector2 seat = m_Scene.World.InverseTransformPoint(car.transform.position);
            float before = wheel.AngularVelocity;
            Carry(m_Scene.Lemur, seat.x, seat.y + 0.6f);
            Host.Step(5);
            Assert.Same(car, m_Scene.Lemur.Socketable.Socket);
            Assert.True(Mathf.Abs(wheel.AngularVelocity - before) > 0.02f);

            wheel.AngularVelocity = 1f;
            Host.Step();
            Assert.Equal(15f * Mathf.Deg2Rad * 0.99f, wheel.AngularVelocity, 4);
            Host.Step(10);
            Assert.Equal(15f * Mathf.Deg2Rad * Mathf.Pow(0.99f, 11f), wheel.AngularVelocity, 4);
        }

        //
        // Swing
        //

        [Fact]
        public void HittingTheRockBouncesTheSwingWithABumpShakesTheTreeAndThrowsTheMonkey()
        {
            PanTo(-27f);
            RecordThrows(m_Scene.Monkey);
            Rotatable arm = m_Scene.SwingArm;
            var handle = arm.GetComponentInChildren<Grabbable>();

            Touch("down 1", -26.95f, -2f);
            Touch("move 1", -28.5f, -1.5f, 20);
            Assert.Contains("audio: play Bump", Host.Reports);
            Assert.Contains("particles: play Particle : Rock", Host.Reports);
            Assert.True(arm.AngularVelocity > 0f);
            Assert.False(handle.IsGrabbed);
            Assert.True(arm.Degrees > -25f);
            Assert.Single(m_Thrown);
            Assert.True(m_Thrown[0].x < 0f && m_Thrown[0].y > 0f);

            Host.Step(10);
            Assert.True(Mathf.Abs(m_Scene.SwingBranch.Degrees) > 1f);
            // The ropes follow the seat: each points from its top to the seat's end.
            Assert.InRange(m_Scene.SwingLeftRope.Degrees - 90f - arm.Degrees, -4f, 4f);
            Assert.InRange(m_Scene.SwingRightRope.Degrees - 90f - arm.Degrees, -4f, 4f);
            // The monkey falls to the ground, not back into its seat.
            Host.Step(60);
            Assert.Same(m_Scene.Ground, m_Scene.Monkey.Socketable.Socket);
        }

        [Fact]
        public void ASwingMovingAwayFromTheRockIsNotTurnedBack()
        {
            PanTo(-27f);
            Rotatable arm = m_Scene.SwingArm;
            arm.Degrees = -22f;
            arm.AngularVelocity = 0.02f;
            Host.Step();
            // Still touching the rock it bumps, but it keeps on its way out.
            Assert.Contains("audio: play Bump", Host.Reports);
            Assert.True(arm.AngularVelocity > 0.015f);
            Assert.True(arm.Degrees > -22f);
        }

        //
        // Torch, gator and the day
        //

        [Fact]
        public void TheTorchLightsWhileItsHolderHoldsSomethingRestartingTheFlame()
        {
            PanTo(-31f);
            var flame = m_Scene.TorchFlame.transform.Find("Flame").gameObject;
            Assert.False(flame.activeSelf);

            Carry(m_Scene.Bone, -35.5f, -1.9f);
            Host.Step(5);
            Assert.Same(m_Scene.TorchHolder, m_Scene.Bone.Socketable.Socket);
            Assert.True(flame.activeSelf);
            Assert.Single(Host.Reports, "animator: play Burn on Flame");

            Carry(m_Scene.Bone, -33f, -1.5f);
            Host.Step(20);
            Assert.False(flame.activeSelf);
            Assert.True(m_Scene.TorchFlame.transform.Find("Dark").gameObject.activeSelf);

            Carry(m_Scene.Bone, -35.5f, -1.9f);
            Host.Step(5);
            Assert.Equal(2, Host.Reports.Count(r => r == "animator: play Burn on Flame"));
        }

        [Fact]
        public void TheGatorIsAStagedPieceThatHearsNightFall()
        {
            Assert.Same(m_Scene.Ground, m_Scene.Gator.Socketable.Socket);
            Assert.Equal(-24.8f, m_Scene.World.InverseTransformPoint(m_Scene.Gator.transform.position).x, 2);
            var listener = m_Scene.Gator.GetComponent<Zoo.Time.TimeStatePieceBehaviour>();

            TimeStateManager.Instance.SetTime(TimeState.Night);
            Assert.Equal(TimeState.Night, SceneKit.Get<TimeState>(listener, "<TimeState>k__BackingField"));
        }

        //
        // Helpers
        //

        void RecordThrows(Piece rider)
        {
            m_Scene.Air.OnDidAttach += (socket, piece) => { if (piece == (object)rider) m_Thrown.Add(rider.Moveable.Velocity); };
        }

        static float Energy(Rotatable rope)
        {
            return Pendulum.CalculateEnergy(0.01f, rope.RadialVector, rope.LinearVelocity);
        }
    }
}
