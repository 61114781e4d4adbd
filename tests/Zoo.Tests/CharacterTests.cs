/*
 * Scene tests for the characters of the Playset scene, each driving the scene only through touches
 * and Host.Step frames. Open loads the scene, pans the view with finger 0 and records how many
 * host reports exist, so Heard counts only sounds the test itself causes. Finger 1 holds pieces,
 * which stay held until a test sends 'up 1'. Results are read from the name of each character's
 * current rig behaviour, from component values, and from 'audio: play' and 'audio: stop' lines in
 * Host.Reports.
 */
using System.Collections.Generic;
using System.Linq;
using CalterelAudio;
using DravoVik.Audio;
using DravoVik.Core;
using DravoVik.Eating;
using DravoVik.Effects.Bendy;
using DravoVik.Effects.Color;
using DravoVik.Effects.Rain;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using Playset;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// The characters' part: the hippo at x -13 (its rig, face, looking, eating, splats and
    /// poop), the palm with the perched parrot, the vine and the splatter spot, in a view panned
    /// to x -13.
    /// </summary>
    public class CharacterTests : SceneTest
    {
        /// <summary>
        /// Set by Open; Piece, Near and Mouth read it, so each test calls Open first.
        /// </summary>
        PlaysetScene m_Scene;

        /// <summary>
        /// The report count at the end of Open; Heard skips this many reports, leaving out sounds
        /// made while the scene opened.
        /// </summary>
        int m_Heard;

        /// <summary>
        /// Opens the scene and drags the view to the hippo, as a finger does (so that the pan
        /// follows a held piece from there).
        /// </summary>
        PlaysetScene Open()
        {
            m_Scene = PlaysetScene.Open();
            // Sixty frames let the scene settle before the drag, and ninety after the release let
            // the pan come to rest before reports are counted.
            Host.Step(60);
            TouchScript.Run("down 0 12 520");
            TouchScript.Run("move 0 1010 520 40");
            Host.Step(10);
            TouchScript.Run("up 0");
            Host.Step(90);
            m_Heard = Host.Reports.Count;
            return m_Scene;
        }

        Piece Piece(string name)
        {
            return m_Scene.World.GetComponentsInChildren<Piece>().First(p => p.name == name);
        }

        static Vector2 Centre(Piece piece)
        {
            // Adds the collider offset, unrotated and unscaled, to the moveable position, so the
            // result is the collider's middle only while the piece is neither rotated nor scaled.
            return piece.Moveable.Position + piece.GetComponent<BoxCollider2D>().offset;
        }

        /// <summary>Takes the piece by its middle and holds it at the point.</summary>
        void Hold(Piece piece, Vector2 point)
        {
            // Finger 1 stays down after this, so the piece stays held until the test sends 'up 1'.
            Touch("down 1", Centre(piece));
            Touch("move 1", point, 30);
            Host.Step(30);
        }

        /// <summary>A point beside the hippo's feet.</summary>
        Vector2 Near(float dx, float dy)
        {
            return m_Scene.Hippo.Moveable.Position + new Vector2(dx, dy);
        }

        Vector2 Mouth { get { return m_Scene.Hippo.transform.Find("Head/Face/MouthPoint").position; } }

        string State(Piece character)
        {
            // Returns the name of the component acting as the current behaviour; this throws if no
            // behaviour is set.
            return (character.GetComponentInChildren<RigBehaviourDriver>().Behaviour as Component).name;
        }

        int Heard(params string[] clips)
        {
            // Counts every report that is exactly 'audio: play ' plus one of the clips, so a clip
            // played twice counts twice.
            return Host.Reports.Skip(m_Heard).Count(r => clips.Any(c => r == "audio: play " + c));
        }

        //
        // Rigs
        //

        [Fact]
        public void IdleBreathingAndSwayMoveTheHipposParts()
        {
            var scene = Open();
            var head = scene.Hippo.transform.Find("Head").GetComponent<Rotatable>();
            // Samples the head's angle over 60 frames; a spread of more than half a degree shows
            // the idle sway.
            var degrees = Enumerable.Range(0, 60).Select(i => { Host.Step(); return head.Degrees; }).ToArray();

            Assert.Equal("Idle", State(scene.Hippo));
            Assert.True(degrees.Max() - degrees.Min() > 0.5f);
            Assert.NotEqual(0f, scene.Hippo.transform.Find("Body").GetComponent<Stretchable>().StretchDistance);

            // Left with no behaviour, the brain steps none, and the head comes to rest.
            scene.Hippo.GetComponentInChildren<RigBehaviourDriver>().Behaviour = null;
            // 300 frames let the head settle before sampling, after which the spread must stay
            // under 0.01 degree.
            Host.Step(300);
            degrees = Enumerable.Range(0, 60).Select(i => { Host.Step(); return head.Degrees; }).ToArray();
            Assert.True(degrees.Max() - degrees.Min() < 0.01f);
        }

        [Fact]
        public void ATapMakesAFaceAndAHopAndASecondTapIsTooSoon()
        {
            var scene = Open();
            var body = scene.Hippo.transform.Find("Body").GetComponent<Stretchable>();

            // The second tap comes 2 frames after the first; hearing only one of Happy, Laugh and
            // Wink shows that the second tap was ignored.
            Touch("tap", Centre(scene.Hippo));
            Host.Step(2);
            Touch("tap", Centre(scene.Hippo));

            Assert.Equal("FaceReaction", State(scene.Hippo));
            Assert.Equal(1, Heard("Happy", "Laugh", "Wink"));
            Assert.True(body.StretchDistance > 0.01f);
            Assert.True(scene.Hippo.transform.Find("Head/Variants/Blush").gameObject.activeSelf);
            Host.Step(100);
            Assert.Equal("Idle", State(scene.Hippo));
        }

        [Fact]
        public void ATapWhileLookingGivesABodyReactionOnly()
        {
            var scene = Open();
            var head = scene.Hippo.transform.Find("Head").GetComponent<Scaleable>();
            // Holding the tomato beside the hippo puts it into Look before the tap, so the tap
            // leaves it in Look, plays no voice and scales the head.
            Hold(Piece("Tomato"), Near(1.5f, 0.5f));

            Touch("tap", Centre(scene.Hippo));
            Host.Step(2);

            Assert.Equal("Look", State(scene.Hippo));
            Assert.Equal(0, Heard("Happy", "Laugh", "Wink"));
            Assert.NotEqual(0f, head.ScaleDistance);
        }

        [Fact]
        public void NightAgainKeepsTheSleeperSnoringUntilDay()
        {
            var scene = Open();
            Vector2 moon = scene.World.Find("Moon").position, sun = scene.World.Find("Sun").position;

            // Two moon taps come 30 frames apart, and the second night must not stop the snore
            // begun by the first. The sun tap then wakes the hippo with no frame stepped.
            Touch("tap", moon);
            Host.Step(30);
            Touch("tap", moon);
            Host.Step(30);

            Assert.Equal("Sleep", State(scene.Hippo));
            Assert.DoesNotContain("audio: stop Snore", Host.Reports);
            // Asleep, it puffs up and down, more than its slow breath stretches it.
            var body = scene.Hippo.transform.Find("Body").GetComponent<Stretchable>();
            // Over 120 frames, the body stretch must pass 0.015 in both directions.
            var puffs = Enumerable.Range(0, 120).Select(_ => { Host.Step(); return body.StretchDistance; }).ToArray();
            Assert.True(puffs.Max() > 0.015f && puffs.Min() < -0.015f, puffs.Min() + " " + puffs.Max());
            Touch("tap", sun);
            Assert.Equal("Idle", State(scene.Hippo));
            Assert.Contains("audio: stop Snore", Host.Reports);
        }

        //
        // Faces
        //

        [Fact]
        public void AReactionShowsTheBlinkThenItsFaceWithItsVoiceAndIdleFacesCycle()
        {
            var scene = Open();
            var mouth = scene.Hippo.transform.Find("Head/Face/Mouth").GetComponent<MeshFilter>();
            Assert.Equal("SmileMouth", mouth.sharedMesh.name);

            Touch("tap", Centre(scene.Hippo));
            // Twelve frames after the tap the blink mouth shows, and ten frames later the
            // reaction's mouth. Its mesh name without 'Mouth' names the expression whose voice was
            // played, and after 120 more frames the face is calm.
            Host.Step(12);
            Assert.Equal("BlinkMouth", mouth.sharedMesh.name);
            Host.Step(10);
            var face = mouth.sharedMesh.name.Replace("Mouth", "");
            Assert.Contains(face, new[] { "Happy", "Laugh", "Wink" });
            Assert.Contains("audio: play " + face, Host.Reports);

            Host.Step(120);
            Assert.Equal("CalmMouth", mouth.sharedMesh.name);

            // A face with several voices for an expression plays one of them at its own volume.
            var chatter = PlaysetScene.Expression("Chatter");
            // m_Voiceovers is set directly, so Chatter has two clips with volumes 0.2 and 0.9.
            // Each round reads the player from the AudioManager's last child and checks that it
            // got the volume of its own clip.
            SceneKit.Set(chatter, "m_Voiceovers", new[] { new AudioClipWithVolume { AudioClip = new AudioClip("Hi"), Volume = 0.2f },
                new AudioClipWithVolume { AudioClip = new AudioClip("Ho"), Volume = 0.9f } });
            var quiet = PlaysetScene.Expression("Quiet");
            var talker = SceneKit.Make("Talker", scene.World).Add<Face>();
            Transform players = AudioManager.Instance.transform;
            for (int i = 0; i < 20; i++)
            {
                talker.ApplyExpression(chatter);
                var player = players.GetChild(players.childCount - 1).GetComponent<AudioPlayer>();
                Assert.Equal(player.Source.clip.name == "Hi" ? 0.2f : 0.9f, player.Volume);
                talker.ApplyExpression(quiet);
            }
        }

        [Fact]
        public void TheSnoreIsLouderNearTheView()
        {
            var scene = Open();
            Touch("tap", scene.World.Find("Moon").position);
            Host.Step(60);
            // The snore player is looked up in MusicManager's private m_Players by the hippo's
            // proximity point. Panning from -13 to -5 must drop its volume below half of the near
            // value, which is over 0.5.
            var snore = SceneKit.Get<Dictionary<IAudioProximityPoint, AudioPlayer>>(MusicManager.Instance, "m_Players")[
                scene.Hippo.GetComponentInChildren<ProximityAudioBehaviour>()];
            float near = snore.Volume;

            PanTo(-5f);
            Host.Step();

            Assert.True(near > 0.5f);
            Assert.True(snore.Volume < near / 2f);
        }

        //
        // Looking
        //

        [Fact]
        public void TheHippoTurnsHeadAndEyesToFoodBroughtNearAndBackWhenItGoes()
        {
            var scene = Open();
            var tomato = Piece("Tomato");
            var pupil = scene.Hippo.transform.Find("Head/Face/EyeR/Pupil");
            var spring = scene.Hippo.transform.Find("Head").GetComponent<RotationSpring>();

            // With the tomato held 1.5 right of and 1 above the feet, the hippo looks at its
            // LookTarget, the right pupil moves more than 0.02 in x, and the head spring gets a
            // rest angle.
            Hold(tomato, Near(1.5f, 1f));
            Assert.Equal("Look", State(scene.Hippo));
            Assert.Same(tomato.GetComponent<DravoVik.Looking.LookTarget>(), scene.Hippo.GetComponentInChildren<LookBehaviour>().Target);
            Assert.True(pupil.localPosition.x > 0.02f);
            Assert.NotEqual(0f, spring.RestAngle);

            // Moved to 3.5 away, the food is left behind; after 90 frames the hippo is idle and
            // the rest angle is 0 again.
            Touch("move 1", Near(3.5f, 1f), 10);
            Host.Step(90);
            Assert.Equal("Idle", State(scene.Hippo));
            Assert.Equal(0f, spring.RestAngle);
        }

        [Fact]
        public void AToyOutOfViewIsNotLookedAtAndNearItIsSeenWithAShutMouth()
        {
            var scene = Open();
            Host.Step(30);
            Assert.Equal("Idle", State(scene.Hippo));

            var toy = Piece("ToyElephant");
            Hold(toy, Near(1f, 1f));

            Assert.Equal("Look", State(scene.Hippo));
            Assert.DoesNotContain(scene.World.GetComponent<EaterMap>().GetEaters(Mouth + 5 * Vector2.left, Mouth + 5 * Vector2.right),
                e => e is EatingMouth m && m.GetComponentInParent<Piece>() == scene.Hippo);
        }

        //
        // Docks and anchors
        //

        [Fact]
        public void ThePalmBendsAndCarriesItsPerchWithTheFlappingParrot()
        {
            var scene = Open();
            var wing = scene.Parrot.transform.Find("WingL").GetComponent<Rotatable>();
            var bend = scene.Palm.BendyMesh;
            var perch = new Vector2[40];
            var wings = new float[40];
            // Records the perch position and the left wing angle on each of 40 frames.
            for (int i = 0; i < 40; i++) { Host.Step(); perch[i] = scene.Perch.transform.position; wings[i] = wing.Degrees; }

            Assert.True(perch.Max(p => p.x) - perch.Min(p => p.x) > 0.02f);
            // The palm's bend equals its spring's degrees divided by its length to 3 places, and
            // the parrot sits exactly on the perch.
            Assert.Equal(bend.BendAmount, scene.Palm.RotationSpring.Rotatable.Degrees / scene.Palm.RotationSpring.Rotatable.Length, 3);
            Assert.Equal((Vector2)scene.Perch.transform.position, scene.Parrot.Moveable.Position);
            Assert.True(wings.Max() - wings.Min() > 10f);
        }

        [Fact]
        public void TheParrotLetGoOnTheGroundStopsFlapping()
        {
            var scene = Open();
            var wing = scene.Parrot.transform.Find("WingL").GetComponent<Rotatable>();

            // Released left of the hippo, the parrot has 150 frames to land in the ground socket;
            // its wing angle then holds to 2 places over 6 frames.
            Hold(scene.Parrot, Near(-1.5f, 0.5f));
            TouchScript.Run("up 1");
            Host.Step(150);
            float degrees = wing.Degrees;
            Host.Step(6);

            Assert.Same(scene.Ground, scene.Parrot.Socketable.Socket);
            Assert.Equal(degrees, wing.Degrees, 2);
        }

        [Fact]
        public void TheVineSeatRidesTheSwayingCurveAndTheHatTurnsWithTheHead()
        {
            var scene = Open();
            var rope = scene.Vine.GetComponent<BezierDock>();
            var seats = Enumerable.Range(0, 30).Select(i => { Host.Step(); return (Vector2)scene.VineSeat.transform.position; }).ToArray();

            // The seat's x matches the rope's curve at t 0.5 in world space, and the seat moves
            // over the 30 frames.
            Assert.Equal(rope.Transform.TransformPoint(rope.GetBezierPoint(0.5f)).x, scene.VineSeat.transform.position.x, 3);
            Assert.True(seats.Max(p => p.x) - seats.Min(p => p.x) > 0.001f);
            // The curve is level at its middle, so the seat tilts as the swaying rope turns.
            Assert.NotEqual(0f, rope.Transform.eulerAngles.z, 1);
            Assert.Equal(rope.Transform.eulerAngles.z, scene.VineSeat.transform.eulerAngles.z, 2);
            // It turns with the rope either way.
            Rotatable turn = rope.GetComponent<Rotatable>(), tilt = scene.VineSeat.GetComponent<Rotatable>();
            float least = 0f;
            // For 60 frames the seat's global angle follows the rope's to 2 places; least falling
            // below -1 shows the rope also turned negative.
            for (int i = 0; i < 60; i++)
            {
                Host.Step();
                least = Mathf.Min(least, turn.GlobalDegrees);
                Assert.Equal(turn.GlobalDegrees, tilt.GlobalDegrees, 2);
            }
            Assert.True(least < -1f);
            // Put on another dock, it rides that one when it moves.
            var other = SceneKit.Make("Other", rope.Transform.parent, 3f, 0f);
            // A second dock sits at (3, 0) under the rope's parent, its curve ending at (1, 0);
            // after the seat's Dock is switched and UpdateDock runs, the seat is compared with
            // that curve's middle.
            var otherDock = other.Add<BezierDock>("m_BezierRenderer", other.Add<DravoVik.Bezier.BezierRenderer>("m_End", new Vector2(1f, 0f)));
            scene.VineSeat.GetComponent<BezierAnchor>().Dock = otherDock;
            otherDock.UpdateDock();
            Near(other.transform.TransformPoint(otherDock.GetBezierPoint(0.5f)), scene.VineSeat.transform.position);

            var hat = scene.Parrot.transform.Find("Hat");
            var head = scene.Parrot.transform.Find("Head").GetComponent<Rotatable>();
            // The hat's z angle matches the head's, and the feather's matches the tail tip's, to 1
            // place.
            Assert.Equal(head.Transform.rotation.eulerAngles.z, hat.rotation.eulerAngles.z, 1);
            var feather = scene.Parrot.transform.Find("Feather");
            Assert.Equal(scene.Parrot.transform.Find("Tail/Tip").rotation.eulerAngles.z, feather.rotation.eulerAngles.z, 1);
        }

        //
        // Eating, splats and poop
        //

        [Fact]
        public void AWatermelonLetGoOverTheMouthIsEatenSplatsAndComesOutAsPoop()
        {
            var scene = Open();
            var melon = Piece("Watermelon");
            Hold(melon, Mouth);
            Assert.True(melon.gameObject.activeInHierarchy);

            // Release over the mouth eats the melon at once: it turns inactive, the hippo enters
            // EatReaction, one Chomp is heard, and six drops are active, each green or red.
            TouchScript.Run("up 1");

            Assert.False(melon.gameObject.activeInHierarchy);
            Assert.Equal("EatReaction", State(scene.Hippo));
            Assert.Equal(1, Heard("Chomp"));
            var drops = Object.FindObjectsOfType<Raindrop>().Where(d => d.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(6, drops.Length);
            Assert.All(drops, d => Assert.Contains(d.Colorer.Color, new[] { new Color(0f, 1f, 0f, 1f), Color.red }));

            Host.Step(40);
            // Forty frames later, one Poop lies in the ground at y -3.5, within 1 unit of the
            // hippo in x, with a Plop; after sixty more frames no drop is active.
            var poop = scene.Ground.GetContents().OfType<Piece>().Single(p => p.name == "Poop");
            Assert.Equal(-3.5f, poop.Moveable.Position.y, 3);
            Assert.True(Mathf.Abs(poop.Moveable.Position.x - scene.Hippo.Moveable.Position.x) < 1f);
            Assert.Contains("audio: play Plop", Host.Reports);
            Host.Step(60);
            Assert.DoesNotContain(Object.FindObjectsOfType<Raindrop>(), d => d.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AToyLetGoOverTheMouthIsNotEaten()
        {
            var scene = Open();
            var toy = Piece("ToyElephant");
            Hold(toy, Mouth);
            // A toy released over the mouth falls into the ground socket, stays active and makes
            // no chomp.
            TouchScript.Run("up 1");
            Host.Step(60);

            Assert.True(toy.gameObject.activeInHierarchy);
            Assert.Same(scene.Ground, toy.Socketable.Socket);
            Assert.Equal(0, Heard("Chomp"));
        }

        [Fact]
        public void OnlyEverySecondUnmappedMealComesOutAsAPlainPoop()
        {
            var scene = Open();
            Hold(Piece("Tomato"), Mouth);
            TouchScript.Run("up 1");
            Host.Step(60);
            // The first meal, a tomato, gives no Plop.
            Assert.DoesNotContain("audio: play Plop", Host.Reports);

            // The stall's apple is food too: taken there, it is carried over while the view goes back.
            PanTo(7.5f);
            // The apple is taken from the stall slot with the view at 7.5 and held 1 unit above
            // its middle while the view pans back; released at the mouth, it gives the single Poop
            // and a Plop.
            var apple = (Piece)scene.StallSlot.GetFirstContent();
            Hold(apple, Centre(apple) + Vector2.up);
            PanTo(-13f);
            Host.Step(60);
            Touch("move 1", Mouth, 30);
            Host.Step(30);
            TouchScript.Run("up 1");
            Host.Step(60);
            Assert.Contains("audio: play Plop", Host.Reports);
            Assert.Single(scene.Ground.GetContents().OfType<Piece>(), p => p.name == "Poop");
        }

        [Fact]
        public void FoodDroppedOnTheSplatterSplatsAndAToyDoesNot()
        {
            var scene = Open();
            Vector2 spot = scene.Splatter.transform.position;
            // A toy dropped 0.1 above the spot gives no active drop within 5 frames.
            Hold(Piece("ToyElephant"), spot + 0.1f * Vector2.up);
            TouchScript.Run("up 1");
            Host.Step(5);
            Assert.DoesNotContain(Object.FindObjectsOfType<Raindrop>(), d => d.gameObject.activeInHierarchy);

            var tomato = Piece("Tomato");
            // A tomato dropped there disappears, and six red drops are active, each within 1 unit
            // of the spot.
            Hold(tomato, spot + 0.1f * Vector2.up);
            TouchScript.Run("up 1");
            Host.Step(5);
            Assert.False(tomato.gameObject.activeInHierarchy);
            var drops = Object.FindObjectsOfType<Raindrop>().Where(d => d.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(6, drops.Length);
            Assert.All(drops, d => Assert.Equal(Color.red, d.Colorer.Color));
            Assert.All(drops, d => Assert.True(Vector2.Distance(d.transform.position, spot) < 1f));
        }
    }
}
