/*
 * Holds the serialized loyalty program state and the prize payloads it hands out. UnitedPrize
 * pairs a primary and a secondary UserPrize and combines them on first access through
 * UserPrize.Merge, then keeps that result. UserLoyalityProgramData keeps one prize flag per
 * program day plus the current day; it is overwritten wholesale by Update and fingerprinted by
 * CalcHash. UserPrize.Merge works on a Clone of the receiver and folds the other prize into it
 * field by field, so the receiver's own collections are not appended to.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.LoyalityProgram.Data
{
	public class UnitedPrize
	{
		[JsonAttribute("p")]
		public UserPrize PrimaryPrize;
		[JsonAttribute("s")]
		public UserPrize SecondaryPrize;

		private UserPrize _mergedPrize;
		/// <summary>
		/// Built once on first read and cached, so later changes to PrimaryPrize or SecondaryPrize
		/// are not reflected; PrimaryPrize must be non-null, while a null SecondaryPrize yields a
		/// plain copy of the primary.
		/// </summary>
		public UserPrize MergedPrize { get { return _mergedPrize ?? (_mergedPrize = PrimaryPrize.Merge(SecondaryPrize)); } }
	}

	public class UserLoyalityProgramData : IUpdatable<UserLoyalityProgramData>
	{		
		[JsonAttribute("p")]
		public bool[] DaysWithPrize; //Если 25 дней, то индексы от 0 до 24, индекс 0 - день 1 ит.д
		[JsonAttribute("d")]
		public int CurrentLoyalityProgramDay; //Если 25 дней, то значение от 1 до 25

		public UserLoyalityProgramData()
		{
		}

		public void Update(UserEditContext user, UserLoyalityProgramData other)
		{
			// Assigns the array reference, so after Update both objects share the same
			// DaysWithPrize array.
			DaysWithPrize = other.DaysWithPrize;
			CurrentLoyalityProgramDay = other.CurrentLoyalityProgramDay;
		}
		
		public int CalcHash()
		{
			int res = CurrentLoyalityProgramDay;
			// Combines the day with the flags' hash, e.g. day 3 gives 3 * 397 = 1191, then XOR
			// with the array hash; a null array contributes 0.
			res = (res * 397) ^ (DaysWithPrize == null ? 0 : UpdatableUtils.CalcHash(DaysWithPrize, b => b.GetHashCode()));
			return res;
		}
	}
	
	public class UserPrize
	{
		[JsonAttribute("r")]
		public Resources Resources;
		[JsonAttribute("d")]
		public List<DrawingPart> DrawingParts;
		[JsonAttribute("t")]
		public Troops.Troops Troops;
		[JsonAttribute("e")]
		public long Experience;
		[JsonAttribute("s")]
		public int SkillPoints;
		[JsonAttribute("a")]
		public List<int> ArtifactTypes;
		[JsonAttribute("b")]
		public Dictionary<int, int> Items;
		public Dictionary<int, int> BlackMarketItems { get { return Items; } }
		[JsonAttribute("v")]
		public int VipPoints;
		[JsonAttribute("m")]
		public bool MoveTroopsBonusToBunker = true;
		[JsonAttribute(".mc")]
		public Dictionary<int, int[]> MaterialsCountByGradesAndType;
		[JsonAttribute(".he")]
		public int HeroExperience;

		/// <summary>
		/// Returns a new prize: lists are concatenated, numeric fields summed and dictionaries
		/// summed per key, starting from a clone of this prize.
		/// </summary>
		public UserPrize Merge(UserPrize prize)
		{
			var res = Clone();
			if (prize == null)
			{
				return res;
			}
            
			if (prize.ArtifactTypes != null && prize.ArtifactTypes.Count > 0)
			{
				if (res.ArtifactTypes == null)
				{
					res.ArtifactTypes = new List<int>();
				}
				res.ArtifactTypes.AddRange(prize.ArtifactTypes);
			}
			if (prize.DrawingParts != null && prize.DrawingParts.Count > 0)
			{
				if (res.DrawingParts == null)
				{
					res.DrawingParts = new List<DrawingPart>();
				}
				res.DrawingParts.AddRange(prize.DrawingParts);
			}
			// Experience, SkillPoints and Resources are only added when not negative, whereas
			// HeroExperience and VipPoints below are added unconditionally, so negative values
			// there do subtract.
			if (prize.Experience > 0)
			{
				res.Experience += prize.Experience;
			}
			if (prize.Resources != null && !prize.Resources.IsNegative())
			{
				if (res.Resources == null)
				{
					res.Resources = new Resources();
				}
				res.Resources.Add(prize.Resources);
			}
			if (prize.SkillPoints > 0)
			{
				res.SkillPoints += prize.SkillPoints;
			}
			if (prize.Troops != null)
			{
				if (res.Troops == null)
				{
					res.Troops = new Troops.Troops();
				}
				res.Troops.AddTroops(prize.Troops);
			}

			if (prize.Items != null)
			{
				if (res.Items == null)
				{
					res.Items = new Dictionary<int, int>();
				}

				foreach (var pair in prize.Items)
				{
					if (res.Items.ContainsKey(pair.Key))
					{
						res.Items[pair.Key] += pair.Value;
					}
					else
					{
						res.Items[pair.Key] = pair.Value;
					}
				}
			}
			
			// Stays true only when both prizes allow it.
			res.MoveTroopsBonusToBunker = MoveTroopsBonusToBunker && prize.MoveTroopsBonusToBunker;
			
			if (prize.MaterialsCountByGradesAndType != null)
			{
				if (res.MaterialsCountByGradesAndType == null)
				{
					res.MaterialsCountByGradesAndType = new Dictionary<int, int[]>();
				}
				
				foreach (var pair in prize.MaterialsCountByGradesAndType)
				{
					if (res.MaterialsCountByGradesAndType.ContainsKey(pair.Key))
					{
						var value = res.MaterialsCountByGradesAndType[pair.Key];
						// Adds element-wise over the existing array's length, e.g. [1, 2] plus [3,
						// 4] gives [4, 6].
						for (var i = 0; i < value.Length; i++)
						{
							value[i] += pair.Value[i];
						}
					}
					else
					{
						// A key missing in the result stores the incoming array itself rather than
						// a copy.
						res.MaterialsCountByGradesAndType[pair.Key] = pair.Value;
					}
				}
			}

			res.HeroExperience += prize.HeroExperience;
			res.VipPoints += prize.VipPoints;
			
			return res;
		}

		public UserPrize Clone()
		{
			// Lists and dictionaries get new containers, each material array is cloned, Resources
			// uses its Clone and Troops its copy constructor.
			var prize = new UserPrize
			{
				Resources = Resources == null ? null : Resources.Clone(),
				DrawingParts = DrawingParts == null ? null : new List<DrawingPart>(DrawingParts),
				Troops = Troops == null ? null : new Troops.Troops(Troops),
				Experience = Experience,
				SkillPoints = SkillPoints,
				ArtifactTypes = ArtifactTypes == null ? null : new List<int>(ArtifactTypes),
				Items = Items == null ? null : new Dictionary<int, int>(Items),
				VipPoints = VipPoints,
				MoveTroopsBonusToBunker = MoveTroopsBonusToBunker,
				MaterialsCountByGradesAndType = MaterialsCountByGradesAndType == null ? null : MaterialsCountByGradesAndType.ToDictionary(pair => pair.Key, pair => pair.Value == null ? null : (int[])pair.Value.Clone()),
                HeroExperience = HeroExperience
            };
			return prize;
		}

		public List<ItemType> GetItemTypes()
		{
			var res = new List<ItemType>();
			if (Items != null)
			{
				// One ItemType per Items key, looked up in the current static data; the counts are
				// ignored.
				res.AddRange(Items.Select(pair => StaticData.Current.GetItemType(pair.Key)));
			}
			return res;
		}
	}
}
