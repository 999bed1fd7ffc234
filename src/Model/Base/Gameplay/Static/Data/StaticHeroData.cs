using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Hero.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	/// <summary>
	/// Hero settings read from the server. The lookup tables under the client fields stay null
	/// until Cache runs.
	/// </summary>
	public class StaticHeroData
	{
		/// <summary>
		/// GradesCount is one less than the number of ItemGradeId values, so one enum member is not
		/// counted as a grade.
		/// </summary>
		[JsonSkip]
		public static readonly int GradesCount = Enum.GetValues( typeof( ItemGradeId )).Length - 1;

		/// <summary>
		/// Количество материалов из инвентаря игрока, использованные при скрафте или улучшении предметов из Мастерской
		/// (Список в которой можно создать непосредственно игроку)
		/// </summary>
		[JsonSkip]
		public const int MaterialsCountForCraft = 4;

		/// <summary>
		/// Количество предметов (необходимых для скрафта) при улучшении предметов из Мастерской.
		/// </summary>
		[JsonSkip]
		public const int MaterialsCountForMerge = 4;

		#region Серверные поля

		/// <summary>
        /// Вместимость инвентаря оружия
        /// </summary>
        [Json.Json("iws")]
		public int WeaponsInventoryLimit;

        /// <summary>
        /// Вместимость инвентаря улучшений
        /// </summary>
        [Json.Json("iis")]
		public int ItemsInventoryLimit;

		/// <summary>
		/// Вместимость инвентаря материалов
		/// </summary>
		[Json.Json("ims")]
		public int MaterialsInventoryLimit;

		/// <summary>
		/// Коэффициент для улучшения вероятности выпадения
		/// </summary>
		[Json.Json("mgp")]
		public double MinGradeProbabilityCoef;

		/// <summary>
		/// Доп. коэффициент для выпадения лучшего минимального грейда из материала
		/// </summary>
		[Json.Json("bmgp")]
		public double BetterMinGradeProbabilityCoef;

		/// <summary>
		/// Доп.коэффициент выпадения грейда выше среднего (D)
		/// </summary>
		[Json.Json("augp")]
		public double UpperAverageGradeProbabilityCoef;

		/// <summary>
		/// Коэффициент для выбора лучшего минимального грейда из A - В - С
		/// </summary>
		[Json.Json("bmgw")]
		public double BetterMinGradeWeight;

		/// <summary>
		/// (количество секунд), которое дается на отмену скрафта, после чего скрафт платно не отменить.
		/// </summary>
		[Json.Json("cc")]
		public int CraftCancelTimeSeconds;

		/// <summary>
		/// Список всех внешних видов Героя
		/// </summary>
		[Json.Json("hsk")]
		public List<HeroSkinType> HeroSkins;

		/// <summary>
		/// Список всех возможных типов предметов Инвентаря и Квартирмейстера
		/// </summary>
		[Json.Json("hi")]
		public List<HeroItemType> HeroItems;

		/// <summary>
		/// Данные о дереве умений (ободряющая мелодия и т.д.)
		/// </summary>
		[Json.Json("hst")]
		public Dictionary<HeroSkillTreeTypeId, List<TreeElement>> HeroSkillTreeData;

		/// <summary>
		/// Описание и URL-адрес иконки Инвентаря и Карты сокровищ
		/// (эта информация показывается в Квартирмейстере -> Игра -> Карта сокровищ)
		/// </summary>
		[Json.Json("ikg")]
		public Dictionary<HeroItemKindId, HeroItemKindGraphicsInfo> HeroItemKindGraphicsById;

		/// <summary>
		/// Описание рецептов
		/// </summary>
		[Json.Json("r")]
		public Dictionary<HeroItemKindId, List<Recipe>> RecipesByItemKindId;

		/// <summary>
		/// Данные об уровнях Героя, в заголовке экрана
		/// </summary>
		[Json.Json("li")]
		public Dictionary<int, HeroLevelInfo> HeroLevelInfoByLevel;

		/// <summary>
		/// Типы наборов материалов из Мастерской — материалов, полученных при уничтожении монстров.
		/// При крафте Предметов в Мастерской используется ровно 4 таких материала (MaterialsCountForCraft),
		/// случайным образом выбранных из инвентаря.
		/// </summary>
		[Json.Json("mt")]
		public List<CraftMaterialType> CraftMaterials;

		/// <summary>
		/// Вероятности гибели части (или всех) ваших отрядов в Рейде.
		/// Ключ — Процент выживших, пронумерованных 0..99. На рейде атакующий может потерять не меньше этого процента войск.
		/// Значение — Вероятность (в десятичных долях от 0 до 1) потери войск в атаке.
		/// </summary>
		[Json.Json("dp")]
		public Dictionary<int, double> DeathProbabilityBySurvivedTroopsPercent;

		/// <summary>
		/// Рецепты обычного крафта
		/// </summary>
		[Json.Json("cr")]
		public List<int> CommonRecipes;

		/// <summary>
		/// Посылается только в поиске цели для Рейда
		/// Шанс крита (1 из X)
		/// </summary>
		[Json.Json("bc")]
		public int BaseCritChance;

		/// <summary>
		/// Посылается только в поиске цели для Рейда
		/// Множитель крита
		/// </summary>
		[Json.Json("bd")]
		public double BaseCritDamage;

		/// <summary>
		/// Посылается только в поиске цели для Рейда
		/// Минимальный множитель урона во время Рейда
		/// Множитель урона = Случайное значение между 1.0 и текущим значением множителя.
		/// При старте значение = 1.0 + DFA/2
		/// Каждый удар - значение += значение * DFA * (-1..1) (случайное значение в переделе между -1 и 1)
		/// Случайное значение между <b>1.0</b> и <c>DFA</c>
		/// </summary>
		[Json.Json("da")]
		public double FloatingDamageAmplitude;

		/// <summary>
		/// Урона за одну единицу энергии
		/// </summary>
		[Json.Json("de")]
		public int HeroDamagePerEnergy;

		#endregion

		#region Клиентские поля

		/// <summary>
		/// Built by Cache from HeroItems and keyed by Id. It is not read from JSON.
		/// </summary>
		[JsonSkip]
		public Dictionary<int, HeroItemType> HeroItemById;

		/// <summary>
		/// Built by Cache from every recipe list in RecipesByItemKindId and keyed by TypeId across
		/// all item kinds.
		/// </summary>
		[JsonSkip]
		public Dictionary<int, Recipe> RecipeById;

		/// <summary>
		/// Built by Cache from CraftMaterials and keyed by TypeId.
		/// </summary>
		[JsonSkip]
		public Dictionary<int, CraftMaterialType> CraftMaterialById;

		#endregion

		/// <summary>
		/// The icon and localized name for one item kind, keyed by HeroItemKindId in
		/// HeroItemKindGraphicsById.
		/// </summary>
		public class HeroItemKindGraphicsInfo
		{
			/// <summary>
			/// Локализованное название вида предмета
			/// </summary>
			[Json.Json("n")]
			public LocalizedText Name;

			/// <summary>
			/// Ссылка на картинку вида предмета
			/// </summary>
			[Json.Json("g")]
			public string Url;
		}

		/// <summary>
		/// Call this once the server fields are filled and before any Get lookup. A source list
		/// that is null leaves its table null.
		/// </summary>
		public void Cache()
		{
			if (HeroItems != null)
			{
				// ToDictionary throws on a duplicate Id, so two items with the same Id fail the
				// whole cache.
				HeroItemById = HeroItems.ToDictionary( i => i.Id, i => i );
			}
			if (RecipesByItemKindId != null)
			{
				// Recipes are flattened across all item kinds, so a TypeId must be unique over
				// every kind and not only within one. A repeat throws.
				RecipeById =
					RecipesByItemKindId.Values.SelectMany( r => r ).ToDictionary( r => r.TypeId, r => r );
			}
			if (CraftMaterials != null)
			{
				// A duplicate material TypeId throws here as well.
				CraftMaterialById = CraftMaterials.ToDictionary( m => m.TypeId, m => m );
			}
		}

		/// <summary>
		/// Returns null for an unknown id. This throws if Cache has not run or HeroItems was null.
		/// </summary>
		public HeroItemType GetHeroItem( int heroItemId )
		{
            HeroItemById.TryGetValue(heroItemId, out HeroItemType result);
			return result;
		}

		/// <summary>
		/// Returns null for an unknown id. This needs RecipeById, which stays null if Cache was
		/// skipped or no recipes came.
		/// </summary>
		public Recipe GetRecipe( int id )
		{
            RecipeById.TryGetValue(id, out Recipe result);
			return result;
		}

		/// <summary>
		/// Reads the server dictionary directly, so Cache is not needed. It returns null for a
		/// missing level.
		/// </summary>
		public HeroLevelInfo GetHeroLevelInfo( int level )
		{
			HeroLevelInfoByLevel.TryGetValue( level, out HeroLevelInfo result );
			return result;
		}

		/// <summary>
		/// Returns null for an unknown id. This needs CraftMaterialById from Cache.
		/// </summary>
		public CraftMaterialType GetCraftMaterialType( int materialId )
		{
            CraftMaterialById.TryGetValue(materialId, out CraftMaterialType result);
			return result;
		}

		/// <summary>
		/// A linear search that returns null when the skin list is missing or has no match. It does
		/// not depend on Cache.
		/// </summary>
		public HeroSkinType GetHeroSkinByTypeId(int typeId)
		{
			return HeroSkins == null ? null : HeroSkins.FirstOrDefault(s => s.Id == typeId);
		}
	}
}
