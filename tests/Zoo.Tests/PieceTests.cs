using System;
using System.Linq;
using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Rigs.Behaviours;
using DravoVik.Rigs.Bird;
using DravoVik.Sockets;
using DravoVik.Stagings;
using Playset;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// The pieces' part at world x 7 to 19, seen from x 13: the inventory handing out and taking
    /// back pieces, the stall's refilling slot, the gumball machine's transforming tray, the
    /// staging, and how pieces react.
    /// </summary>
    public class PieceTests : SceneTest
    {
        readonly PlaysetScene m_Scene;

        /// <summary>The scene as it stands two thirds of a second after it opened, view at x 0.</summary>
        public PieceTests()
        {
            m_Scene = PlaysetScene.Open();
            Host.Step(40);
        }

        //
        // Piece supply
        //

        [Fact]
        public void TheInventoryHandsOutPiecesBySkuAndTakesStashedOnesBack()
        {
            Ready();
            // The apple the stall grew at start is taken; a banana, cloned from its stock, follows.
            TakeOut(Slotted());
            Host.Step(60);
            Piece banana = Slotted();
            Assert.Equal(Sku<Zoo.Banana>(), banana.SKU);
            Assert.Equal(1, m_Scene.Bananas.Supply);
            Assert.Contains(m_Scene.Bananas.GetComponentsInChildren<Piece>(true), p => p != banana);

            // The machine stashes the coin it swaps; the coin goes back to stock and out again.
            Piece coin = OnGround("Coin");
            Assert.Equal(2, m_Scene.Coins.Supply);
            Carry(coin, m_Scene.Tray);
            Host.Step(70);
            Assert.Equal(3, m_Scene.Coins.Supply);
            Assert.False(coin.gameObject.activeInHierarchy);
            Assert.Same(coin, PieceManager.Instance.GetPiece(Sku<Zoo.Coin>()));
            Assert.Equal(2, m_Scene.Coins.Supply);
        }

        //
        // Spawning socket
        //

        [Fact]
        public void TheStallRefillsInTurnWithATreatEveryThirdAndGrowsEachPieceIn()
        {
            Ready();
            var names = new[] { Slotted().name }.ToList();
            for (int i = 0; i < 4; i++)
            {
                TakeOut(Slotted());
                Assert.True(m_Scene.StallSlot.IsEmpty);
                while (m_Scene.StallSlot.IsEmpty) Host.Step();
                names.Add(Slotted().name);
                Assert.True(Vector2.Distance(m_Scene.StallSlot.Position, Slotted().Moveable.Position) < 0.01f);
                // Each piece grows in from nothing.
                Assert.True(m_Scene.StallSlot.Scale < 0.3f);
                Host.Step(25);
                Assert.Equal(1f, m_Scene.StallSlot.Scale, 1);
            }

            Assert.Equal(new[] { "Apple", "Banana", "Orange", "CottonCandy", "Apple" }, names);
            Assert.Equal(5, Host.Reports.Count(r => r == "audio: play Pop"));
            Assert.Equal(5, Host.Reports.Count(r => r == "particles: play Particle : Slot"));
        }

        [Fact]
        public void TheListsSkipWhatIsOutOfStockAndTryTheTreatAgainWhenItRanOut()
        {
            Ready();
            // Apple was spawned at start. Orange (a stock of one) and the single treat run out, so
            // later rounds skip them, and with nothing left the lists give nothing.
            var pieces = Enumerable.Range(0, 7).Select(_ => m_Scene.Stall.Spawn() as Piece).ToArray();
            Assert.Equal(new[] { "Banana", "Orange", "CottonCandy", "Apple", "Banana", "Apple", null }, pieces.Select(p => p?.name));

            // A treat stashed back is tried first, as the countdown still stands at zero.
            Assert.True(PieceManager.Instance.StashPiece(pieces[2]));
            Assert.True(PieceManager.Instance.StashPiece(pieces[1]));
            Assert.Equal("CottonCandy", (m_Scene.Stall.Spawn() as Piece).name);
            Assert.Equal("Orange", (m_Scene.Stall.Spawn() as Piece).name);
        }

        [Fact]
        public void InRandomModeTheListsNeverGiveTheSameFruitTwiceInARow()
        {
            Ready();
            m_Scene.Stall.Mode = PieceSpawnerLists.Modes.Random;
            string last = null;
            for (int i = 0; i < 12; i++)
            {
                var piece = (Piece)m_Scene.Stall.Spawn();
                Assert.True(PieceManager.Instance.StashPiece(piece));
                if (piece.name == "CottonCandy") continue;
                Assert.NotEqual(last, piece.name);
                last = piece.name;
            }
        }

        //
        // Transforming socket
        //

        [Fact]
        public void TheTrayBobsAndTurnsACoinIntoAGumballAfterItsDelay()
        {
            Ready();
            Piece coin = OnGround("Coin");
            float rest = m_Scene.Tray.Position.y;
            Carry(coin, m_Scene.Tray);
            Assert.Same(m_Scene.Tray, coin.Socketable.Socket);
            Assert.Contains("audio: play Clink", Host.Reports);
            // The coin's landing pushes the tray down on its spring.
            Assert.True(TrayHeights(20).Min() < rest - 0.02f);

            Host.Step(25);
            Assert.Same(coin, m_Scene.Tray.GetFirstContent());
            for (int i = 0; i < 20 && m_Scene.Tray.GetFirstContent() == (ISocketable)coin; i++) Host.Step();
            var gumball = (Piece)m_Scene.Tray.GetFirstContent();
            Assert.StartsWith("Gumball", gumball.name);
            Assert.Contains("audio: play Ding", Host.Reports);
            Assert.Contains("particles: play Particle : Tray", Host.Reports);
            Assert.DoesNotContain(Host.Reports, r => r.StartsWith("exception:"));

            // The gumball is put in from below, so the tray is pushed up, and settles back.
            Assert.True(TrayHeights(10).Max() > rest + 0.1f);
            Host.Step(100);
            Assert.Equal(rest, m_Scene.Tray.Position.y, 2);
        }

        [Fact]
        public void AHeldCupcakeTurnsOnlyOnceLetGoAndKeepsTheCrownOnIt()
        {
            Ready();
            var cupcake = (Piece)m_Scene.Pedestal.GetFirstContent();
            var crown = (Piece)cupcake.Socket.GetFirstContent();
            Assert.Equal("HatCrown", crown.name);
            Carry(cupcake, m_Scene.Tray);
            // The tray settles from the landing, within the delay, before the finger holds on.
            Host.Step(35);

            Touch("down 2", cupcake.Moveable.Position + new Vector2(0f, 0.2f));
            Host.Step(120);
            Assert.Same(cupcake, m_Scene.Tray.GetFirstContent());
            TouchScript.Run("up 2");
            Host.Step();

            var chocolate = (Piece)m_Scene.Tray.GetFirstContent();
            Assert.Equal("CupcakeChocolate", chocolate.name);
            Assert.Same(crown, chocolate.Socket.GetFirstContent());
            Assert.Equal(chocolate.Socket.Position.y, crown.Moveable.Position.y, 3);
        }

        [Fact]
        public void AnUnmappedPieceStaysAndAPieceTakenOutBeforeItsDelayIsNotSwapped()
        {
            Ready();
            Piece apple = Slotted();
            Carry(apple, m_Scene.Tray);
            Host.Step(70);
            Assert.Same(apple, m_Scene.Tray.GetFirstContent());
            Assert.DoesNotContain("audio: play Clink", Host.Reports);

            // A coin plucked out half way through its delay stays a coin.
            TakeOut(apple);
            Piece coin = OnGround("Coin");
            Carry(coin, m_Scene.Tray);
            Host.Step(20);
            TakeOut(coin);
            Host.Step(70);
            Assert.True(coin.gameObject.activeInHierarchy);
            Assert.Same(m_Scene.Ground, coin.Socketable.Socket);
            Assert.True(m_Scene.Tray.IsEmpty);
        }

        [Fact]
        public void ACupcakeLetGoInTheAirLandsAndItsTopGoesWhereItDoes()
        {
            PanTo(8f);
            var cupcake = (Piece)m_Scene.Pedestal.GetFirstContent();
            var crown = (Piece)cupcake.Socket.GetFirstContent();
            TakeOut(crown);
            Host.Step(60);

            // Let go in the air, it falls to the ground, never into its own top.
            Carry(cupcake, 6.2f, -1f);
            Host.Step(60);
            Assert.Same(m_Scene.Ground, cupcake.Socketable.Socket);

            // Its top went with it, past the stall: the crown let go beside it snaps in.
            Vector2 top = Local(cupcake.Socket);
            Carry(crown, top.x + 0.37f, top.y);
            Host.Step(5);
            Assert.Same(cupcake.Socket, crown.Socketable.Socket);
        }

        //
        // Staging
        //

        [Fact]
        public void TheStagingPlacesItsPiecesAndTheStagedParrotPullsAFaceAfterItsDelay()
        {
            // Stacked by the pedestal's snapper: the crown sits on the cupcake's top socket.
            var cupcake = (Piece)m_Scene.Pedestal.GetFirstContent();
            var crown = (Piece)cupcake.Socket.GetFirstContent();
            Assert.Equal(("CupcakeVanilla", "HatCrown"), (cupcake.name, crown.name));
            Assert.True(Vector2.Distance(cupcake.Socket.Position, crown.Moveable.Position) < 0.001f);
            // On the floor: the coin stands on it; plain attach: the hat hangs where it was staged.
            Assert.True(OnGround("Coin").Floorable.CurrentFloor == m_Scene.Floor);
            var hat = (Piece)m_Scene.Hook.GetFirstContent();
            Assert.Equal(new Vector3(0f, -0.3f, 0f), new Vector3(hat.transform.localPosition.x, hat.transform.localPosition.y, 0f));
            // The view was pushed from a unit left of the staging to it.
            Assert.Equal(0f, m_Scene.Pan.Moveable.Position.x, 1);

            // The parrot staged with a face reactor pulled a face a second after the start; presented
            // again, it does so again after its delay.
            Assert.Equal("FaceReaction", Brain());
            WaitIdle();
            m_Scene.Attacher.GetComponentInParent<Staging>().StartReactors();
            Host.Step(58);
            Assert.Equal("Idle", Brain());
            Host.Step(4);
            Assert.Equal("FaceReaction", Brain());
        }

        //
        // Reactions
        //

        [Fact]
        public void OnTheNestSpotTheParrotSplaysItsLegsRaisesItsTailPullsAFaceAndFlaps()
        {
            Ready();
            WaitIdle();
            Piece parrot = m_Scene.Crackers;
            Carry(parrot, m_Scene.Nest);
            Assert.Same(m_Scene.Nest, parrot.Socketable.Socket);
            Assert.Equal(new[] { -30f, 30f }, Legs().Select(l => l.RestAngle));
            Assert.Equal((-45f, 20f), (Tail().RestAngle, Tail().RotationLimit));
            Assert.Equal("FaceReaction", Brain());
            Assert.All(Wings(), w => Assert.Equal(1f, w.TargetAmount));
            Host.Step(40);
            Assert.All(Legs(), l => Assert.Equal(l.RestAngle, l.Rotatable.Degrees, 0));

            TakeOut(parrot);
            Assert.Equal(new[] { 0f, 0f }, Legs().Select(l => l.RestAngle));
            Assert.Equal((0f, 40f), (Tail().RestAngle, Tail().RotationLimit));
            Assert.All(Wings(), w => Assert.Equal(0f, w.TargetAmount));
        }

        [Fact]
        public void StandingLegsAreLockedAndTheTubLocksAndHidesTheLegsOfWhoSitsInIt()
        {
            Ready();
            Piece parrot = m_Scene.Crackers;
            Assert.All(Legs(), l => Assert.False(l.GetComponent<RotatingMotionReactor>().enabled));

            Touch("down 1", parrot.Moveable.Position + new Vector2(0f, 0.4f));
            Touch("move 1", parrot.Moveable.Position + new Vector2(0f, 2f), 10);
            Assert.All(Legs(), l => Assert.True(l.GetComponent<RotatingMotionReactor>().enabled && l.GetComponent<PartDriver>().enabled));
            TouchScript.Run("up 1");
            Host.Step(60);

            Carry(parrot, m_Scene.Tub);
            Assert.Same(m_Scene.Tub, parrot.Socketable.Socket);
            Assert.All(Legs(), l => Assert.False(l.GetComponent<RotatingMotionReactor>().enabled || l.GetComponent<MeshRenderer>().enabled));
            Assert.Equal(new[] { -30f, 30f }, Legs().Select(l => (float)Math.Round(l.Rotatable.Degrees)));
            TakeOut(parrot);
            Assert.All(Legs(), l => Assert.True(l.GetComponent<RotatingMotionReactor>().enabled && l.GetComponent<MeshRenderer>().enabled));
        }

        [Fact]
        public void ATapMakesTheParrotPullAFaceAndWhileItDoesItsHeadJumps()
        {
            Ready();
            WaitIdle();
            Vector2 point = m_Scene.Crackers.Moveable.Position + new Vector2(0f, 0.6f);
            Touch("tap", point);
            Assert.Equal("FaceReaction", Brain());
            Assert.Same(m_Scene.Ground, m_Scene.Crackers.Socketable.Socket);

            // The face is busy, so a tap after the cooldown jolts the head's squash instead.
            var squash = m_Scene.Crackers.transform.Find("Head").GetComponent<Scaleable>();
            Host.Step(25);
            Touch("tap", point);
            Assert.True(Enumerable.Range(0, 10).Max(_ => { Host.Step(); return Mathf.Abs(squash.ScaleDistance); }) > 0.1f);
            Assert.Equal("FaceReaction", Brain());
        }

        //
        // Springy parts
        //

        [Fact]
        public void TheParrotsPartsWobbleWhenItIsMovedOrRecoilsAndThenSettle()
        {
            Ready();
            Piece parrot = m_Scene.Crackers;
            var head = parrot.transform.Find("Head").GetComponent<Rotatable>();
            var squash = head.GetComponent<Scaleable>();
            var body = parrot.transform.Find("Body").GetComponent<Stretchable>();

            // Standing idle, it breathes: its body stretches a little, back and forth.
            WaitIdle();
            float[] breath = Enumerable.Range(0, 60).Select(_ => { Host.Step(); return body.StretchDistance; }).ToArray();
            Assert.True(breath.Min() < -0.002f && breath.Max() > 0.002f && breath.Max() < 0.01f, breath.Min() + " " + breath.Max());

            // Snapped into the tub three units away, it recoils and its head swings.
            m_Scene.Tub.Attach(parrot);
            float swing = Enumerable.Range(0, 20).Max(_ => { Host.Step(); return Mathf.Abs(head.Degrees); });
            Assert.True(swing > 3f, "head swing " + swing);

            // Swung about by a finger, the head, the head's squash and the body's stretch all move.
            Touch("down 1", parrot.Moveable.Position + new Vector2(0f, 0.4f));
            float[] moved = new float[3];
            foreach (var to in new[] { new Vector2(-1f, 2f), new Vector2(1f, -1f), new Vector2(0f, 1f) })
            {
                Touch("move 1", parrot.Moveable.Position + to, 6);
                moved[0] = Mathf.Max(moved[0], Mathf.Abs(head.Degrees));
                moved[1] = Mathf.Max(moved[1], Mathf.Abs(squash.ScaleDistance));
                moved[2] = Mathf.Max(moved[2], Mathf.Abs(body.StretchDistance));
            }
            Assert.True(moved[0] > 3f && moved[1] > 0.01f && moved[2] > 0.01f, string.Join(" ", moved));

            // Let go above the ground, it lands and the parts settle, breathing gently; the head
            // comes to rest where it looks.
            TouchScript.Run("up 1");
            Host.Step(90);
            Assert.InRange(head.Degrees - head.GetComponent<RotationSpring>().RestAngle, -1f, 1f);
            Assert.InRange(body.StretchDistance, -0.01f, 0.01f);
        }

        //
        // Helpers
        //

        /// <summary>Moves the view to x 13, a second after the scene opened: the stall has grown its first piece.</summary>
        void Ready()
        {
            PanTo(13f);
            Host.Step(19);
        }

        static string Sku<T>() => typeof(T).AssemblyQualifiedName;

        RotationSpring[] Legs() => m_Scene.Crackers.transform.Find("Legs").GetComponentsInChildren<RotationSpring>();

        RotationSpring Tail() => m_Scene.Crackers.transform.Find("Tail").GetComponent<RotationSpring>();

        BirdWingFlapper[] Wings() => m_Scene.Crackers.GetComponentsInChildren<BirdWingFlapper>();

        string Brain() => ((Component)m_Scene.Crackers.GetComponentInChildren<RigBehaviourDriver>().Behaviour).name;

        void WaitIdle()
        {
            for (int i = 0; i < 200 && Brain() != "Idle"; i++) Host.Step();
        }

        Piece Slotted() => (Piece)m_Scene.StallSlot.GetFirstContent();

        float[] TrayHeights(int frames) => Enumerable.Range(0, frames).Select(_ => { Host.Step(); return m_Scene.Tray.Position.y; }).ToArray();

        Piece OnGround(string name) => m_Scene.Ground.GetContents().OfType<Piece>().First(p => p.name == name);

        /// <summary>Carries the piece up and away, then lets go.</summary>
        void TakeOut(Piece piece)
        {
            Carry(piece, Local(piece).x + 1f, Local(piece).y + 2.5f);
        }
    }
}
