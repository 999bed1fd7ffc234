/*
 * Describes a stat type read from JSON and tells whether an effect value's sign agrees with the
 * stat's polarity.
 */
using System;
using Json;
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class StatTypeInfo
	{
		[Json("g")] public String Url;
		[Json("p")] public Boolean Positive;
		[Json("o")] public Boolean ActiveOnlyInSector;
		[Json("d")] public LocalizedText Description;
		
		/// <summary>
		/// Zero counts as positive. With Positive false, -0.5 gives true but 0 gives false. With
		/// Positive true, 0 gives true.
		/// </summary>
		public Boolean IsEffectValuePositive(Double effectValue)
		{
			return (this.Positive && effectValue >= 0) || (!this.Positive && effectValue < 0);
		}
	}
}
