using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SolsaRel.AssetBundles
{
    /// <summary>
    /// A reference-counted load of one asset bundle from the streaming assets folder, shared by
    /// bundle name. Creating the reference starts the load as a coroutine on AssetBundleLoader;
    /// the last Release unloads the bundle and drops the reference.
    /// </summary>
    public class AssetBundleReference
    {
        static private readonly Dictionary<string, AssetBundleReference> _References = new Dictionary<string, AssetBundleReference>();

        static public AssetBundleReference FindOrCreateReference(string assetBundleName)
        {
            AssetBundleReference reference;
            if (!_References.TryGetValue(assetBundleName, out reference))
            {
                // While quitting there is no loader to run the load: no reference, an empty request.
                if (!AssetBundleLoader.Instance) return null;
                reference = new AssetBundleReference(assetBundleName);
                _References.Add(assetBundleName, reference);
            }
            return reference;
        }

        private readonly string assetBundleName;
        private AssetBundleCreateRequest request;
        private bool isLoading = true;
        private int retainCount;

        private AssetBundleReference(string assetBundleName)
        {
            this.assetBundleName = assetBundleName;
            AssetBundleLoader.Instance.StartCoroutine(this.Load());
        }

        public AssetBundle assetBundle { get; private set; }

        public string error { get; private set; }

        public bool keepWaiting
        {
            get { return this.isLoading; }
        }

        public float progress
        {
            get { return this.request != null ? this.request.progress : 0f; }
        }

        public void Retain()
        {
            this.retainCount++;
        }

        public void Release()
        {
            this.retainCount--;
            if (this.retainCount == 0)
            {
                if (this.assetBundle)
                {
                    this.assetBundle.Unload(false);
                }
                _References.Remove(this.assetBundleName);
            }
        }

        private IEnumerator Load()
        {
            this.request = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, this.assetBundleName));
            yield return this.request;

            this.assetBundle = this.request.assetBundle;
            if (!this.assetBundle)
            {
                this.error = string.Format("Failed to load asset bundle '{0}'", this.assetBundleName);
            }
            else if (this.retainCount == 0)
            {
                // Released while loading: the bundle that arrives now is no longer wanted.
                this.assetBundle.Unload(false);
            }
            this.isLoading = false;
        }
    }
}
