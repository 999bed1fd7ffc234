/*
 * Fills the bindable header properties of a troops-info view from a Params value and the reading
 * user's context. Set is the entry point. SetHeaderInfo picks a hero-avatar path for hero squad
 * creation or review, and a map-object path otherwise. Set then derives the order icon index from
 * a looked-up unit if there is one, or else from the order id. Last, it maps the order to a
 * target-type number. Foreign hero data is written inside a callback handed to the user-notes
 * store, not inline.
 */
using System;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.SendTroops;


namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification
{
	public class TroopsInfoHeaderContext : SimpleContext
	{
		/// <summary>
		/// Values are cast to int and stored in TargetTypeValue, so declaration order fixes the
		/// published numbers: Aggressive 0, Reinforcement 1, Intelligence 2, Default 3.
		/// </summary>
		private enum ActionKind
		{
			Aggressive,
			Reinforcement,
			Intelligence,
			Default
		}

		public readonly StringProperty Name = new StringProperty();
		public readonly StringProperty MapPos = new StringProperty();
		public readonly BoolProperty IsMineLocation = new BoolProperty();
		public readonly StringProperty OwnerText = new StringProperty();
		public readonly BoolProperty OwnerTextVisibility = new BoolProperty();

		public readonly IntProperty TargetTypeValue = new IntProperty();

		public readonly BoolProperty AvatarIsHidden = new BoolProperty();
		public readonly BoolProperty IsHeroSquadCreation = new BoolProperty();
		public readonly BoolProperty IsHeroSquadReview = new BoolProperty();

		public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
		public readonly IntProperty LocationAvatarId = new IntProperty();

		public readonly IntProperty TroopsOrderIdIndex = new IntProperty();

		public readonly IntProperty HeroLevel = new IntProperty();
		public readonly StringProperty HeroUrl = new StringProperty();
		public readonly BoolProperty HideBattleParameters = new BoolProperty();
		/// <summary>
		/// For UserOrLocation targets, a negative TargetId selects a location note keyed by its
		/// absolute value, and any other value selects a user note. OwnerId decides between the own
		/// and the foreign hero.
		/// </summary>
		public struct Params
		{
			public MapObjectTypeId? MapObjType;
			public long TargetId;

			public long OwnerId;
			public TroopsOrderId OrderId;
			public long? UnitId;
			public Action LoadLocations;

			public bool IsShadow;
			public MapPos OwnerMapPos;
			public bool IsHeroSquadCreation;
		}

		/// <summary>
		/// Written only on the location-note branch; every other path leaves the previous value in
		/// place.
		/// </summary>
		public bool IsWonder;

		public void Set(UserReadContext user, TroopsInfoHeaderContext.Params data)
		{
			SetHeaderInfo(user, data);
			// The unit is looked up only when UnitId is given; a null result falls back to the
			// order-based index below.
			Unit unit = data.UnitId.HasValue 
				? user.Units.GetUnit(data.UnitId.Value, data.OwnerId, data.TargetId, data.IsShadow, data.OwnerMapPos)
				: null;
			TroopsOrderIdIndex.Set(unit != null
				? UnitHelper.GetUnitOrderIdIndex(unit)
				: UnitHelper.GetOrderIdIndex(data.OrderId));
			SetTargetType(data);
		}

		/// <summary>
		/// Orders not listed here, including HeroSquadReview, fall to the default branch and count
		/// as Aggressive.
		/// </summary>
		private void SetTargetType(TroopsInfoHeaderContext.Params data)
		{
			switch (data.OrderId)
			{
				case TroopsOrderId.Robbery:
				case TroopsOrderId.Occupation:
				case TroopsOrderId.Liberation:
				case TroopsOrderId.MonsterAttack:
					TargetTypeValue.Set((int)ActionKind.Aggressive);
					break;
				case TroopsOrderId.Reinforcement:
				case TroopsOrderId.Return:
					TargetTypeValue.Set((int)ActionKind.Reinforcement);
					break;
				case TroopsOrderId.Intelligence:
					TargetTypeValue.Set((int)ActionKind.Intelligence);
					break;
				case TroopsOrderId.TroopsReview:
				case TroopsOrderId.BattleReportHeroSquadReview:
					TargetTypeValue.Set((int)ActionKind.Default);
					break;
				default:
					TargetTypeValue.Set((int)ActionKind.Aggressive);
					break;
			}

			HideBattleParameters.Set(data.OrderId == TroopsOrderId.BattleReportHeroSquadReview);
		}

		private void SetHeaderInfo(UserReadContext user, TroopsInfoHeaderContext.Params data)
		{
			IsHeroSquadCreation.Set(data.IsHeroSquadCreation);
			IsHeroSquadReview.Set(data.OrderId == TroopsOrderId.HeroSquadReview ||
				data.OrderId == TroopsOrderId.BattleReportHeroSquadReview);

			// The two properties were just set above, so this check reads the current order's
			// values.
			if (IsHeroSquadCreation || IsHeroSquadReview)
				SetHeroAvatarContext(user, data);
			else
				SetExtendedAvatarContext(user, data);

			// For example, TargetId -42 (a location note) or any raid target marks the header as a
			// location.
			IsMineLocation.Set(data.TargetId < 0 || data.MapObjType == MapObjectTypeId.RaidLocation);
		}

		private void SetExtendedAvatarContext(UserReadContext user, TroopsInfoHeaderContext.Params data)
		{
			string name = string.Empty;
			MapPos mapPos = null;

			// With no map object type, Name and MapPos keep whatever they held before.
			if (data.MapObjType == null)
				return;

			switch (data.MapObjType)
			{
				case MapObjectTypeId.UserOrLocation:
					if (data.TargetId < 0)
					{
						// TargetId -42 reads note 42. If the note is absent, the caller's loader
						// is triggered and the header is left unchanged for now.
						LocationNote location = AppModel.LocationNotes[Math.Abs(data.TargetId)];
						if (location == null)
						{
							if (data.LoadLocations != null)
								data.LoadLocations();
							return;
						}

						if (location.IsMonster)
						{
							// A monster is named after its skin type; if no skin id matches, the
							// name stays empty.
							MonsterSkinType mst = StaticData.Current
								.MonsterData
								.MonsterSkinTypes
								.FirstOrDefault(skin => skin.Id == location.MonsterInfo.MonsterSkinTypeId);

							if (mst != null)
								name = mst.Name;
						}
						else
							name = location.Name;

						mapPos = location.MapPos;
						AvatarContext.Set(location);

						IsWonder = location.IsWonder;
					}
					else
					{
						UserNote note = AppModel.UserNotes[data.TargetId];
						if (note == null)
							return;

						name = note.UserName;
						mapPos = note.MapPos;
						AvatarContext.Set(note);
					}
					break;

				case MapObjectTypeId.RaidLocation:
					RaidLocation raidLocation = user.Raids[data.TargetId];
					if (raidLocation == null)
						return;

					name = raidLocation.Type.Name;
					mapPos = raidLocation.MapPos;
					AvatarContext.Set(raidLocation);
					break;

				// Uses the current user's alliance rather than TargetId. No name or position is
				// taken, so the header shows an empty name and the unknown-position text.
				case MapObjectTypeId.Alliance:
					AllianceNote allianceNote = AppModel.AllianceNotes[user.Alliance.Id];
					if (allianceNote == null)
						return;

					AvatarContext.Set(allianceNote);
					break;
			}

			Name.Set(name);
			// A position of X 10, Y 20 displays as "x: 10; y: 20"; a missing position shows
			// question marks.
			MapPos.Set(string.Format(mapPos != null
				? string.Format("x: {0}; y: {1}", mapPos.X, mapPos.Y)
				: "x: ??; y: ??"));
		}

		private void SetHeroAvatarContext(UserReadContext user, TroopsInfoHeaderContext.Params data)
		{
			// An owner id equal to the reading user means the user's own hero.
			if (data.OwnerId == user.Id)
				SetOwnHeroAvatarContext(user, data);
			else
				SetForeignHeroAvatarContext(data);
		}

		private void SetOwnHeroAvatarContext(UserReadContext user, TroopsInfoHeaderContext.Params data)
		{
			HeroLevel.Set(user.Hero.Level);
			HeroSkinType hero = user.Hero.GetHeroSkinType();
			HeroUrl.Set(hero.UrlSmall);
			SetHeaderName(data.OrderId, hero);
		}

		/// <summary>
		/// The order is copied into a local so the callback does not capture the whole Params
		/// value.
		/// </summary>
		private void SetForeignHeroAvatarContext(TroopsInfoHeaderContext.Params data)
		{
			TroopsOrderId order = data.OrderId;
			AppModel.UserNotes
				.GetNoteThenDoAction(data.OwnerId,
					(note) =>
				{
					// A missing level or skin id falls back to 1. An unknown skin leaves HeroUrl
					// unchanged and gives an empty name.
					HeroLevel.Set(note.HeroLevel ?? 1);
					HeroSkinType hero = HeroWrapperReadOnly.GetHeroSkinType(note.HeroSkinTypeId ?? 1);
					if (hero != null)
						HeroUrl.Set(hero.UrlSmall);
					SetHeaderName(order, hero);
				});
		}

		/// <summary>
		/// HeroSquadReview shows a localized label. Battle-report reviews and unknown skins show no
		/// name, and any other order shows the skin's name.
		/// </summary>
		private void SetHeaderName(TroopsOrderId order, HeroSkinType heroSkinType)
		{
			if (order == TroopsOrderId.HeroSquadReview)
				Name.Set(Localizer.Instance.Localize("forms-formEmmiter_button_hero_troops"));
			else if (order == TroopsOrderId.BattleReportHeroSquadReview || heroSkinType == null)
				Name.Set(string.Empty);
			else
				Name.Set(heroSkinType.Name);
		}
	}
}
