/*
 * Bundles a user record with the per-feature wrapper objects that the rest of the model uses to
 * read and change it. The constructor builds a small core set for every user and returns early for
 * residents, so for a resident most feature fields stay null and callers must check them before
 * use. Wrappers receive this while the constructor is still running, which fixes an order: later
 * fields are still null at that point, so a wrapper must not read them in its own constructor.
 * Hero is created early but initialized last, once every field is set.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Clan;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Invitation;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.LoyalityProgram;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Misc.Treasures;
using Assets.Model.Base.Gameplay.Occupation;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Raids;
using Assets.Model.Base.Gameplay.ResourcesConversion;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Shop;
using Assets.Model.Base.Gameplay.Shop.BlackMarket;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay {
    public class UserWrapper {
        public readonly User User;
        /// <summary>
        /// Stored as given, with no copy, so the caller's list and this field are the same object.
        /// </summary>
        public readonly List<long> FriendIds;
        /// <summary>
        /// When true, only Resources, Sector, Experience, Normalization and Hero are created, and
        /// Hero.Initialize is not called.
        /// </summary>
        public readonly bool IsResident;

        #region User

        public readonly ResourceWrapper Resources;
        public readonly MessageWrapper Messages;
        public readonly ClanWrapper Clan;
        public readonly KnownUserWrapper KnownUsers;
        public readonly SectorWrapper Sector;
        public readonly DrawingWrapper Drawings;
        public readonly WorkerWrapper Workers;
        public readonly StatsWrapper Stats;
        public readonly QuestWrapper Quests;
        public readonly TechnologyWrapper Technologies;
        public readonly TroopsWrapper Troops;
        public readonly TradingWrapper Trading;
        public readonly TreasureWrapper Treasure;
        public readonly UnitWrapper Units;
        public readonly ShopWrapper Shop;
        public readonly ConstructionWrapper Construction;
        public readonly BuyingWrapper Buying;
        public readonly ExperienceWrapper Experience;
        public readonly LocationWrapper Locations;
        public readonly NormalizationWrapper Normalization;
        public readonly RaidWrapper Raid;
        public readonly AllianceWrapper Alliance;
        public readonly BlackMarketWrapper BlackMarket;
        public readonly GameSettingsWrapper GameSettings;
        public readonly LoyalityProgramWrapper LoyalityProgram;
        public readonly ResourcesConversionWrapper ResourcesConversion;
        public readonly InvitationWrapper Invitation;
        public readonly ItemsWrapper Items;
        public readonly HeroWrapper Hero;
        public readonly OccupationWrapper Occupation;
        public readonly ArtifactWrapper Artifact;
        public readonly UserCyborgWrapper Cyborg;
        public readonly EntityEffectsManager EntityEffects;
        public readonly UserInteractionsManager UserInteractions;
        #endregion


        public UserWrapper(User user, List<long> friendIds, bool isResident) {
            User = user;
            FriendIds = friendIds;
            IsResident = isResident;
            Resources = new ResourceWrapper(user);
            // Sector is built before the resident check, and Locations later receives this same
            // instance directly.
            Sector = new SectorWrapper(user, this);
            Experience = new ExperienceWrapper(user, this);
            Normalization = new NormalizationWrapper(user);
            Hero = new HeroWrapper(user, this);

            // Residents stop here, leaving every field below null, including Quests and Alliance.
            if (IsResident) {
                return;
            }

            Messages = new MessageWrapper(user);
            Clan = new ClanWrapper(user, this);
            KnownUsers = new KnownUserWrapper(user, this);
            Drawings = new DrawingWrapper(user);
            Stats = new StatsWrapper(user);
            Quests = new QuestWrapper(user, this);
            Technologies = new TechnologyWrapper(user, this);
            Items = new ItemsWrapper(user, this);
            Workers = new WorkerWrapper(user, this);
            Artifact = new ArtifactWrapper(user, this);
            Construction = new ConstructionWrapper(user);
            Alliance = new AllianceWrapper(user);
            EntityEffects = new EntityEffectsManager(user, this);
            Troops = new TroopsWrapper(user, this);
            Trading = new TradingWrapper(user, this);
            Treasure = new TreasureWrapper(user, this);
            Units = new UnitWrapper(user, this);
            Shop = new ShopWrapper(user, this);
            Buying = new BuyingWrapper(user, this);
            // Depends on Sector having been assigned above; moving this line before Sector would
            // pass null.
            Locations = new LocationWrapper(user, Sector);
            Raid = new RaidWrapper(user);
            BlackMarket = new BlackMarketWrapper(user, this);
            GameSettings = new GameSettingsWrapper(user);
            LoyalityProgram = new LoyalityProgramWrapper(user, this);
            // Takes the Resources instance created above, not the whole wrapper.
            ResourcesConversion = new ResourcesConversionWrapper(user, Resources);
            Invitation = new InvitationWrapper(user);
            Occupation = new OccupationWrapper(user, this);
            Cyborg = new UserCyborgWrapper(user, this);
            // Created after every other feature wrapper, so all of them are assigned when it
            // receives this.
            UserInteractions = new UserInteractionsManager(this);
            // Runs last so that the hero wrapper sees a fully populated wrapper. Its constructor
            // above only had the fields assigned before it, such as Resources, Sector, Experience
            // and Normalization.
            Hero.Initialize(this);
        }
    }
}
