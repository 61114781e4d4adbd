/*
 * Static options that choose between loading from asset bundles and from the asset database in the
 * editor.
 */
using UnityEngine;

namespace SolsaRel.AssetBundles
{
    public class AssetBundleOptions
    {
        public const string UseAssetBundlesInEditorKey = "SolsaRel.AssetBundles.AssetBundleOptions.UseAssetBundlesInEditor";

        public static bool UseAssetBundlesInEditor
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// The two flags stay opposites: this one reads the negation of UseAssetBundlesInEditor,
        /// and setting it assigns the inverse to that flag.
        /// </summary>
        public static bool UseAssetDatabaseInEditor
        {
            get
            {
                return !UseAssetBundlesInEditor;
            }
            set
            {
                UseAssetBundlesInEditor = !value;
            }
        }
    }
}
