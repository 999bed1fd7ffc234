/*
 * Builds the view-model for one unit card in a shop list, where the same card serves plain buying,
 * the black market, two hospital variants and mutation in an emitter. The constructor fixes the
 * content type, and Initialize copies it and the unit type into bindable properties. Refresh fills
 * the name, combat stats and availability, then calls RefreshOnNormalized, which picks the
 * counting method for that content type. Counts are recomputed on buyability changes and on
 * normalized updates; OnOpenCallback opens the buying form with a source that matches the content
 * type.
 */
using System;
using System.Linq;

using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Locations;

using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.UnitInfo;

using UnityEngine;

using Resources = Assets.Model.Base.Gameplay.Common.Resources;

namespace Assets.ViewModel.Base.Forms.UnitShop
{
    public class UnitShopItemContext : RefreshableContext
    {
        /// <summary>
        /// Numeric values are stored in ContentTypeProperty and compared as ints in every switch,
        /// so renumbering them changes nothing as long as all cases use the enum casts.
        /// </summary>
        public enum ContentType
        {
            Simple = 0,
            BlackMarket = 1,
            Hospital = 2,
            Mutation = 3,
            SuperHospital = 4,
        }

        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Attack = new StringProperty();
        public readonly StringProperty Defense = new StringProperty();
        public readonly StringProperty EffectiveDefenceType = new StringProperty();
        public readonly StringProperty EffectiveDefenceTypeIcon = new StringProperty();
        public readonly StringProperty ReconDefense = new StringProperty();
        public readonly StringProperty CrystalPrice = new StringProperty();
        public readonly StringProperty HospitalDiscount = new StringProperty();
        public readonly StringProperty HospitalPrice = new StringProperty();
        public readonly LongProperty AvailableCount = new LongProperty();
        public readonly LongProperty HasCount = new LongProperty();
        public readonly StringProperty CanNotBuyLabel = new StringProperty();
        public readonly BoolProperty IsAttackingUnit = new BoolProperty();
        public readonly BoolProperty IsDefensiveUnit = new BoolProperty();
        public readonly BoolProperty IsReconUnit = new BoolProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly StringProperty TypeSprite = new StringProperty();
        public readonly IntProperty GroupIconIndex = new IntProperty();
        public readonly StringProperty TroopType = new StringProperty();
        public readonly IntProperty TypeId = new IntProperty();
        public readonly Property<SceneObjectType> Type = new Property<SceneObjectType>();
        public readonly Property<BlackMarketTroopsType> BlackMarketType = new Property<BlackMarketTroopsType>();
        /// <summary>
        /// Holds the int value of _contentType once Initialize has run; Refresh,
        /// RefreshOnNormalized and OnOpenCallback branch on this property rather than on the field.
        /// </summary>
        public readonly IntProperty ContentTypeProperty = new IntProperty();
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly BoolProperty IsBundleImage = new BoolProperty();

        /// <summary>
        /// The three emitter fields are only set by the mutation constructor and only read by the
        /// Mutation paths; for other content types they keep their defaults.
        /// </summary>
        private readonly long _emitterId;
        private readonly int _emitterLvl;
        private readonly bool _isHeroSquad;
        private readonly SceneObjectType _sot;
        private readonly ContentType _contentType;


        public UnitShopItemContext(SceneObjectType type, ContentType contentType = ContentType.Simple)
        {
            _sot = type;
            _contentType = contentType;
        }

        /// <summary>
        /// Always produces a Mutation card bound to one emitter location, whose id
        /// RefreshMutationCounts uses to find that location in the cached list.
        /// </summary>
        public UnitShopItemContext(SceneObjectType type, long emitterId, int emitterLvl, bool isHeroSquad)
            : this(type, ContentType.Mutation)
        {
            _emitterId = emitterId;
            _emitterLvl = emitterLvl;
            _isHeroSquad = isHeroSquad;
        }

        public SceneObjectType Sot { get { return _sot; } }

