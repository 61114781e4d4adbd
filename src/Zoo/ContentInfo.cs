/*
 * Hooks the Zoo content into the project navigator's lifecycle and provides layer lookups.
 * ContentInfo runs the base activate and deactivate handling first, then forwards each to
 * LayerRootHelper. LayerMask resolves layer names and numbers against the Layers list of the
 * ContentInfo asset loaded from Resources at "Zoo/ContentInfo".
 */
using TalsaVio.Depth;

using UnityEngine;

namespace Zoo
{
	public sealed class ContentInfo : TalsaVio.Content.ContentInfo
	{
		public ContentInfo() { }

		public override void OnProjectNavigatorWillActivateContent()
		{
			base.OnProjectNavigatorWillActivateContent();
			LayerRootHelper.OnProjectNavigatorWillActivateContent();
		}

		public override void OnProjectNavigatorDidDeactivateContent()
		{
			base.OnProjectNavigatorDidDeactivateContent();
			LayerRootHelper.OnProjectNavigatorDidDeactivateContent();
		}
	}

	public static class LayerMask
	{
		private static string[] Map
		{
			get
			{
				// The asset is loaded again on every access, so each GetMask, LayerToName or
				// NameToLayer call does a Resources.Load. If the asset is missing or is not a
				// ContentInfo, "as" yields null and the next line throws.
				var resource = UnityEngine.Resources.Load("Zoo/ContentInfo", typeof(ContentInfo)) as ContentInfo;
				return resource.TagManager.Layers;
			}
		}

		public static int GetMask(params string[] names)
		{
			return TalsaVio.Content.LayerMask.GetMask(Map, names);
		}

		public static string LayerToName(int layer)
		{
			return TalsaVio.Content.LayerMask.LayerToName(Map, layer);
		}

		public static int NameToLayer(string name)
		{
			return TalsaVio.Content.LayerMask.NameToLayer(Map, name);
		}
	}
}
