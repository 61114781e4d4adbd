using System.Globalization;
using CalterelNavigation;
using TalsaVio.Depth;
using TalsaVio.Project;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The app around the pack, as the engine's scene loader and the app shell would run it: the
    /// navigators, the hub, the Zoo content pack (its ContentInfo resource) and its main scene.
    /// </summary>
    public static class ZooApp
    {
        public static readonly string[] LayerNames = { "Default", "Background", "Pieces", "Foreground" };

        public static ProjectNavigator Navigator { get; private set; }
        public static Zoo.ContentInfo Content { get; private set; }

        /// <summary>Launch: crash reporting, the navigators, the pack's resource, then the hub.</summary>
        public static void Start()
        {
            GalviBex.MixpanelCrashReporter.Initialize();
            var navigation = SceneKit.Make("Navigation");
            navigation.Add<SceneNavigator>();
            Navigator = navigation.Add<ProjectNavigator>();
            Navigator.ProjectScene = BuildHub;
            SceneKit.Activate(navigation.transform);

            Content = ScriptableObject.CreateInstance<Zoo.ContentInfo>();
            Content.name = "ZooContentInfo";
            SceneKit.Set(Content.TagManager, "m_Layers", LayerNames);
            Resources.Register("Zoo/ContentInfo", Content);

            SceneNavigator.Instance.NavigateToScene(BuildHub);
            Settle();
        }

        /// <summary>The hub activates the Zoo pack and brings in its main scene.</summary>
        public static void OpenZoo()
        {
            Navigator.NavigateToContent(Content, BuildMainScene);
            Report("layer registration " + (Layer.IsLayerRegistrationDisabled ? "paused" : "on") + " while the main scene comes in");
            Settle();
            Report("layer registration " + (Layer.IsLayerRegistrationDisabled ? "paused" : "on") + " once it is in");
            foreach (var layer in Object.FindObjectsOfType<Layer>())
                Report(string.Format(CultureInfo.InvariantCulture, "layer {0} rank {1} z {2:0.00}", layer.name, layer.Rank, layer.transform.position.z));
            Report(string.Format("pack layers: NameToLayer(Pieces) {0}, LayerToName(1) {1}, GetMask(Pieces, Foreground) {2}, NameToLayer(Clouds) {3}, GetMask(Clouds) {4}",
                Zoo.LayerMask.NameToLayer("Pieces"), Zoo.LayerMask.LayerToName(1), Zoo.LayerMask.GetMask("Pieces", "Foreground"),
                Zoo.LayerMask.NameToLayer("Clouds"), Zoo.LayerMask.GetMask("Clouds")));
        }

        /// <summary>Runs frames until the scene navigator has finished its transition, and one more.</summary>
        public static void Settle()
        {
            do Host.Step(); while (SceneNavigator.Instance.IsBusy);
            Host.Step();
        }

        public static void Report(string line)
        {
            Host.Report("host: " + line);
        }

        static SceneController BuildHub()
        {
            var hub = SceneKit.Make("Hub");
            var controller = hub.Add<SceneController>();
            return SceneKit.Activate(controller);
        }

        /// <summary>The pack's main scene: its layer tree, a camera and the home button.</summary>
        static SceneController BuildMainScene()
        {
            var root = SceneKit.Make("ZooMain");
            var controller = root.Add<Zoo.MainSceneController>();
            BuildCamera(root.transform);
            var layers = SceneKit.Make("Layers", root.transform);
            layers.Add<Layer>();
            SceneKit.Make("Background", layers.transform).Add<Layer>();
            SceneKit.Make("Animals", layers.transform).Add<Layer>();
            var helper = root.Add<LayerRootHelper>();
            helper.Reset();
            BuildHomeButton(root.transform);
            return SceneKit.Activate(controller);
        }

        public static Camera BuildCamera(Transform parent)
        {
            var go = SceneKit.Make("Camera", parent);
            go.transform.position = new Vector3(0f, 0f, -10f);
            var camera = go.Add<Camera>();
            camera.orthographicSize = 5f;
            return camera;
        }

        /// <summary>The home button sits in the top left corner of the screen.</summary>
        public static HomeButton BuildHomeButton(Transform parent)
        {
            var go = SceneKit.Make("HomeButton", parent, -6f, 4.2f);
            go.Box(1f, 1f);
            return go.Add<HomeButton>();
        }
    }
}