        protected override void Initialize(UserReadContext user)
        {
            ContentTypeProperty.Set((int)_contentType);
            // The rest of the setup runs only when Type.Set returns true, so a repeated Initialize
            // with an unchanged type does not resubscribe or reset the icon.
            if (Type.Set(_sot))
            {
                TypeId.Set(Type.Value.Id);
                if (_contentType == ContentType.BlackMarket)
                {
                    BlackMarketType.Set(StaticData.Current.BlackMarketData.GetTroopsType(_sot.Id));
                }
                // Resubscribing after Type has a value matters because Subscribe returns early
                // while Type.Value is null.
                MarkAsDirtyAndResubscribe();
                // The icon always comes from the level-1 graphics entry, whatever level the unit
                // has.
                IconUrl.Set(_sot.GraphicsInfo.LevelDictionary[1].FrameName);
                var troopTypeId = (TroopsTypeId)_sot.Id;
                IsBundleImage.Set(troopTypeId.IsMutant() || troopTypeId.IsImperial() || troopTypeId.IsSpecialForce());
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Without a type there is no buying object to listen to, so the card stays
            // unsubscribed.
            if (Type.Value == null)
            {
                return;
            }
            // Buyability changes of this unit type trigger a refresh, which recomputes IsAvailable
            // for the default content type.
            Subscriber.Enable(user.Buying.GetBuyingObject(Type).BuyableOnChanged);

            Subscriber.EnableOnNormalized(user);
        }

        protected override void RefreshFake()
        {
            // Fills fixed literal values without reading any user data, so the card can be shown
            // with no UserReadContext.
            Name.Set("Кот");
            Attack.Set(60);
            Defense.Set(1800);
            IsAttackingUnit.Set(true);
            IsAvailable.Set(true);
            AvailableCount.Set(0);
            HasCount.Set(0);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (Type.Value == null)
            {
                return;
            }

            Name.Set((string)Type.Value.Name);
            RefreshUnitKindInfo(user);

            // Availability rule per content type: black market checks the account level, hospitals
            // are always available, mutation checks the group against the emitter level, and the
            // plain shop checks the buyable lock.
            switch (ContentTypeProperty.Value)
            {
                case (int)ContentType.BlackMarket:
                    IsAvailable.Set(StaticData.Current.BlackMarketData.IsAvailableForBuying(Type.Value, user.RawGameData.Account.Level));
                    SetUnitTypeInfo();
                    break;
                case (int)ContentType.Hospital:
                case (int)ContentType.SuperHospital:
                    IsAvailable.Set(true);
                    SetUnitTypeInfo();
                    break;
                case (int)ContentType.Mutation:
                    // Mutation skips SetUnitTypeInfo, so TroopType and GroupIconIndex stay unset
                    // for mutation cards.
                    IsAvailable.Set(TroopsConversionHelper.CheckIsMutationAvailable(Type.Value.TroopsInfo.GroupId, _emitterLvl));
                    break;
                default:
                    IsAvailable.Set(!user.Buying.GetBuyingObject(Type).Buyable.IsLocked);
                    break;
            }

            // The label is only written when the unit is unavailable; an available unit keeps
            // whatever label it had before.
            if (!IsAvailable.Value)
            {
                CanNotBuyLabel.Set(ContentTypeProperty.Value == (int)ContentType.Mutation
                    ? TroopsInEmitterHelper.GetUnavailableMutationDescription(Type.Value.TroopsInfo.GroupId)
                    : Model.Base.Common.Localization.Localizer.Instance.Localize("forms-UnitShopItemCell-canNotBuy"));
            }

            // Counts are recomputed here as well as on normalized updates, so a full refresh never
            // shows stale counts.
            RefreshOnNormalized(user);
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            if (ContentTypeProperty.Value == (int)ContentType.Mutation)
            {
                RefreshMutationCounts(user);
            }
            else
            {
                RefreshCounts(user);
            }
        }

        /// <summary>
        /// Fills the localized group name and an icon index shared by each base group and its "2"
        /// variant: infantry 0, armoured 1, artillery 2, aerospace 3. Any other group leaves
        /// GroupIconIndex as it was.
        /// </summary>
        private void SetUnitTypeInfo()
        {
            TroopType.Set(Type.Value.TroopsInfo.GroupId.GetLocalizedName());

            switch (Type.Value.TroopsInfo.GroupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    GroupIconIndex.Set(0);
                    break;
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    GroupIconIndex.Set(1);
                    break;
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    GroupIconIndex.Set(2);
                    break;
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    GroupIconIndex.Set(3);
                    break;
            }
        }

        /// <summary>
        /// Exactly one of the three kind flags is true for a given kind, and only the matching stat
        /// text and sprite are written; the other stat properties keep earlier values.
        /// </summary>
        private void RefreshUnitKindInfo(UserReadContext user)
        {
            var kindId = Type.Value.TroopsInfo.KindId;

            IsAttackingUnit.Set(kindId == TroopsKindId.Attacking);
            IsDefensiveUnit.Set(kindId == TroopsKindId.Defensive);
            IsReconUnit.Set(kindId == TroopsKindId.Recon);

            var troopTypeId = Type.Value.Id;

            if (IsAttackingUnit)
            {
                Attack.Set(user.EntityEffects.GetTroopStat(troopTypeId, EntityStatKindId.TroopsAttack).GetValueText(true, round: true));
                TypeSprite.Set("attack_icon");
            }
            else if (IsDefensiveUnit)
            {
                // Defensive units show the defense stat that is most effective, and its stat kind
                // is mapped to the troop group it defends against for the name and icon.
                var stat = user.EntityEffects.GetMostEffectiveDefStat(troopTypeId);
                var groupId = stat.StatKindId.ToDefenseTroopsGroupId();
                EffectiveDefenceType.Set(groupId.GetLocalizedName());
                EffectiveDefenceTypeIcon.Set(groupId.GetSpriteName());

                Defense.Set(stat.GetValueText(true, round: true));
                TypeSprite.Set("defence_icon");
            }
            else if (IsReconUnit)
            {
                ReconDefense.Set(user.EntityEffects.GetTroopStat(troopTypeId, EntityStatKindId.TroopsIntelligence).GetValueText(true, round: true));
                TypeSprite.Set("spy_action_icon");
            }
        }

        /// <summary>
        /// Counts for a mutation card: HasCount is how many units of this type sit in the emitter,
        /// and AvailableCount is how many the tower antigen load can convert, capped at HasCount.
        /// For example, a load of 1000 with 300 antigen per unit gives 3, and with 2 units present
        /// the card shows 2.
        /// </summary>
        public void RefreshMutationCounts(UserReadContext user)
        {
            // Assumes the emitter id is in the cached locations; Find yields null otherwise.
            var location = user.Locations.CachedLocations.Find(cachedLocation => _emitterId == cachedLocation.Id);
            var towersLoad = location.GameData.TowerData.Antigen;
            // Antigen cost per unit is read from level 1 and taken as an absolute value, so a
            // negative stored cost counts as positive.
            var antigenPerUnit = Math.Abs((int)Type.Value.TroopsInfo.GetLevelInfo(1).Antigen);
            // The last two arguments are opposites, so the count covers either hero-squad troops
            // or non-hero troops, never both.
            var emittedUnits = TroopsInEmitterHelper.GetTroopsInEmitter(user, location, _isHeroSquad, !_isHeroSquad);

            var troopsInEmitter = emittedUnits[Type.Value];
            // A null total counts as zero units in the emitter.
            var hasCount = troopsInEmitter.TotalCount.HasValue ? troopsInEmitter.TotalCount.Value : 0;
            var availableCount = (long)Math.Floor(towersLoad / antigenPerUnit);

            HasCount.Set(hasCount);
            AvailableCount.Set(availableCount > hasCount ? hasCount : availableCount);
        }

        /// <summary>
        /// HasCount adds the known count by type to the troops in this user's bunker.
        /// AvailableCount comes either from a content-type limit (hospital losses) or, when no
        /// limit was set, from how many units the current resources can pay for.
        /// </summary>
        public void RefreshCounts(UserReadContext user)
        {
            var knowledgeBase = user.Troops.Get().CountByType;
            var reals = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserInBunker);
            var hasCount = knowledgeBase.ContainsKey(Type.Value.Id) ? knowledgeBase[Type.Value.Id] : 0;
            hasCount += reals.ContainsKey(Type.Value.Id) ? reals[Type.Value.Id] : 0;
            HasCount.Set(hasCount);

            var available = user.Resources.Raw;
            // -1 marks that no limit was set; only the Hospital and SuperHospital branches replace
            // it with a losses count.
            var maxCount = -1d;
            Resources rate;
            int hospitalDiscount = 0;
            // Only the black market sets a finite per-type cap; for the other types infinity
            // leaves the resource limits alone in the Min below.
            var bmMaxCount = float.PositiveInfinity;

            switch (ContentTypeProperty.Value)
            {
                case (int)ContentType.BlackMarket:
                    // Black market prices are in gold only, so the rate is turned into a Resources
                    // value with just GoldMoney.
                    rate = Resources.FromGoldMoney(user.Shop.GetBlackMarketPrice((int)BlackMarketType.Value.TroopsTypeId, null).GoldMoney);
                    bmMaxCount = StaticData.Current.BlackMarketData.TroopTypes.Single(t => (int)t.TroopsTypeId == Type.Value.Id).MaxCount;
                    break;
                case (int)ContentType.Hospital:
                    rate = user.Shop.GetResurrectionPrice(Type.Value.Id);
                    hospitalDiscount = user.Shop.GetResurrectionDiscount();
                    maxCount = user.Troops.GetLossesCount(user, Type.Value.Id);
                    break;
                case (int)ContentType.SuperHospital:
                    rate = user.Shop.GetResurrectionPrice(Type.Value.Id);
                    // special case for wonder in order to avoid saving losses data in key-value storage
                    hospitalDiscount = user.Troops.GetSuperHospitalDiscount();
                    maxCount = user.Troops.WonderBattleLosses.TroopsLosses.GetCountById(Type.Value.Id);
                    break;
                default:
                    rate = user.Shop.GetPrice(Type.Value, 1);
                    break;
            }

            // Float comparison with a tolerance instead of equality, testing whether maxCount
            // still holds the -1 marker.
            if (Math.Abs(maxCount + 1) < 1e-4)
            {
                if (!available.CanSubstract(rate))
                {
                    maxCount = 0;
                }
                else
                {
                    // Takes the smallest quotient of held over needed amount across the five
                    // resources, skipping any the price does not use. For example, 250 gold
                    // against a price of 100 gold and no other cost gives 2 after the int cast
                    // below.
                    maxCount = Mathf.Min((float)(rate.GoldMoney > 0 ? available.GoldMoney / rate.GoldMoney : double.PositiveInfinity),
                        (float)(rate.Money > 0 ? available.Money / rate.Money : double.PositiveInfinity),
                        (float)(rate.Titanite > 0 ? available.Titanite / rate.Titanite : double.PositiveInfinity),
                        (float)(rate.Uranium > 0 ? available.Uranium / rate.Uranium : double.PositiveInfinity),
                        (float)(rate.Biochips > 0 ? available.Biochips / rate.Biochips : double.PositiveInfinity),
                        bmMaxCount);
                }
            }

            // The discount and discounted price are only written for hospital types with a
            // non-zero discount; otherwise both properties keep earlier values.
            if (hospitalDiscount != 0)
            {
                HospitalDiscount.Set(string.Format(Localizer.Instance.Localize("forms-blackMarket-hospitalDiscountFormat"), hospitalDiscount));
                HospitalPrice.Set((int)user.Shop.GetResurrectionPriceWithDiscount(Type.Value.Id, 1, hospitalDiscount).GoldMoney);
            }

            CrystalPrice.Set(rate.GoldMoney);
            // The int cast truncates any fractional resource quotient toward zero.
            AvailableCount.Set((int)maxCount);
        }

