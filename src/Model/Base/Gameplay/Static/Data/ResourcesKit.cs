/*
 * Defines resource kits read from JSON, each with a price, a granted resource set and a user level
 * range. ResourcesKitLimit pairs an upper user level with a daily purchase cap.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class ResourcesKitLimit
	{
		[Json("l")] public Int32 UpperUserLevel;
		[Json("d")] public Int32 MaxKitsBoughtPerDay;
	}
	
    public class ResourcesKit 
    {
		[Json("i")] public Int32 Id;
		[Json("l")] public Int32 FromLevel;
		[Json("t")] public Int32 ToLevel;

		[Json("p")] public Resources Price;
		[Json("r")] public Resources Resources;

		[Json(".i")] public Int32 ItemId;
	}
}
