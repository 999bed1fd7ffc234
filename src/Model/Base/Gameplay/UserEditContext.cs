/*
 * Gives code that changes a user's data one object that exposes each editable part of that user,
 * with every accessor read from the same UserWrapper held by the base read context. The first edit
 * context created on a thread becomes that thread's Current and is cleared when it is disposed, so
 * code further down can reach the open context without having it passed in. The update methods
 * merge server copies of user and alliance data into the model through this context.
 */
using System;
using System.Security.Cryptography;

using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Clan;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;		// Using static data of known users.
using Assets.Model.Base.Gameplay.Static.Data;	// Using static data of known users.
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Misc.Treasures;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Shop;
using Assets.Model.Base.Gameplay.Raids;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.LoyalityProgram;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.ResourcesConversion;
using Assets.Model.Base.Gameplay.ResourcesConversion.Data;

using Assets.Model.Base.Gameplay.Invitation;

using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Gameplay.Alliances.Data;

using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Occupation;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Artifacts.Data;


namespace Assets.Model.Base.Gameplay
{
	/// <summary>
	/// Context for accessing and changing user data.
	/// </summary>
	public class UserEditContext : UserReadContext
	{
		#region Constructors

		/// <summary>
		/// Each thread has its own value, so contexts on different threads never see each other as
		/// Current.
		/// </summary>
		[ThreadStatic] private static UserEditContext _current;

		/// <summary>
		/// This constructor does not register the context as Current.
		/// </summary>
		protected UserEditContext()
		{
		}

		/// <summary>
		/// The context registers itself only when no context is current on this thread, so a nested
		/// context leaves the outer one in place.
		/// </summary>
		public UserEditContext(UserWrapper wrapper, bool allowNestedContext = false, bool tryEnter = false) :
            base(wrapper, allowNestedContext, tryEnter)
		{
			if (_current == null)
				_current = this;
		}
		#endregion
		#region Data accessors
		/// <summary>
		/// Each accessor reads from Wrapper on every call; nothing is cached here.
		/// </summary>
		public ResourceWrapper Resources { get { return Wrapper.Resources; } }

		public MessageWrapper Messages { get { return Wrapper.Messages; } }
		public ClanWrapper Clan { get { return Wrapper.Clan; } }

		public KnownUserWrapper KnownUsers { get { return Wrapper.KnownUsers; } }
		public SectorWrapper Sector { get { return Wrapper.Sector; } }

		public DrawingWrapper Drawings { get { return Wrapper.Drawings; } }
		public WorkerWrapper Workers { get { return Wrapper.Workers; } }
		public StatsWrapper Stats { get { return Wrapper.Stats; } }
		public QuestWrapper Quests { get { return Wrapper.Quests; } }
        public TechnologyWrapper Technologies { get { return Wrapper.Technologies; } }

		public TroopsWrapper         Troops         { get { return Wrapper.Troops; } }
		public TradingWrapper        Trading        { get { return Wrapper.Trading; } }
		public TreasureWrapper       Treasure       { get { return Wrapper.Treasure; } }
		public UnitWrapper           Units          { get { return Wrapper.Units; } }
		public ShopWrapper           Shop           { get { return Wrapper.Shop; } }
		public LocationWrapper       Locations      { get { return Wrapper.Locations; } }
		public ConstructionWrapper   Construction   { get { return Wrapper.Construction; } }
		/// <summary>
		/// Some property names differ from the wrapper members they read: Raids reads Raid,
		/// ArtifactData reads Artifact and CyborgData reads Cyborg.
		/// </summary>
		public RaidWrapper           Raids          { get { return Wrapper.Raid; } }
		public AllianceWrapper		 Alliance		{ get { return Wrapper.Alliance; } }
		public BlackMarketWrapper    BlackMarket    { get { return Wrapper.BlackMarket; } }
		public GameSettingsWrapper   GameSettings   { get { return Wrapper.GameSettings; } }
		public LoyalityProgramWrapper LoyalityProgram { get { return Wrapper.LoyalityProgram; } }
		public ResourcesConversionWrapper ResourcesConversion { get { return Wrapper.ResourcesConversion; } }
		public InvitationWrapper Invitation { get { return Wrapper.Invitation; } }
		public ItemsWrapper Items                   { get { return Wrapper.Items; } }
        public HeroWrapper Hero                   { get { return Wrapper.Hero; } }
		public OccupationWrapper Occupation			{ get { return Wrapper.Occupation; } }
        public ArtifactWrapper ArtifactData         { get { return Wrapper.Artifact; } }
        public UserCyborgWrapper CyborgData         { get { return Wrapper.Cyborg; } }
        public ExperienceWrapper Experience		    { get { return Wrapper.Experience; } }
        public NormalizationWrapper Normalization		    { get { return Wrapper.Normalization; } }
        /// <summary>
        /// This is null when no edit context is open on the calling thread.
        /// </summary>
        public static UserEditContext Current { get { return _current; } }

        #endregion

        public override void Dispose()
        {
            // Current is cleared only by the context that set it, so disposing a nested context
            // keeps the outer one registered. The base Dispose runs afterwards.
            if (_current == this)
                _current = null;
            base.Dispose();
        }

		/// <summary>
		/// Merges the server copy into the data, or takes it when there is none yet.
		/// </summary>
		public void Update<T>(ref T data, T other) where T : class, IUpdatable<T>
		{
			// The data is passed by ref so the helper can replace it as well as merge into it.
			UpdatableUtils.Update(this, ref data, other);
		}

		public void UpdateOnFullUserRefresh(UserGameData userGameData)
		{
			// A full refresh replaces the user's game data state from the server copy through this
			// context.
			Wrapper.User.GameData.Update(this, userGameData);
		}

		public void UpdateOnFullAllianceRefresh(AllianceResponseDto dto)
		{
			// The user's own alliance data is updated first, then the known alliances from the
			// same response.
			Alliance.Update(this, dto.AllianceGameData);
			Alliance.KnownAlliances.UpdateOnFullAllianceRefresh(this, dto);
		}
	}
}