        /// <summary>
        /// Opens the buying form with a unit source matching the content type; upgradable units in
        /// the plain shop get their own source.
        /// </summary>
        public void OnOpenCallback()
        {
            var source = UnitWrapperReadOnly.UnitSource.Default;
            var type = Type.Value;

            if (ContentTypeProperty.Value == (int)ContentType.BlackMarket)
            {
                source = UnitWrapperReadOnly.UnitSource.BlackMarket;
            }
            else if (ContentTypeProperty.Value == (int)ContentType.Hospital)
            {
                source = UnitWrapperReadOnly.UnitSource.Hospital;
            }
            else if (ContentTypeProperty.Value == (int)ContentType.SuperHospital)
            {
                source = UnitWrapperReadOnly.UnitSource.SuperHospital;
            }
            else if (ContentTypeProperty.Value == (int)ContentType.Mutation)
            {
                // Nothing opens for a mutation card the player cannot use.
                if (!IsAvailable.Value)
                {
                    return;
                }

                source = UnitWrapperReadOnly.UnitSource.Mutation;
                // The form is opened for the mutant form of this unit type, and the emitter id and
                // hero-squad flag are passed so the form works on that emitter.
                type = StaticData.GetObjectType((int)((TroopsTypeId)type.Id).ToMutant());
                AppViewModel.Forms.Open(FormType.UnitBuyingForm,
                    new UnitInfoContext.State(type, source, null, TroopsOwnerType.Own, _emitterId, _isHeroSquad));

                return;
            }
            else
            {
                if (((TroopsTypeId)type.Id).IsUpgradableUnit())
                {
                    source = UnitWrapperReadOnly.UnitSource.UpgradableUnit;
                }
            }

            AppViewModel.Forms.Open(FormType.UnitBuyingForm,
                new UnitInfoContext.State(type, source, null, TroopsOwnerType.Own, false));
        }
    }
}
