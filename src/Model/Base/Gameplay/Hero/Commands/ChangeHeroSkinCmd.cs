/*
 * Changes the hero's skin by using up one skin-change item. Validate checks that the skin type
 * exists in static data, that it differs from the current skin, and that the user holds the item.
 * Edit removes one item, applies the skin and pushes a notification.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
    class ChangeHeroSkinCmd : UserEditCmd< int, Void >
    {
        public ChangeHeroSkinCmd( int skinId )
        {
            EventCategory = EventCategory.Hero;
            Init( "HeroManager.ChangeSkin", skinId );
        }

        protected override void Validate( UserReadContext user, int skinId )
        {
            HeroSkinType newSkin = StaticData.Current.HeroData.GetHeroSkinByTypeId( skinId );
            if( newSkin == null )
                throw new ClientLogicException( ErrorCode.Hero_Skin_NotFound, "Hero skin is not found" );

            // The same-skin check applies only when CurrentSkinId is set; with no skin chosen, any
            // existing skin id is accepted, even one equal to GetHeroSkinIdOrDefault.
            if( user.Hero == null || ( user.Hero.HeroData.Skins.CurrentSkinId != null && user.Hero.GetHeroSkinIdOrDefault() == skinId ) )
                throw new ClientLogicException( ErrorCode.Hero_Skin_NotFound, "Trying to change to same skin" );

            // Looks the item up by comparing its Id with the HeroSkinChange type id.
            Assets.Model.Base.Gameplay.Items.Data.ItemObject skinItem = user.Items.Items.Find( itemObj => itemObj.Id == (int)ItemTypeId.HeroSkinChange );
            if( skinItem == null )
                throw new ClientLogicException( ErrorCode.BlackMarket_CannotFindItem, "Item \"change hero skin\" was not found" );
        }

        protected override void Edit( UserEditContext user, int input, Void output )
        {
            // Exactly one item is consumed for each skin change.
            user.Items.RemoveItem( (int)ItemTypeId.HeroSkinChange, 1 );
            user.Hero.ChangeHeroSkin( input );
            AppModel.Notifications.Push( "notification-hero-changed-skin", NotificationGroupId.None );
        }
    }
}
