/*
 * Carries localized release notes and an app store link, read from JSON.
 */
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticMobileData
	{
		[Json.Json("r")]
		public LocalizedText[] ReleaseNotes;

		[Json.Json("s")]
		public string AppStoreUrl;
	}
}
