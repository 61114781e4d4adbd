/*
 * Wraps a shared asset bundle reference as a yieldable, disposable request. The constructor finds
 * or creates the reference for a bundle name and retains it. Each property forwards to that
 * reference and falls back to null, false or 0 when there is none. Dispose releases the retain
 * once and clears the field, so repeat calls do nothing.
 */
using System;
using UnityEngine;

namespace SolsaRel.AssetBundles
{
    public class AssetBundleLoaderRequest : CustomYieldInstruction, IDisposable
    {
        private AssetBundleReference assetBundleReference;

        public AssetBundleLoaderRequest(string assetBundleName)
        {
            var reference = AssetBundleReference.FindOrCreateReference(assetBundleName);

            if (reference != null)
            {
                this.assetBundleReference = reference;
                this.assetBundleReference.Retain();
            }
        }

        public AssetBundle assetBundle
        {
            get { return this.assetBundleReference != null ? this.assetBundleReference.assetBundle : null; }
        }

        public string error
        {
            get { return this.assetBundleReference != null ? this.assetBundleReference.error : null; }
        }

        public bool isDone
        {
            // Done exactly when a coroutine yielding on this request would stop waiting.
            get { return !this.keepWaiting; }
        }

        public override bool keepWaiting
        {
            // With no reference this is false, so a yield on this request ends at once.
            get { return this.assetBundleReference != null ? this.assetBundleReference.keepWaiting : false; }
        }

        public float progress
        {
            get { return this.assetBundleReference != null ? this.assetBundleReference.progress : 0f; }
        }

        public void Dispose()
        {
            if (this.assetBundleReference != null)
            {
                this.assetBundleReference.Release();
                this.assetBundleReference = null;
            }
        }
    }
}
