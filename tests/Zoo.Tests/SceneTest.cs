using System;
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
    }
}
