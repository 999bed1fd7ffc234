/*
 * Resurrects a dead hero for gold. Validate only requires the hero to be dead. Edit supports only
 * the gold path: it charges the price given to the constructor, resurrects the hero, adds the hero
 * back to the troops and notifies, and any other case throws. EditOnFullUserRefresh handles both
 * cases: the gold case only resurrects, and the other case hands the Output with the hero's losses
 * to HeroResurrectedWithLosses.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using JetBrains.Annotations;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Commands
{
	public class ResurrectHeroCmd : UserEditCmd< ResurrectHeroCmd.Input, ResurrectHeroCmd.Output >
	{
		/// <summary>
		/// Price charged by Edit on the gold path; it is passed in and not computed here.
		/// </summary>
		readonly Resources _price;

		public class Output
		{
			/// <summary>
			/// What the hero lost when resurrected without gold, with lost skill levels keyed by
			/// skill type id.
			/// </summary>
			[Json.Json( "ll" )]
			public System.Collections.Generic.Dictionary<int, int> LostLevelsBySkillTypeId;

			[Json.Json( "sp" )]
			public int? LostSkillPoints;

			[Json.Json( "xp" )]
			public int? LostExperience;
		}

		public class Input
		{
			[Json.Json( "ig" )]
			public bool? IsForGold;

			[Json.Json( ".m" )]
			[CanBeNull]
			public Resources MissingResources;
		}

		public ResurrectHeroCmd( Resources price, [CanBeNull] Resources missingResources, bool isForGold )
		{
			_price = price;
			EventCategory = EventCategory.Hero;
			Init( "HeroManager.ResurrectHero", new Input { MissingResources = missingResources, IsForGold = isForGold } );
		}

		protected override void Validate( UserReadContext user, Input input )
		{
			if( user.Hero.State != HeroState.Dead )
				throw new ClientLogicException( ErrorCode.Hero_IsNotDead, "Cannot resurrect alive hero" );
		}

		protected override void Edit( UserEditContext user, Input input, Output output )
		{
			// A null IsForGold counts as false and leads to the exception.
			if( input.IsForGold.GetValueOrDefault() )
			{
				user.Resources.Substract( _price );
				user.Hero.ResurrectHeroByGold();
				user.Troops.AddHero();
				AppModel.Notifications.Push( "notifications-hero_wasResurrectedByGold", NotificationGroupId.None );
			}
			else
			{
				throw new ClientLogicException( ErrorCode.Hero_ResurrectionBySilverHasNoRefresh, "Resurrection supposed to be done by gold" );
			}
		}

		protected override void EditOnFullUserRefresh( UserEditContext user, Input input, Output output )
		{
			// Unlike Edit, this path neither charges _price nor adds the hero to the troops.
			if( input.IsForGold.GetValueOrDefault() )
				user.Hero.ResurrectHeroByGold();
			else
				user.Hero.HeroResurrectedWithLosses.Enqueue( output );
		}
	}
}
