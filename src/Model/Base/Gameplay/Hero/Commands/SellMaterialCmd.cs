/*
 * Sells a number of crafting materials of one type and grade for resources. Validate checks the
 * grade range, that the material type exists in static data and that the hero has enough of it.
 * Edit removes the materials, adds the Resources passed to it and shows a localized reward
 * notification built from its Silver amount.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
	public class SellMaterialCmd : UserEditCmd< SellMaterialCmd.Input, Resources >
	{
		public class Input
		{
			[Json.Json( "m" )]
			public int MaterialId;
			[Json.Json( "g" )]
			public int Grade;
			[Json.Json( "c" )]
			public int Count;
		}

		public SellMaterialCmd( int materialId, int grade, int count )
		{
			EventCategory = EventCategory.Hero;
			Init( "HeroManager.SellMaterial", new Input { MaterialId = materialId, Grade = grade, Count = count } );
		}

		protected override void Validate( UserReadContext user, Input input )
		{
			// Negative grades are rejected.
			if( input.Grade < 0 || input.Grade > StaticHeroData.GradesCount )
				throw new ClientLogicException( ErrorCode.Generic_InvalidObjectGrade, "Unknown grade" );

			if( StaticData.Current.HeroData.GetCraftMaterialType( input.MaterialId ) == null )
				throw new ClientLogicException( ErrorCode.Hero_Material_UnknownMaterial, "Material not found" );

			// The count check uses the same material, grade and count that Edit then removes.
			if( !user.Hero.HasEnoughMaterials( input.MaterialId, input.Grade, input.Count ) )
				throw new ClientLogicException( ErrorCode.Hero_Material_NotEnough, "Not enough materials to sell" );
		}

		protected override void Edit( UserEditContext user, Input input, Resources output )
		{
			user.Hero.RemoveMaterial( input.MaterialId, input.Grade, input.Count );
			// The amount credited is the Resources passed to Edit; nothing in this class computes
			// a sale price.
			user.Resources.Add( output );

			// The notification text takes output.Silver as its argument.
			AppModel.Notifications.PushLocalizedNotification(
				Localizer.Instance.Localize( "notification_materialSold_youVeGotBeryllium", output.Silver ),
				NotificationGroupId.Rewards );
		}
	}
}
