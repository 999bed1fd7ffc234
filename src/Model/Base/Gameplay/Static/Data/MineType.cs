/*
 * Describes a mine type read from JSON: its id, level, localized name, two URLs and an optional
 * resource type. The Kind property derives the mine kind from that resource type.
 */
using System;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Mines;

using Json;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class MineType
	{
		[Json("i")] public int TypeId;
		[Json("l")] public int Level;
		[Json("n")] public LocalizedText TypeName;
		[Json("r")] public ResourceTypeId? ResourceType;
		[Json("u")] public string Url;
		[Json("s")] public string SmallUrl;
		
		/// <summary>
		/// Maps the optional resource type to a mine kind. A missing resource type and Artifacts
		/// both yield Artifact, and any ResourceTypeId value without a case reaches the
		/// ArgumentException.
		/// </summary>
		public MineKindId Kind
		{
			get
			{
				// A null resource type is treated as an artifact mine rather than an error.
				if (this.ResourceType == null)
				{
					return MineKindId.Artifact;
				}
				
				var resourceType = this.ResourceType.Value;
				
				switch (resourceType)
				{
				case ResourceTypeId.Uranium: return MineKindId.Uranium;
				case ResourceTypeId.Titanite: return MineKindId.Titanite;
				case ResourceTypeId.Money: return MineKindId.Money;
				case ResourceTypeId.GoldMoney: return MineKindId.GoldMoney;
				case ResourceTypeId.Biochips: return MineKindId.Biochips;
				case ResourceTypeId.Artifacts: return MineKindId.Artifact;
				}
				
				throw new ArgumentException("Unknown mine type kind");
			}
		}
	}
}
