using Assets.Model.Base.Gameplay.Common;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	/// <summary>
	/// Settings for special offers: how many are visible, the daily purchase cap, the buy cooldown,
	/// level limits and the reshuffle price.
	/// </summary>
	public class StaticSpecialOfferData
	{
		/// <summary>
		/// Количество одновременно видимых ВПП
		/// </summary>
		[Json.Json("n")]
		public int SpecialOffersNumber;

		/// <summary>
		/// Максимальное количество купленных ВПП в день
		/// </summary>
		[Json.Json("m")]
		public int MaxBoughtOffers;

		/// <summary>
		/// Количество дней, в течени которых нельзя повторно покупать ВПП на один объект
		/// </summary>
		[Json.Json("d")]
		public int SpecialOfferBuyPeriodDays;

		/// <summary>
		/// Соответствие типа объекта и макс. уровня, который уже нельзя улучшать с помощью ВПП
		/// </summary>
		[Json.Json("l")]
		public Dictionary<int, long> ObjectLimitByTypeId;

		/// <summary>
		/// Стоимость смены наборов предложений
		/// </summary>
		[Json.Json("p")]
		public Resources OffersChangePrice;

		/// <summary>
		/// Минимальный уровень пользователя, при котором показываются предложения
		/// </summary>
		[Json.Json("u")]
		public int MinimumUserLevel;
	}
}
