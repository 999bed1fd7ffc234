/*
 * Defines a resources conversion job read from JSON: input resources, output resources and a
 * nullable duration in hours.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class ResourcesConversionJobType 
    {
		[Json("i")] public Int32 Id;
		[Json("c")] public Resources InResources;
		[Json("o")] public Resources OutResources;
		
		[Json("d")] public Double? DurationHours;
	}
}
