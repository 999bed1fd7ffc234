/*
 * Cancels the hero's current craft order while the cancellation window is still open, refunds part
 * of its price and can return crafting materials. Validate checks the order and the window,
 * PreEdit removes the order and adds a locally scaled refund, and Edit adjusts that refund to
 * match the Output and adds any returned materials. The fields carry state from PreEdit and Edit
 * into Undo, which takes the refund and materials back and restores the saved order.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
    public class CancelItemCraftCmd : UserEditCmd<CancelItemCraftCmd.Output>
    {
        public class Output
        {
            /// <summary>
            /// Refund amount in the Output; Edit compares it with the locally computed refund in
            /// _price.
            /// </summary>
            [Json.Json("p")] public Resources Price;
            [Json.Json("m")] public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> MaterialGradesByType;
        }

        /// <summary>
        /// Order removed in PreEdit, kept so Undo can put it back and read its selected materials.
        /// </summary>
        CraftOrder _order;
        Resources _price;
        /// <summary>
        /// Set only when Edit adds materials, so Undo removes materials only in that case.
        /// </summary>
        bool _materialsAdded;
         
        public CancelItemCraftCmd()
        {
            EventCategory = EventCategory.Hero;
            Init( "HeroManager.CancelItemCraft" );
        }

        protected override void Validate(UserReadContext user)
        {
            if( user.Hero.CurrentCraftOrder == null )
                throw new ClientLogicException( ErrorCode.Hero_Craft_CraftOrderNotFound, "Craft order not found" );

            if( !user.Hero.CurrentCraftOrder.ConstructionStartTime.HasValue )
                throw new ClientLogicException( ErrorCode.Hero_Craft_InvalidOrderData, "Craft start time is not set" );
            // Elapsed time equal to the limit is still allowed; with a 60-second limit, 60.0
            // seconds passes and 60.5 seconds throws.
            if( (AppModel.ServerTime.UtcNow - user.Hero.CurrentCraftOrder.ConstructionStartTime.Value).TotalSeconds > StaticData.Current.HeroData.CraftCancelTimeSeconds )
                throw new ClientLogicException( ErrorCode.Hero_Craft_CancellationTimeEnded, "Craft cancellation time ended" );
        }

        protected override void PreEdit( UserEditContext user )
        {
            _order = user.Hero.CurrentCraftOrder;

            _price = _order.Price.Clone();
            // The refund is the order's price scaled by PurchaseReturnPercent, applied to the
            // Clone result rather than to _order.Price.
            _price.Scale( StaticData.Current.PurchaseReturnPercent );

            user.Hero.RemoveCraftOrder();
            user.Resources.Add( _price );
        }
        
        protected override void Edit( UserEditContext user, Output output )
        {
            // When the Output's price differs from the local refund, the result of subtracting
            // _price from it is added on top of the refund PreEdit already added.
            if( _price.NotEquals( output.Price ) )
                user.Resources.Add( output.Price.Substract( _price ) );

            if( output.MaterialGradesByType != null )
            {
                user.Hero.AddMaterials( output.MaterialGradesByType );
                _materialsAdded = true;
            }
        }

        /// <summary>
        /// Reverses PreEdit: takes back the refund and any materials Edit returned, then puts the order back.
        /// </summary>
        protected override bool Undo(UserEditContext user )
        {
            user.Resources.Substract( _price );
            if( _materialsAdded )
                user.Hero.RemoveMaterials( _order.SelectedMaterialGradesByType );
            user.Hero.CurrentCraftOrder = _order;
            return false;
        }
    }
}
