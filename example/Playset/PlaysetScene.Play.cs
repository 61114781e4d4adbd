using DravoVik.Core;
using DravoVik.Pieces;
using DravoVik.Rigs;
using DravoVik.Sockets;
using DravoVik.Toggles;
using TalsaVio.Depth;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// Play in the start view (world x -6 to 6): beside the staged giraffe stand a tree with a pear
    /// to pluck from its branch (its leaves keep a pear from going back), a flower that opens at a touch, a stool whose seat takes a piece
    /// (its cushion changes, and the snap's push spins its pinwheel, which changes colour as it
    /// turns past each 45 degrees) and a crate with a toy sloth that comes out at once when grabbed.
    /// Hills far behind and grass in front show the parallax as the view pans. The camera draws a
    /// hint on each free snapping socket on screen.
    /// </summary>
    public partial class PlaysetScene
    {
        public Socket Branch, Seat, Crate;
        public Piece Pear, Sloth;
        public Toggle Blossom, Cushion, Petals;
        public Rotatable Pinwheel;

        partial void BuildPlay()
        {
            Pear = MakePiece("Pear", typeof(Zoo.Pear), 0.5f, 0.6f, 0.5f);
            Stock(Pear, 1);
            Sloth = MakePiece("Sloth", typeof(Zoo.ToySloth), 0.6f, 0.8f, 1f);
            Stock(Sloth, 1);

            // The pear comes off the branch only when pulled a unit downward.
            var tree = SceneKit.Make("Tree", World, -5f, -3.5f);
            var branch = SceneKit.Make("Branch", tree.transform, 0f, 4f);
            Branch = branch.Add<Socket>();
            branch.Add<SocketSnapper>("m_Socket", Branch, "m_AnchorType", typeof(FootAnchor));
            branch.Add<SocketProximityPoint>("m_Socket", Branch);
            branch.Add<DetachOnPluck>("m_Socket", Branch, "m_IsDirectional", true, "m_Direction", -90f, "m_Distance", 1f);
            Stage(typeof(Zoo.Pear), Branch, -5f, 0.5f);
            // The leaves in front of the branch keep a pear let go there from snapping back.
            var leaves = SceneKit.Make("Leaves", tree.transform, 0f, 4f);
            leaves.Add<Layer>();
            leaves.Box(1.5f, 1f);
            leaves.Add<SocketBlocker>();

            var flower = SceneKit.Make("Flower", World, -4f, -3.5f);
            flower.Box(0.6f, 0.8f, 0f, 0.4f);
            flower.Add<PassiveTouchSensor>();
            Blossom = Variants(flower.transform, "Closed", "Open");
            flower.Add<ToggleOnPassiveTouch>("m_Toggle", Blossom);

            // The seat's snap gives the pinwheel a spin, which the stool's rig steps each frame.
            var stool = SceneKit.Make("Stool", World, 2f, -3.5f);
            stool.Add<RigDriver>();
            Seat = MakeSocket("Seat", stool.transform, 0f, 0.8f, typeof(ButtAnchor));
            Cushion = Variants(Seat.transform, "Plain", "Dotted");
            stool.Add<ToggleOnAttach>("m_Toggle", Cushion, "m_Socket", Seat);
            var pinwheel = SceneKit.Make("Pinwheel", stool.transform, 0.5f, 2f);
            Pinwheel = pinwheel.Add<Rotatable>("m_LocalRadialVector", Vector2.right, "m_Mass", 10f);
            var spring = pinwheel.Add<RotationSpring>("m_Rotatable", Pinwheel, "m_Damping", 0.1f);
            pinwheel.Add<PartDriver>("m_RotationSpring", spring);
            // The petals sit at the tip of the pinwheel's arm, so their position shows its turn.
            Petals = Variants(pinwheel.transform, "Red", "Yellow", "Blue");
            Petals.transform.localPosition = Vector3.right;
            pinwheel.Add<ToggleWithRotation>("m_Toggle", Petals, "m_Rotatable", Pinwheel, "m_RotationInterval", 45f);
            var force = stool.Add<SnappingForce>("m_ForceClamp", 2f);
            stool.Add<SnappingForceRouter>("m_SnappingForce", force, "m_Target", spring);

            var crate = SceneKit.Make("Crate", World, 4.5f, -3.5f);
            Crate = MakeSocket("Top", crate.transform, 0f, 1f, typeof(FootAnchor));
            SceneKit.Set(Crate.GetComponent<DetachOnGrab>(), "m_Mode", "Immediate");
            Stage(typeof(Zoo.ToySloth), Crate, 4.5f, -2.5f);

            SceneKit.Make("Hills", Far, 0f, 1f);
            SceneKit.Make("Grass", Near, 0f, -4.5f);

            Camera.gameObject.Add<SnappingSocketHintRenderer>("m_Material", new Material { name = "SocketHint" },
                "m_Mesh", new Mesh { name = "SocketHint" }, "m_SnappingPieceAcceptor", Acceptor);
        }

        /// <summary>A toggle whose children are the named variants; the first shows at start.</summary>
        static Toggle Variants(Transform parent, params string[] names)
        {
            var go = SceneKit.Make("Variants", parent);
            foreach (var name in names) SceneKit.Make(name, go.transform);
            return go.Add<Toggle>();
        }
    }
}
