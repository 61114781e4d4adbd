using System;
using System.Globalization;
using DravoVik.Pieces;
using PelneTra;
using Playset;
using TalsaVio.Depth;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zoo.Tests
{
    /// <summary>
    /// Each test starts from an empty world: the stand-in engine and the statics the game keeps.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Host.Output = null;
            Host.Reset();
            Layer.IsLayerRegistrationDisabled = false;
            GalviBex.Facade.Reset();
        }

        /// <summary>A run that logged an exception fails, though the engine went on after it.</summary>
        public void Dispose()
        {
            var exceptions = Host.Reports.FindAll(line => line.StartsWith("exception:"));
            Host.Reset();
            Assert.Empty(exceptions);
        }

        protected static bool Reported(string line)
        {
            return Host.Reports.Contains(line);
        }

        /// <summary>A touch-script command at a world point, seen through the camera ("move 1" takes frames).</summary>
        protected static void Touch(string command, Vector2 world, int frames = 1)
        {
            Vector2 screen = PlaysetScene.Current.ScreenOf(world);
            TouchScript.Run(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", command, screen.x, screen.y, frames));
        }

        /// <summary>A touch-script command at a point of the world layer (the pan's content).</summary>
        protected static void Touch(string command, float x, float y, int frames = 1)
        {
            Touch(command, At(x, y), frames);
        }

        protected static void Touch(string command)
        {
            TouchScript.Run(command);
        }

        /// <summary>Where a point of the world layer is now.</summary>
        protected static Vector2 At(float x, float y)
        {
            return PlaysetScene.Current.World.TransformPoint(new Vector3(x, y, 0f));
        }

        /// <summary>Where a part is in the world layer.</summary>
        protected static Vector2 Local(Component part)
        {
            return PlaysetScene.Current.World.InverseTransformPoint(part.transform.position);
        }

        /// <summary>Moves the view to world-layer x at once and runs a frame.</summary>
        protected static void PanTo(float x)
        {
            PlaysetScene.Current.PanTo(x);
            Host.Step();
        }

        /// <summary>
        /// Takes a piece by its body, carries it to a point of the world layer, holds it still and
        /// lets it go there; the finger aims anew each step, as the view follows a piece held near
        /// its edge.
        /// </summary>
        protected static void Carry(Piece piece, float x, float y)
        {
            Vector2 from = Local(piece) + new Vector2(0f, 0.2f), to = new Vector2(x, y + 0.2f);
            Touch("down 1", from.x, from.y);
            for (int i = 1; i <= 10; i++)
            {
                Vector2 point = Vector2.Lerp(from, to, Mathf.Min(1f, i / 6f));
                Touch("move 1", point.x, point.y, 3);
            }
            Touch("up 1");
        }

        protected static void Carry(Piece piece, Component target)
        {
            Carry(piece, Local(target).x, Local(target).y);
        }

        // Fingers on small trees built without the scene; the camera sits at the origin, so world
        // (x, y) is screen (512 + 76.8 x, 384 + 76.8 y).
        protected static Vector2 Px(float x, float y) => new Vector2(512f + 76.8f * x, 384f + 76.8f * y);
        protected static void Down(int finger, float x, float y) { TouchDispatcher.Instance.Began(finger, Px(x, y)); Host.Step(); }
        protected static void Move(int finger, float x, float y) { TouchDispatcher.Instance.Moved(finger, Px(x, y)); Host.Step(); }
        protected static void Up(int finger) { TouchDispatcher.Instance.Ended(finger); Host.Step(); }

        protected static void Near(Vector2 expected, Vector2 actual, float tolerance = 1e-3f)
        {
            Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
        }
    }
}
