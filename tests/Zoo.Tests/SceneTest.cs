using System;
using System.Globalization;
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

        public void Dispose()
        {
            Host.Reset();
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
