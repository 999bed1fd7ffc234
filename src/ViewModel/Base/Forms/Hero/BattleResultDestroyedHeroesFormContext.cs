/*
 * Shows heroes from a battle result, either killed or only detected, with owner, map position,
 * level, portrait and squad figures. State comes in one of two shapes: per-hero battle infos, or
 * parallel lists of squad troops and owner user ids. Either path first requests the user notes
 * missing from AppModel.UserNotes. Once that command succeeds, it builds one row per hero through
 * the matching Set overload and publishes all rows together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Network.GameServer;

namespace Assets.ViewModel.Base.Forms.Hero
{
	/// <summary>
	/// One row of the list. Both Set overloads take the title and coordinates from the owner's user
	/// note, then fill level, portrait and squad numbers from their own source.
	/// </summary>
	class BattleResultDestroyedHeroItem : SimpleContext
	{
		public readonly StringProperty Title = new StringProperty();
		public readonly CoordinatesContext Coordinates = new CoordinatesContext();
		public readonly IntProperty HeroLevel = new IntProperty();
		public readonly StringProperty HeroUrl = new StringProperty();
		public readonly StringProperty SquadTitle = new StringProperty();
		public readonly LongProperty SquadCount = new LongProperty();
		public readonly BoolProperty IsHeroDead = new BoolProperty();
		public readonly LongProperty SquadAttack = new LongProperty();
		public readonly LongProperty SquadAvgDefense = new LongProperty();
        
		public void Set(UserNote userNote, BattleResult.HeroBattleInfo heroBattleInfo)
		{
			SetUserNoteCommonData(userNote);

			HeroLevel.Set(heroBattleInfo.HeroLevel);
			HeroUrl.Set(StaticData.Current.HeroData.GetHeroSkinByTypeId(heroBattleInfo.HeroSkinTypeId).UrlSmall);

			IsHeroDead.Set(heroBattleInfo.IsDeath);

			// A dead hero shows the troops it lost, under a caption ending in a colon; a live one
			// shows its starting troop count. Missing counts become 0.
			if (IsHeroDead.Value)
			{
				SquadTitle.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-BattleResultReport_squadLossesTitle")));
				SquadCount.Set(heroBattleInfo.TroopsLossesCount ?? 0);
			}
			else
			{
				SquadTitle.Set(string.Format("{0}", Localizer.Instance.Localize("forms-heroReinforcement_squadQuantityCaption")));
				SquadCount.Set(heroBattleInfo.TroopsInitialCount ?? 0);
			}

			SquadAttack.Set(heroBattleInfo.TotalHeroSquadsAttack ?? 0);
			SquadAvgDefense.Set(heroBattleInfo.TotalHeroSquadsDefense ?? 0);
		}

		public void Set(UserNote userNote, Troops heroSquadTroops)
		{
			SetUserNoteCommonData(userNote);
			 
			// If the note lacks a level or a skin, level 1 and skin type id 0 are used instead.
			HeroLevel.Set(userNote.HeroLevel ?? 1);
			HeroUrl.Set(StaticData.Current.HeroData.GetHeroSkinByTypeId(userNote.HeroSkinTypeId ?? 0).UrlSmall);

			SquadTitle.Set(string.Format("{0}", Localizer.Instance.Localize("forms-heroReinforcement_squadQuantityCaption")));
			SquadCount.Set(heroSquadTroops.Capacity(true));
			// Attack and average defense are computed from the reading user's entity effects for
			// these troops and the note's id. Both dictionary keys must be present, or the indexer
			// throws.
			using (UserReadContext user = AppModel.ReadUser())
			{
				Dictionary<TroopsKindId, long> damageAndAverageDefenseSquadTroops = user.EntityEffects.CalculateTroopsPower(heroSquadTroops, userNote.Id, false);
				SquadAttack.Set(damageAndAverageDefenseSquadTroops[TroopsKindId.Attacking]);
				SquadAvgDefense.Set(damageAndAverageDefenseSquadTroops[TroopsKindId.Defensive]);
			}
		}

		private void SetUserNoteCommonData(UserNote userNote)
		{
			Title.Set(Localizer.Instance.Localize("forms-BattleResultDestroyedHeroesItem_HeroFromUserX", userNote.UserName));

			Coordinates.Set(userNote.MapPos);
			Coordinates.CanGoToMapOnClick.Set(true);
		}
	}

	class BattleResultDestroyedHeroesFormContext : FormContext<BattleResultDestroyedHeroesFormContext.State>
	{
		public readonly IntProperty FormTitleIconId = new IntProperty();
		public readonly StringProperty FormTitleText = new StringProperty();
		public readonly StringProperty TotalHeroesDestroyedTitle = new StringProperty();
		public readonly IntProperty TotalHeroesDestroyedValue = new IntProperty();
		public readonly Collection<BattleResultDestroyedHeroItem> DestroyedHeroes = new Collection<BattleResultDestroyedHeroItem>();

		protected override void Initialize(UserReadContext user)
		{
			// Battle infos take priority. The troops path runs only when both of its lists are
			// non-empty; with neither, no rows are built.
			if (CurrentState.HeroBattleInfos.IsNullOrEmpty() == false)
				ProcessHeroBattleInfos();
			else if (CurrentState.HeroSquadsTroops.IsNullOrEmpty() == false && CurrentState.HeroSquadsOwners.IsNullOrEmpty() == false)
				ProcessTroopsAndUsers();
		}

		private void ProcessHeroBattleInfos()
		{
			// The first entry decides the title for the whole list, so the heading follows element
			// 0 even if later heroes differ.
			if (CurrentState.HeroBattleInfos[0].IsDeath)
				SetTitleDeadHeroes();
			else
				SetTitleDetectedHeroes();

			int heroesCount = CurrentState.HeroBattleInfos.Count;
			SetTotalHeroesCount(heroesCount);

			// Only owners whose note is not yet in AppModel.UserNotes are requested, because the
			// row setter reads each owner's note from that cache.
			List<long> notExistedUserIdNotes = CurrentState.HeroBattleInfos.Where(hbi => AppModel.UserNotes.Contains(hbi.UserId) == false).Select(hbi => hbi.UserId).ToList();

			GetNotesAndSetData(notExistedUserIdNotes, heroesCount, (heroItem, heroId) =>
			{
				heroItem.Set(AppModel.UserNotes[CurrentState.HeroBattleInfos[heroId].UserId], CurrentState.HeroBattleInfos[heroId]);
			});
		}

		private void ProcessTroopsAndUsers()
		{
			SetTitleDetectedHeroes();

			// The count comes from HeroSquadsTroops, and each index is reused in HeroSquadsOwners,
			// so the owners list must be at least as long. For example, troops [t0, t1] with
			// owners [u5, u9] give row 0 from u5's note and t0, and row 1 from u9's note and t1.
			int heroesCount = CurrentState.HeroSquadsTroops.Count;
			SetTotalHeroesCount(heroesCount);

			List<long> notExistedUserIdNotes = CurrentState.HeroSquadsOwners.Where(userId => AppModel.UserNotes.Contains(userId) == false).ToList();

			GetNotesAndSetData(notExistedUserIdNotes, heroesCount, (heroItem, heroId) =>
			{
				heroItem.Set(AppModel.UserNotes[CurrentState.HeroSquadsOwners[heroId]], CurrentState.HeroSquadsTroops[heroId]);
			});
		}

		private void SetTitleDeadHeroes()
		{
			FormTitleText.Set(Localizer.Instance.Localize("forms-BattleResultDestroyedHeroes_title"));
			FormTitleIconId.Set(0);
		}

		private void SetTitleDetectedHeroes()
		{
			FormTitleText.Set(Localizer.Instance.Localize("forms-BattleResultDestroyedHeroes_detectedTitle"));
			FormTitleIconId.Set(1);
		}

		private void SetTotalHeroesCount(int count)
		{
			TotalHeroesDestroyedTitle.Set(Localizer.Instance.Localize("forms-BattleResultDestroyedHeroes_scrollFrameTotalDestroyed"));
			TotalHeroesDestroyedValue.Set(count);
		}

		/// <summary>
		/// Rows are built only inside the success callback, so DestroyedHeroes keeps its previous
		/// contents if the note request fails. The command is executed even when no notes are
		/// missing.
		/// </summary>
		private void GetNotesAndSetData(List<long> notExistedUserIdNotes, int heroesCount, Action<BattleResultDestroyedHeroItem, int> heroItemSetter)
		{
			new UserGetNotesCmd(notExistedUserIdNotes).IfOk(cmd =>
			{
				List<BattleResultDestroyedHeroItem> destroyedHeroes = new List<BattleResultDestroyedHeroItem>();
				for (int heroId = 0; heroId < heroesCount; heroId++)
				{
					BattleResultDestroyedHeroItem heroItem = new BattleResultDestroyedHeroItem();
					heroItemSetter(heroItem, heroId);
					destroyedHeroes.Add(heroItem);
				}
				DestroyedHeroes.Set(destroyedHeroes);

			}).Execute();
		}

		/// <summary>
		/// Expects either HeroBattleInfos, or HeroSquadsTroops together with HeroSquadsOwners
		/// aligned by index.
		/// </summary>
		public class State
		{
			public List<BattleResult.HeroBattleInfo> HeroBattleInfos;

			public List<Troops> HeroSquadsTroops;
			public List<long> HeroSquadsOwners;
		}
	}
}
