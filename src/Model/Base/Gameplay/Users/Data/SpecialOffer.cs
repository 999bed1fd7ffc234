/*
 * Holds one special offer's number, price and purchase time, copies these from a newer instance in
 * Update, and folds them into an int hash.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Users.Data
{
	public class SpecialOffer : IUpdatable<SpecialOffer>
	{
		[JsonAttribute("i")]
		public int TypeId;

		[JsonAttribute("n")]
		public long? Number;

		[JsonAttribute("p")]
		public Resources Price;

		[JsonAttribute("d")]
		public System.DateTime? BuyDate;

		public SpecialOffer()
		{
		}

		/// <summary>
		/// TypeId is not copied, so it keeps the value this instance already had, and it still
		/// feeds the hash.
		/// </summary>
		public void Update(UserEditContext user, SpecialOffer other)
		{
			Number = other.Number;
			Price = other.Price;
			BuyDate = other.BuyDate;
		}

		public int CalcHash()
		{
			var hash = TypeId;
			hash = hash * 397 ^ Number.GetHashCode();
			hash = hash * 397 ^ BuyDate.GetHashCode();
			hash = hash * 397 ^ (Price != null ? Price.GetHashCode() : 0);
			return hash;
		}
	}
}
