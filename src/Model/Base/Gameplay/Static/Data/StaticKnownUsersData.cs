using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	/// <summary>
	/// Per-player limits on friends, enemies, favourites, robberies, caravans and strikes, read
	/// from the server.
	/// </summary>
	public class StaticKnownUsersData
	{
		/// <summary>
		/// Максимальное количество друзей
		/// </summary>
		[Json.Json("f")]
		public int MatesLimit;

		/// <summary>
		/// Максимальное количество личных врагов
		/// </summary>
		[Json.Json("e")]
		public int EnemiesLimit;

		/// <summary>
		/// Максимальное количество врагов из клана
		/// </summary>
		[Json.Json("b")]
		public int ClanEnemiesLimit;

		/// <summary>
		/// Максимальное количество избранных
		/// </summary>
		[Json.Json("x")]
		public int FavoriteUsersLimit;

		/// <summary>
		/// Максимальное возможное количество избранных за счет бонуса
		/// </summary>
		[Json.Json("a")]
		public int MaxExtraFavoriteUsersLimit;

		/// <summary>
		/// Ограничение на количество ограблений в день
		/// </summary>
		[Json.Json("r")]
		public int UserRobberyLimit;

		/// <summary>
		/// Частота обновления менеджера количества нападений
		/// </summary>
		[Json.Json("ru")]
		public double RobberyCountUpdateHours;

		/// <summary>
		/// Минимальный процент ресурсов при нападении на крепость определенного пользователя
		/// </summary>
		[Json.Json("rp")]
		public double MinRobbedResourcesPercentage;

		/// <summary>
		/// Ограничение на поток ресурсов от игрока в час
		/// </summary>
		[Json.Json("u")]
		public double UserResourcesFlowLimit;

		/// <summary>
		/// Количество дней для расчета лимита потока ресурсов
		/// </summary>
		[Json.Json("p")]
		public int UserResourceFlowLimitPeriodDays;

		/// <summary>
		/// Кол-во логов обмена ресурсами хранимое на сервере
		/// </summary>
		[Json.Json("l")]
		public int ResourcesFlowItemsLimit;

		/// <summary>
		/// Лимит караванов на перевозку ресурсов за день от игрока к игроку
		/// </summary>
		[Json.Json("rt")]
		public int ResourceCaravansUserDailyLimit;

		/// <summary>
		/// Лимит караванов на перевозку ресурсов за день между всеми игроками 
		/// </summary>
		[Json.Json("rc")]
		public int ResourceCaravansTotalDailyLimit;

		/// <summary>
		/// Лимит караванов на перевозку чертежей за день между всеми игроками
		/// </summary>
		[Json.Json("dt")]
		public int DrawingCaravansTotalDailyLimit;

		/// <summary>
		/// Максимально возможное увеличение вместимости у караванов
		/// </summary>
		[Json.Json("c")]
		public int MaxCaravansCapacityBoost;


		/// <summary>
		/// Лимит на количество ударов по определенному игроку
		/// </summary>
		[Json.Json("m")]
		public int MissileStrikesLimit;

		/// <summary>
		/// Частота обновления менеджера количества ударов
		/// </summary>
		[Json.Json("mu")]
		public double MissileCountUpdateHours;

		/// <summary>
		/// Максимально возможное количество доп. ударов по врагу
		/// </summary>
		[Json.Json(".er")]
		public int UserExtraRobberyLimit;

		/// <summary>
		/// Лимит на количество использований доп. ударов по пользователю
		/// </summary>
		[Json.Json(".erl")]
		public int UserExtraRobberyUsingLimit;
	}
}
