/*
 * Trades a price for a set of resources, using one Dto type for both input and output.
 */
using Json;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands
{
    public class BuyResourcesCmd : UserEditCmd<BuyResourcesCmd.Dto, BuyResourcesCmd.Dto>
    {
        public BuyResourcesCmd(Resources resources, Resources price)
        {
            Init("BlackMarket.BuyResources", new Dto{Resources = resources, Price = price});
        }
        /// <summary>
        /// Charges and credits from the output Dto, not the input, so the amounts applied are the
        /// ones the output carries.
        /// </summary>
        protected override void Edit(UserEditContext user, Dto input, Dto output)
        {
            user.Resources.Substract(output.Price);
            user.Resources.Add(output.Resources);
        }
        public class Dto
        {
            [JsonAttribute(".r")]
            public Resources Resources;
            [JsonAttribute(".p")]
            public Resources Price;
        }
    }
}
