/*
 * Tests app-level wiring after ZooApp.Start: opening the zoo pack, the home button's return to the
 * hub and its dependence on the project navigator, and the pack's own layer table in
 * Zoo.LayerMask.
 */
using CalterelNavigation;
using Playset;
using TalsaVio.Depth;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    public class AppTests : SceneTest
    {
        [Fact]
        public void OpeningThePackPausesLayersUntilTheMainSceneIsInAndWiresHome()
        {
            ZooApp.Start();
            ZooApp.OpenZoo();

            Assert.Contains("host: layer registration paused while the main scene comes in", Host.Reports);
            Assert.False(Layer.IsLayerRegistrationDisabled);
            var background = GameObject.FindObjectOfType<MainSceneController>().transform.Find("Layers/Background").GetComponent<Layer>();
            Assert.Equal(1, background.Rank);
            Assert.NotNull(GameObject.FindObjectOfType<HomeButton>().Action);
        }

        [Fact]
        public void TappingHomeGoesBackToTheHubOnceAndDeactivatesThePack()
        {
            ZooApp.Start();
            ZooApp.OpenZoo();

            // The home tap disables layer registration while the transition runs; ZooApp.Settle
            // lets the transition finish, leaving the Hub as the only scene.
            TouchScript.Run("tap 51 707");
            Assert.True(Layer.IsLayerRegistrationDisabled);
            // A second tap while the transition runs is ignored.
            Host.Step(5);
            TouchScript.Run("tap 51 707");
            ZooApp.Settle();

            Assert.Equal("Hub", Assert.Single(GameObject.FindObjectsOfType<SceneController>()).name);
            Assert.False(Layer.IsLayerRegistrationDisabled);
        }

        [Fact]
        public void WithoutAProjectNavigatorTheHomeTapDoesNothing()
        {
            ZooApp.Start();
            ZooApp.OpenZoo();
            // With the navigator destroyed, the tap leaves the main scene in place.
            Object.DestroyImmediate(ZooApp.Navigator);

            TouchScript.Run("tap 51 707");
            ZooApp.Settle();

            Assert.NotNull(GameObject.FindObjectOfType<MainSceneController>());
        }

        [Fact]
        public void PackLayerMaskAnswersFromThePackTable()
        {
            ZooApp.Start();

            // GetMask sets bit n for layer n. Pieces is layer 2 (4) and Foreground layer 3 (8),
            // giving 12. An unknown name gives -1 from NameToLayer and adds nothing to a mask, so
            // Clouds with Pieces gives 4.
            Assert.Equal(2, Zoo.LayerMask.NameToLayer("Pieces"));
            Assert.Equal("Background", Zoo.LayerMask.LayerToName(1));
            Assert.Equal(12, Zoo.LayerMask.GetMask("Pieces", "Foreground"));
            Assert.Equal(-1, Zoo.LayerMask.NameToLayer("Clouds"));
            Assert.Equal(4, Zoo.LayerMask.GetMask("Clouds", "Pieces"));
        }
    }
}
