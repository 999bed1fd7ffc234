/*
 * Sends a MakeFakePayment request for a product id and adds the long the server returns to the
 * user's resources as gold money.
 */
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Users.Commands
{
	public class MakeFakePaymentCmd : UserEditCmd<string, long>
	{
		public MakeFakePaymentCmd(string productId)
		{
			Init("MakeFakePayment", productId);
		}

		protected override void Edit(UserEditContext user, string input, long output)
		{
			user.Resources.Add(Common.Resources.FromGoldMoney(output));
		}
	}

}
