using Json;

namespace Assets.Model.Base.Gameplay.Static.Data {
	/// <summary>
	/// Resurrection limits, discount formula coefficients, and static discounts for ordinary, world
	/// boss and King resurrection.
	/// </summary>
	public class StaticResurrectionData
	{
		/// <summary>
		/// Время в днях, за которое можно воскресить армию
		/// </summary>
		[Json.Json("d")]
		public double TroopsResurrectionDaysLimit;

		/// <summary>
		/// Процент потерь при воскрешении
		/// </summary>
		[Json.Json("l")]
		public int LossesResurrectionPercents;

		/// <summary>
		/// Процент от стоимости новой армии попадающий на рынок
		/// </summary>
		[Json.Json("p")]
		public int BlackMarketPriceResurrectionPercents;
 
		/// <summary>
		/// Минимальный процент скидки на воскрешение
		/// </summary>
		[Json.Json("i")]
		public int PriceCalcDiscountMin;
 
		/// <summary>
		/// Максимальный процент скидки на воскрешение
		/// </summary>
		[Json.Json("a")]
		public int PriceCalcDiscountMax;

		/// <summary>
		/// Обозначить коэффициента А1
		/// При меньшем коэф. А (для расчета скидки на воскрешение) будет рассчитываться по формуле A1*V +B
		/// </summary>
		[Json.Json("q")]
		public int PriceCalcRatioA1;

		/// <summary>
		/// Обозначить коэффициента А2
		/// При большем коэф. А (для расчета скидки на воскрешение) будет рассчитываться по формуле A2*V +B
		/// </summary>
		[Json.Json("r")]
		public int PriceCalcRatioA2;

		/// <summary>
		/// Обозначить коэффициента C1
		/// При меньшем коэф. C (для расчета скидки на воскрешение) будет рассчитываться по формуле C1*V +D
		/// </summary>
		[Json.Json("m")]
		public int PriceCalcRatioC1;

		/// <summary>
		/// Обозначить коэффициента C2
		/// При большем коэф. C (для расчета скидки на воскрешение) будет рассчитываться по формуле C2*V +D
		/// </summary>
		[Json.Json("n")]
		public int PriceCalcRatioC2;

		/// <summary>
		/// Обозначить коэффициента B1
		/// При меньшем коэф. B (для расчета скидки на воскрешение) будет рассчитываться по формуле A1*(S-N) +B1
		/// </summary>
		[Json.Json("o")]
		public int PriceCalcRatioB1;

		/// <summary>
		/// Обозначить коэффициента B2
		/// При большем коэф. B (для расчета скидки на воскрешение) будет рассчитываться по формуле A2*(S-N) +B2
		/// </summary>
		[Json.Json("t")]
		public int PriceCalcRatioB2;
 
		/// <summary>
		/// ГолдМани (срезают скидку до X от выпавшей скидки) 
		/// </summary>
		[Json.Json("x")]
		public int GoldMoneyForMinDiscount;
 
		/// <summary>
		/// ГолдМани (срезают скидку до X от выпавшей скидки) 
		/// </summary>
		[Json.Json("y")]
		public int GoldMoneyForAverageDiscount;
 
		/// <summary>
		/// ГолдМани (срезают скидку до X от выпавшей скидки) 
		/// </summary>
		[Json.Json("z")]
		public int GoldMoneyForMaxDiscount;

		/// <summary>
		/// Статичная скидка для обычного воскрешения
		/// </summary>
		[Json.Json("s")]
		public int StaticDiscount;

		/// <summary>
		/// Время, на которое можно воскресить войска после Мирового босса
		/// </summary>
		[Json.Json(".wd")]
		public double WonderBattleResurrectionHoursLimit;

		/// <summary>
		/// Статичная скидка на воскрешение после участия в осаде Мирового босса
		/// </summary>
		[Json.Json(".ws")]
		public int WonderBattleStaticDiscount;

		/// <summary>
		/// Статичная скидка на воскрешение после участия в осаде Короля
		/// </summary>
		[Json.Json(".ks")]
		public int KingStaticDiscount;
	}
}
