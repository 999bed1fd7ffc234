/*
 * Fills the hero and squad panel of a battle report for one side of a fight. Each public Set
 * method picks a layout through HeroFramesState: one main hero, a group of other heroes, or both.
 * It then sets the hero avatar, death status, troop counts and attack and defense totals that
 * layout needs. It also stores a click action that OnClick later runs to open losses, a squad
 * review or the destroyed-heroes form. Most of these methods start from Reset, so only the
 * properties they set are current. SetRecon and SetReinforcements skip Reset and leave other
 * values as they were.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Plugins.Runtime.Library.Extensions;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Forms;
using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Controls
{
    public class BattleReportHeroTroopContext : SimpleContext
    {
        /// <summary>
        /// Stored in HeroFramesState as ints; the literal 0 used in SetFirstSide and SetOneHero is
        /// OneMainHero.
        /// </summary>
        private enum HeroFramesVisibility
        {
            OneMainHero        = 0,
            MultipleOtherHeroes= 1,
            Both               = 2
        }

        public readonly BoolProperty IsVisible = new BoolProperty();
        public readonly IntProperty HeroFramesState = new IntProperty();
        public readonly StringProperty HeroUrl = new StringProperty();
        public readonly IntProperty HeroLevel = new IntProperty();
        public readonly StringProperty HeroStatusText = new StringProperty();
        public readonly BoolProperty HeroIsDead = new BoolProperty();

        public readonly LongProperty SquadUnitsLostSingle = new LongProperty();
        /// <summary>
        /// Usually the total troop count, but SetSecondHeroHasSquad stores 1 or 0 here as a
        /// has-squad flag.
        /// </summary>
        public readonly StringProperty SquadUnitsTotalSingle = new StringProperty();

        public readonly IntProperty EquipmentDurabilityLost = new IntProperty();
        public readonly StringProperty DurabilityLostText = new StringProperty();
        public readonly BoolProperty AnyItemBroken = new BoolProperty();

        public readonly LongProperty SquadUnitsSingle = new LongProperty();

        public readonly IntProperty HeroesNum = new IntProperty();
        public readonly LongProperty SquadUnitsMultiple = new LongProperty();

        public readonly LongProperty TotalHeroSquadsAttackSingle = new LongProperty();
        public readonly LongProperty TotalHeroSquadsAvgDefenseSingle = new LongProperty();

        public readonly LongProperty TotalHeroSquadsAttackMultiple = new LongProperty();
        public readonly LongProperty TotalHeroSquadsAvgDefenseMultiple = new LongProperty();

        /// <summary>
        /// Set by the last Set call and cleared by Reset; null means a click does nothing.
        /// </summary>
        private System.Action _onClickAction;

		public BattleReportHeroTroopContext()
		{
		}

        public void SetFirstSide([NotNull] UserReadContext user, Troops initial, Troops losses, BattleResult.HeroBattleInfo heroBattleInfo, bool heroHasBrokenItems, int equipmentDurabilityLost, long messageId)
        {
            Reset();

            // The panel stays hidden only when there are neither troops nor hero info.
            if (initial == null || initial.IsEmpty)
            {
                if (heroBattleInfo == null)
                {
                    return;
                }
            }

            HeroFramesState.Set(0);

            SetCommonSingleHeroData(heroBattleInfo);

            // Without an initial count, both single counts stay at the zero Reset gave them.
            if (heroBattleInfo.TroopsInitialCount != null)
            {
                long troopsCount = heroBattleInfo.TroopsInitialCount.Value;
                SquadUnitsTotalSingle.Set(troopsCount);
                SquadUnitsLostSingle.Set(heroBattleInfo.TroopsLossesCount ?? 0);
            }

            EquipmentDurabilityLost.Set(equipmentDurabilityLost);
            AnyItemBroken.Set(heroHasBrokenItems);

            // The lambda captures initial, messageId and heroBattleInfo, so the losses view opens
            // with the values from this call.
            _onClickAction = () =>
            {
                if (initial == null)
                {
                    return;
                }
                SendTroopsForm.BattleReportLosses(messageId, heroBattleInfo);
            };

            IsVisible.Set(true);
        }

        public void SetOneHero([NotNull] BattleResult.HeroBattleInfo battleInfo, bool hasSquad)
        {
            Reset();
            HeroFramesState.Set(0);
            SetSingleHeroDataForSecondSide(battleInfo, hasSquad);
            IsVisible.Set(true);
        }

        public void SetMultipleHeroes([NotNull] List<BattleResult.HeroBattleInfo> heroBattleInfos)
        {
            Reset();

            // An empty list leaves the panel hidden after Reset.
            if (heroBattleInfos.IsNullOrEmpty())
            {
                return;
            }

            HeroFramesState.Set((int)HeroFramesVisibility.MultipleOtherHeroes);
            
			// Example: three heroes, one dead, with losses 10, null and 5 give deadHeroes 1 and
			// unitsLost 15.
			int deadHeroes = heroBattleInfos.Count(info => info.IsDeath);
			long unitsLost = heroBattleInfos.Sum(info => info.TroopsLossesCount ?? 0);

            // The frame state is already set, but with no dead hero and no losses the panel stays
            // hidden.
            if (deadHeroes <= 0 && unitsLost <= 0)
                return;

            HeroesNum.Set(deadHeroes);
            SquadUnitsMultiple.Set(unitsLost);

            // Losses alone show the panel without a click action; the form opens only when a hero
            // died.
            if (heroBattleInfos.Count(info => info.IsDeath) > 0)
            {
                _onClickAction = () =>
                {
                    OpenDestroyedHeroesForm(heroBattleInfos);
                };
            }

            IsVisible.Set(true);
        }

		public void SetMainHeroAndReinforcementHeroes([NotNull] BattleResult.HeroBattleInfo mainHeroInfo, List<BattleResult.HeroBattleInfo> otherHeroesInfo, bool canHaveSquad)
		{
			Reset();

			if (mainHeroInfo == null)
			{
				return;
			}

			HeroFramesState.Set((int)HeroFramesVisibility.Both);

			// SetOneHero calls Reset again and sets the frame state to 0, so the Both state set
			// above applies only when other heroes have deaths or losses.
			if (otherHeroesInfo.IsNullOrEmpty())
			{
				SetOneHero(mainHeroInfo, canHaveSquad);
				return;
			}

			int deadHeroes = otherHeroesInfo.Count(info => info.IsDeath);
			long unitsLost = otherHeroesInfo.Sum(info => info.TroopsLossesCount ?? 0);

            if (deadHeroes <= 0 && unitsLost <= 0)
            {
                SetOneHero(mainHeroInfo, canHaveSquad);
                return;
            }

            SetSingleHeroDataForSecondSide(mainHeroInfo, canHaveSquad);
            HeroesNum.Set(deadHeroes);
            SquadUnitsMultiple.Set(unitsLost);

			if (otherHeroesInfo.Count(info => info.IsDeath) > 0) // Same condition as above
			{
				_onClickAction = () =>
				{
					OpenDestroyedHeroesForm(otherHeroesInfo);
				};
			}

			IsVisible.Set(true);
		}

		public void SetRecon(long reconnedSectorOwnerId, [NotNull] List<BattleResult.HeroBattleInfo> heroBattleInfos, bool needCombineHeroes)
		{
            // Visible whenever the list has entries, unlike SetMultipleHeroes, which also needs a
            // death or a loss.
            IsVisible.Set(!heroBattleInfos.IsNullOrEmpty());

			if (heroBattleInfos.IsNullOrEmpty())
			{
				return;
			}

            // The sector owner's hero is matched by UserId; if several entries match, only the
            // first is shown as the main hero.
            BattleResult.HeroBattleInfo currentAttackingHero = heroBattleInfos.FirstOrDefault(heroInfo => heroInfo.UserId == reconnedSectorOwnerId);

			if (needCombineHeroes)
			{
				HeroesNum.Set(heroBattleInfos.Count);
			}
			else
			{
                if (currentAttackingHero != null)
                {
                    SetHeroAvatarData(currentAttackingHero);
                }
                // Example: three entries, one matching the owner, give HeroesNum 2; with no match
                // it stays 3.
                HeroesNum.Set(heroBattleInfos.Count - (currentAttackingHero == null ? 0 : 1));
			}

			long totalUnitsCountValue = 0;
			long totalHeroSquadsAttack = 0;
			long totalHeroSquadsDefense = 0;

			for (int i = 0; i < heroBattleInfos.Count; i++)
			{
				BattleResult.HeroBattleInfo heroBattleInfo = heroBattleInfos[i];

				if (heroBattleInfo == null)
				{
					continue;
				}

				// The matched hero fills the single totals. Every other non-null entry adds to the
				// multiple totals, and so does every entry when combining.
				if (!needCombineHeroes && ReferenceEquals(currentAttackingHero, heroBattleInfo))
				{
					TotalHeroSquadsAttackSingle.Set(heroBattleInfo.TotalHeroSquadsAttack ?? 0);
					TotalHeroSquadsAvgDefenseSingle.Set(heroBattleInfo.TotalHeroSquadsDefense ?? 0);
					SquadUnitsSingle.Set(heroBattleInfo.TroopsInitialCount ?? 0);
				}
				else
				{
                       totalUnitsCountValue += (heroBattleInfo.TroopsInitialCount ?? 0);
                       totalHeroSquadsAttack += (heroBattleInfo.TotalHeroSquadsAttack ?? 0);
                       totalHeroSquadsDefense += (heroBattleInfo.TotalHeroSquadsDefense ?? 0);
				}
			}

			SquadUnitsMultiple.Set(totalUnitsCountValue);
			TotalHeroSquadsAttackMultiple.Set(totalHeroSquadsAttack);
			TotalHeroSquadsAvgDefenseMultiple.Set(totalHeroSquadsDefense);
			// Example: a matched owner hero with two others gives Both; with no others,
			// OneMainHero; when combining or with no match, MultipleOtherHeroes.
			HeroFramesState.Set(currentAttackingHero != null && !needCombineHeroes ? (int)(HeroesNum.Value == 0 ? HeroFramesVisibility.OneMainHero : HeroFramesVisibility.Both) : (int)HeroFramesVisibility.MultipleOtherHeroes);

            _onClickAction = () =>
            {
                // Filters by UserId, so every entry belonging to the sector owner is left out, not
                // just the first match; the filter runs at click time.
                List<BattleResult.HeroBattleInfo> destroyedHeroesBattleInfos = heroBattleInfos.Where(heroInfo => heroInfo.UserId != reconnedSectorOwnerId).ToList();

                OpenDestroyedHeroesForm(needCombineHeroes ? heroBattleInfos : destroyedHeroesBattleInfos);
            };
		}

		public void SetReinforcements(BattleResult.HeroBattleInfo heroInfo, Troops heroSquadTroops)
		{
            IsVisible.Set(heroInfo != null);

            if (heroInfo == null)
            {
                return;
            }

            SetHeroAvatarData(heroInfo);

            long troopsCount = heroInfo.TroopsInitialCount ?? 0;
			SquadUnitsTotalSingle.Set(troopsCount);
			TotalHeroSquadsAttackSingle.Set(heroInfo.TotalHeroSquadsAttack ?? 0);
			TotalHeroSquadsAvgDefenseSingle.Set(heroInfo.TotalHeroSquadsDefense ?? 0);

            // heroSquadTroops is read only when the click runs, and its CountByType is passed as
            // it is at that moment.
            _onClickAction = () => { SendTroopsForm.HeroSquadReview(heroInfo.UserId, heroSquadTroops.CountByType); };
		}

		public void OnClick()
        {
			if (_onClickAction != null)
			{
				_onClickAction();
			}
		}

        private void SetCommonSingleHeroData(BattleResult.HeroBattleInfo heroBattleInfo)
        {
            SetHeroAvatarData(heroBattleInfo);

            HeroIsDead.Set(heroBattleInfo.IsDeath);
            // The status text key is chosen from the death flag just stored.
            HeroStatusText.Set(Localizer.Instance.Localize((HeroIsDead.Value ? "forms-battleResultReport_heroKilled" : "forms-battleResultReport_heroSurvived")));
        }

        private void SetHeroAvatarData(BattleResult.HeroBattleInfo heroBattleInfo)
		{
            HeroLevel.Set(heroBattleInfo.HeroLevel);
            HeroUrl.Set(HeroWrapperReadOnly.GetHeroSkinType(heroBattleInfo.HeroSkinTypeId).UrlSmall);
        }

        private void SetSingleHeroDataForSecondSide(BattleResult.HeroBattleInfo heroBattleInfo, bool canHaveSquad)
        {
            SetCommonSingleHeroData(heroBattleInfo);
            SquadUnitsLostSingle.Set(heroBattleInfo.TroopsLossesCount ?? 0);
            SetSecondHeroHasSquad(canHaveSquad);
        }

        public void SetSecondHeroHasSquad(bool value)
        {
            // Only a flag: 1 when the hero may have a squad, 0 otherwise.
            SquadUnitsTotalSingle.Set(value ? 1 : 0);
        }

        private void Reset()
        {
            // Hero level, picture, status and the multiple-hero totals are not cleared here, so
            // each setter overwrites the ones it uses.
            IsVisible.Set(false);
            _onClickAction = null;

            SquadUnitsTotalSingle.Set(0);
            SquadUnitsLostSingle.Set(0);
        }

		private static void OpenDestroyedHeroesForm(List<BattleResult.HeroBattleInfo> battleInfos)
		{
			// The list is handed over as is, so the form works with the same list instance.
			AppViewModel.Forms.Open(FormType.BattleResultDestroyedHeroesForm, new BattleResultDestroyedHeroesFormContext.State { HeroBattleInfos = battleInfos });
		}
	}
}
