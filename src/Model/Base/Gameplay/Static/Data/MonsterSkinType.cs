/*
 * Holds a monster skin definition read from JSON: its id, a full and a small URL, and a localized
 * name.
 */
using Json;
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class MonsterSkinType 
	{
        [Json("i")] public int Id;
        [Json("u")] public string Url;
        [Json("s")] public string SmallUrl;
        [Json("n")] public LocalizedText Name;
	}
}
