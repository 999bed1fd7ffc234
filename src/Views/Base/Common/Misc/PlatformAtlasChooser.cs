/*
 * Replaces an NGUI reference atlas with a resolution-specific one loaded from Resources. The
 * folder and suffix come from the static CurrentScale, which GetAssetsResolution can derive from
 * screen height.
 */
using System.Text;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
	/// <summary>
	/// Choose appropriate atlas texture and resolution for platform
	/// </summary>
	public class PlatformAtlasChooser : MonoBehaviour
	{
		private const string AtlasPath = "Textures/Atlases/";
		public static PlatformScale CurrentScale = PlatformScale.Hd;

		/// <summary>
		/// Loads platform atlas from Resourses
		/// </summary>
		public static void LoadAtlasReference(UIAtlas referenceAtlas)
		{
			PlatformScale platformScale = CurrentScale;
			StringBuilder sb = new StringBuilder(20);
			// With CurrentScale Hd and an atlas named Ui, the path is Textures/Atlases/Hd/Ui_Hd.
			sb.AppendFormat("{0}{1}/{2}_{3}", AtlasPath, platformScale, referenceAtlas.name, platformScale);
			string atlasName = sb.ToString();
			UIAtlas atlas = Resources.Load<UIAtlas>(atlasName);

			if (atlas)
				referenceAtlas.replacement = atlas;

			if (referenceAtlas.replacement == null)
				Debug.LogError("Empty atlas!");
		}

		public static PlatformScale GetAssetsResolution()
		{
			// A height of 1280 pixels or more selects Hd; anything lower selects Sd.
			bool hdWidth = Screen.height >= 1280;
			return hdWidth ? PlatformScale.Hd : PlatformScale.Sd;
		}
	}

}
