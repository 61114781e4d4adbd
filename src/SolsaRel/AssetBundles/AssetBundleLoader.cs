using UnityEngine;
using UnityEngine.SceneManagement;

namespace SolsaRel.AssetBundles
{
    /// <summary>
    /// This is a simple MonoBehaviour that is responsible for the life cycle of the AssetBundles.
    ///
    /// Calling LoadAsync() creates a {AssetBundleLoaderRequest}
    /// Then Retains a reference on that AssetBundle that will be released on dispose.
    ///
    /// Useful to
    /// - Handle Coroutine or Async Loading of the AssetBundle
    /// - Automatically unload an AssetBundle when all instances are dereferenced
    ///
    /// Does NOT handle loading dependencies
    /// </summary>
    public class AssetBundleLoader : MonoBehaviour
    {
        static private AssetBundleLoader _Instance = null;
        /// <summary>
        /// Set on quit so Instance stops creating a new GameObject during teardown and returns null
        /// then.
        /// </summary>
        static private bool _IsQuitting = false;

        static public AssetBundleLoader Instance
        {
            get
            {
                // Unity's bool overload treats a destroyed instance as missing, so it is
                // recreated.
                if (!_Instance && !_IsQuitting)
                {
                    _Instance = new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
                    // Keeps the loader alive across scene loads.
                    DontDestroyOnLoad(_Instance);
                }
                return _Instance;
            }
        }

        private void OnApplicationQuit()
        {
            _IsQuitting = true;
        }

        /// <summary>
        /// A new request for the named bundle; requests for the same bundle share one reference.
        /// </summary>
        static public AssetBundleLoaderRequest LoadAsync(string assetBundleName)
        {
            return new AssetBundleLoaderRequest(assetBundleName);
        }
    }
}
