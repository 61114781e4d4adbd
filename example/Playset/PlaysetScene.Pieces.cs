using System;
using DravoVik.Core;
using DravoVik.Effects;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Sockets;
using DravoVik.Spots;
using DravoVik.Stagings;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The pieces' part of the playset, at world x 7 to 19: a food stall whose slot refills from
    /// its lists (a treat after every third piece), a gumball machine whose springy tray turns a coin
    /// into a gumball and a vanilla cupcake into a chocolate one, a pedestal, a hook, a bathtub
    /// that hides the legs of who sits in it, a nest spot, and Crackers the parrot, who reacts to
    /// them; the pieces are staged among them at start.
    /// </summary>
    public partial class PlaysetScene
    {
        public PieceSpawnerLists Stall;
        public Socket StallSlot, Tray, Pedestal, Hook, Tub, Nest;
        public PieceInventoryEntry Bananas, Coins;
        public Piece Crackers;

        partial void BuildPieces()
        {
            Bananas = Stock(Food("Banana", typeof(Zoo.Banana), new Color(1f, 1f, 0f, 1f)), 2);
            Stock(Food("Orange", typeof(Zoo.Orange), new Color(1f, 0.5f, 0f, 1f)), 1);
            MakePiece("CottonCandy", typeof(Zoo.CottonCandy), 0.5f, 0.8f, 0.2f).transform.SetParent(Inventory.Find("Singles"), false);
            Coins = Stock(MakePiece("Coin", typeof(Zoo.Coin), 0.4f, 0.4f, 0.2f), 3);
            foreach (var gumball in new[] { typeof(Zoo.GumballBlue), typeof(Zoo.GumballRed), typeof(Zoo.GumballYellow) })
                Stock(MakePiece(gumball.Name, gumball, 0.4f, 0.4f, 0.2f), 3);
            Stock(Stackable("CupcakeVanilla", typeof(Zoo.CupcakeVanilla), 0.7f, 0.9f), 1);
            Stock(Stackable("CupcakeChocolate", typeof(Zoo.CupcakeChocolate), 0.7f, 0.9f), 1);
            Stock(MakePiece("HatCrown", typeof(Zoo.HatCrown), 0.5f, 0.4f, 0.1f), 1);
            Stock(MakePiece("HatPith", typeof(Zoo.HatPith), 0.6f, 0.4f, 0.1f), 1);
            Stock(Crackers = BuildParrot(0.9f, 1.2f), 1);

            BuildStall(7.5f);
            BuildMachine(12f);

            Pedestal = MakeSocket("Pedestal", World, 9.5f, -2.5f, typeof(FootAnchor));
            var hook = SceneKit.Make("Hook", World, 13.5f, 0.5f);
            Hook = hook.Add<Socket>();
            hook.Add<DetachOnGrab>("m_Socket", Hook);
            Tub = MakeSocket("Tub", World, 15f, -3f, typeof(ButtAnchor));
            Tub.gameObject.Add<LockAttachedLegs>("m_Socket", Tub, "m_HideLegsToo", true);
            var nest = SceneKit.Make("Nest", World, 16.5f, -3.5f);
            nest.Add<Spot>("m_NotifyAttachedDetached", true);
            Nest = MakeSocket("Seat", nest.transform, 0f, 0.8f, typeof(ButtAnchor));

            Stage(typeof(Zoo.CupcakeVanilla), Pedestal, 9.5f, -2.5f);
            Stage(typeof(Zoo.HatCrown), Pedestal, 9.5f, -2.5f);
            Stage(typeof(Zoo.Coin), Ground, 10.5f, -3.5f);
            Stage(typeof(Zoo.HatPith), Hook, 13.5f, 0.2f);
            Stage(typeof(Zoo.CrackersParrot), Ground, 18f, -3.5f).gameObject.Add<StagedPieceFaceReactor>("m_Delay", 1f);
        }

        /// <summary>
        /// Crackers the parrot: a character with wings, two springy legs that splay when it sits
        /// on its butt and lock while it stands, a tail that rises while it sits, a recoil when it
        /// snaps into a socket, and a face reaction and flapping when it is put on a spot.
        /// </summary>
        Piece BuildParrot(float width, float height)
        {
            var parrot = MakeCharacter("Crackers", typeof(Zoo.CrackersParrot), width, height, 1f);
            var wings = AddWings(parrot, width, height);

            var legs = SceneKit.Make("Legs", parrot.transform, 0f, 0.3f);
            foreach (var side in new[] { -1f, 1f })
                Limb(side < 0 ? "LegL" : "LegR", legs.transform, side * 0.2f * width, 0f, new Vector2(0f, -0.3f)).gameObject.Add<MeshRenderer>();
            legs.Add<TiltSittingLegs>("m_TiltAngle", 30f);
            legs.Add<LockStandingLegs>();
            var tail = Limb("Tail", parrot.transform, -0.4f * width, 0.4f, new Vector2(-0.3f, -0.4f));
            tail.gameObject.Add<RaiseSittingTail>("m_RaiseAngle", -45f, "m_RangeScale", 0.5f);
            parrot.gameObject.Add<RecoilOnAttach>();

            var router = SceneKit.Make("SpotRouter", parrot.transform).Add<SpotMessageRouter>();
            var face = router.gameObject.Add<FaceReactionOnAttach>("m_TriggerRigReaction", parrot.GetComponent<TriggerRigReaction>());
            var flap = router.gameObject.Add<FlapWhileAttached>("m_Flappers", wings);
            Routing(router, typeof(AttachedMessage), face);
            Routing(router, typeof(AttachedMessage), flap);
            Routing(router, typeof(DetachedMessage), flap);
            SceneKit.Set(parrot, "m_SpotMessageRouter", router);
            return parrot;
        }

        /// <summary>A springy limb turning about its pivot, swung by the body's motion; its Tip marks its end.</summary>
        static RotationSpring Limb(string name, Transform parent, float x, float y, Vector2 arm)
        {
            var limb = SceneKit.Make(name, parent, x, y);
            limb.Add<Rotatable>("m_LocalRadialVector", arm, "m_Mass", 0.5f);
            var spring = limb.Add<RotationSpring>("m_Stiffness", 0.3f, "m_Damping", 0.2f, "m_RotationLimit", 40f);
            limb.Add<RotatingMotionReactor>();
            limb.Add<PartDriver>();
            SceneKit.Make("Tip", limb.transform, arm.x, arm.y);
            return spring;
        }

        static void Routing(SpotMessageRouter router, Type message, MonoBehaviour receiver)
        {
            SceneKit.Make(message.Name, router.transform).Add<SpotMessageRouting>("m_SpotType", typeof(Spot), "m_MessageType", message, "m_Receiver", receiver);
        }

        /// <summary>
        /// A piece with a socket on its top, where another piece sits. It is taller than the
        /// snapping distance (0.8), or, let go, it snaps into its own top.
        /// </summary>
        Piece Stackable(string name, Type sku, float width, float height)
        {
            var piece = MakePiece(name, sku, width, height, 0.5f);
            SceneKit.Set(piece, "m_Socket", MakeSocket("Top", piece.transform, 0f, height, typeof(ButtAnchor)));
            return piece;
        }

        /// <summary>
        /// A food stall: its slot refills a second after its piece is taken, from the regular list
        /// (fruit, food for the characters) in turn and from the treats after every third piece, growing the new piece in with a pop.
        /// </summary>
        void BuildStall(float x)
        {
            var stall = SceneKit.Make("Stall", World, x, -3.5f);
            var regular = stall.Add<ListPieceSpawner>("m_SKUList", SkuList("Fruit", stall.transform, typeof(Zoo.Apple), typeof(Zoo.Banana), typeof(Zoo.Orange)));
            var special = SceneKit.Make("Treats", stall.transform).Add<ListPieceSpawner>("m_SKUList",
                SkuList("TreatList", stall.transform, typeof(Zoo.CottonCandy)));
            Stall = stall.Add<PieceSpawnerLists>("Mode", PieceSpawnerLists.Modes.Cycle, "m_RegularSpawner", regular,
                "m_SpecialSpawner", special, "m_SpecialRarity", 3);
            stall.Add<PieceSpawnerDriver>();

            StallSlot = MakeSocket("Slot", stall.transform, 0f, 1.5f, typeof(ButtAnchor));
            StallSlot.gameObject.Add<SocketScaleSpring>("m_Socket", StallSlot, "m_Stiffness", 0.2f, "m_Damping", 0.3f);
            StallSlot.gameObject.Add<PieceSpawner>("m_SpawnDelay", 1f, "m_Audio", Sound("Pop"),
                "m_Particles", StallSlot.gameObject.Add<ParallaxParticles>("m_ParticleSystem", Particles("Sparkle")));
        }

        /// <summary>
        /// A gumball machine: its tray hangs on a spring and bobs when a piece lands; a piece that
        /// has sat in it for a second, not held, is swapped for its mapped piece, which takes over
        /// whatever sat on it.
        /// </summary>
        void BuildMachine(float x)
        {
            var machine = SceneKit.Make("Machine", World, x, -3.5f);
            var map = SceneKit.Make("Map", machine.transform).Add<PieceSKUMap>();
            SceneKit.Make("Coin", map.transform).Add<PieceSKUMapping>("m_InputSKU", typeof(Zoo.Coin), "m_HasMultipleOutput", true,
                "m_OutputList", SkuList("Gumballs", map.transform, typeof(Zoo.GumballBlue), typeof(Zoo.GumballRed), typeof(Zoo.GumballYellow)));
            SceneKit.Make("Cupcake", map.transform).Add<PieceSKUMapping>("m_InputSKU", typeof(Zoo.CupcakeVanilla), "m_OutputSKU", typeof(Zoo.CupcakeChocolate));

            var tray = SceneKit.Make("Tray", machine.transform, 0f, 1f);
            Tray = tray.Add<Socket>();
            tray.Add<Moveable>();
            tray.Add<SocketSnapper>("m_Socket", Tray, "m_AnchorType", typeof(ButtAnchor));
            tray.Add<SocketProximityPoint>("m_Socket", Tray);
            tray.Add<DetachOnPluck>("m_Socket", Tray, "m_Distance", 0.3f);
            machine.Add<SnappingForce>("m_ForceClamp", 2f);
            machine.Add<MapPieceSpawnerDriver>("m_Mass", 2f, "m_SpringStiffness", 0.3f, "m_SpringDamping", 0.15f, "m_Delay", 1f,
                "m_Particles", tray.Add<ParallaxParticles>("m_ParticleSystem", Particles("Puff")),
                "m_InputAudio", Sound("Clink"), "m_OutputAudio", Sound("Ding"));
        }

        /// <summary>A SKU list: one SKU object a child, in order.</summary>
        public static PieceSKUList SkuList(string name, Transform parent, params Type[] skus)
        {
            var list = SceneKit.Make(name, parent).Add<PieceSKUList>();
            foreach (var sku in skus) SceneKit.Make(sku.Name, list.transform).Add<SerializedPieceSKU>("m_SKU", sku);
            return list;
        }
    }
}
