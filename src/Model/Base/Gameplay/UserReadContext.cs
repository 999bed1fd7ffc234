/*
 * Provides scoped, per-thread access to one user's data. Opening a context locks the user
 * wrapper's monitor, unless that wrapper is already the thread's current context, and records the
 * context as current. Its read-only views forward straight to the wrapper. Dispose restores the
 * previous context, releases the lock and logs a warning when waiting plus processing took too
 * long. Contexts that took a lock must be disposed in reverse order of opening on the same thread,
 * because each one restores only the context it replaced.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.Users.Data;
using UnityEngine;
using System.Diagnostics;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Artifacts;
using Assets.Model.Base.Gameplay.Clan;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Invitation;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.LoyalityProgram;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Misc.Treasures;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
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
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Model.Base.Gameplay
{
    public class UserReadContext : IDisposable
    {
        protected static readonly ILog Log = LogManager.GetLogger("UserContext");

        /// <summary>
        /// When lock waiting plus processing time exceeds this many milliseconds, Dispose logs a
        /// warning.
        /// </summary>
        public const int LongWaitingLockMs = 300;
        /// <summary>
        /// In blocking mode the constructor waits at most 10 000 ms for the wrapper's lock before
        /// throwing.
        /// </summary>
        private const int LockTimeoutMs = 10 * 1000;

        public static bool DisableUserValidation { get; set; }

        protected UserWrapper Wrapper;
        protected UserGameData GameData;
        protected UserSocialData SocialData;

        /// <summary>
        /// ThreadStatic gives each thread its own chain of open contexts, which matches Monitor
        /// ownership, since a lock belongs to the thread that took it.
        /// </summary>
        [ThreadStatic]
        private static UserReadContext _current;
        /// <summary>
        /// Measures only the time spent acquiring the lock. It is started only by contexts that
        /// actually lock, not by nested ones on the same wrapper.
        /// </summary>
        private readonly Stopwatch _swWaiting;
        /// <summary>
        /// The context that was current before this one, restored on Dispose, so the open contexts
        /// form a per-thread stack.
        /// </summary>
        private UserReadContext _previous;
        /// <summary>
        /// Started or resumed whenever a context takes the lock, and reset when a lock-taking
        /// context is disposed. Its elapsed time is the processing figure in the slow-lock warning.
        /// </summary>
        private static Stopwatch _swProcessing;

        public long Id { get { return Wrapper.User.Id; } }
        public long Revision { get { return GameData.Revision; } }
        public MapPos MapPos { get { return GameData.MapPos; } }
        public List<long> FriendIds { get { return Wrapper.FriendIds; } }

        public bool IsResident { get { return Wrapper.IsResident; } }
        /// <summary>
        /// An Id of 0 marks the demo user.
        /// </summary>
        public bool IsDemoUser { get { return Id == 0; } }

        /// <summary>
        /// Unlike the GameData-based properties, this reads through Wrapper.User at call time
        /// instead of the reference captured when the context opened.
        /// </summary>
        public UserGameData RawGameData { get { return Wrapper.User.GameData; } }
        public UserSocialData RawSocialData { get { return SocialData; } }
        public ConstructionData ConstructionData { get { return GameData.ConstructionData; } }
        public UserCommonData CommonData { get { return GameData.CommonData; } }

        public ResourceWrapperReadOnly Resources { get { return Wrapper.Resources; } }
        public MessageWrapperReadonly Messages { get { return Wrapper.Messages; } }
        public ClanWrapperReadOnly Clan { get { return Wrapper.Clan; } }
        public KnownUserWrapperReadOnly KnownUsers { get { return Wrapper.KnownUsers; } }
        public SectorWrapperReadOnly Sector { get { return Wrapper.Sector; } }
        public DrawingWrapperReadOnly Drawings { get { return Wrapper.Drawings; } }
        public WorkerWrapperReadOnly Workers { get { return Wrapper.Workers; } }
        public StatsWrapperReadOnly Stats { get { return Wrapper.Stats; } }
        public QuestWrapperReadOnly Quests { get { return Wrapper.Quests; } }
        public TechnologyWrapperReadOnly Technologies { get { return Wrapper.Technologies; } }
        public TroopsWrapperReadOnly Troops { get { return Wrapper.Troops; } }
        public TradingWrapperReadOnly Trading { get { return Wrapper.Trading; } }
        public TreasureWrapperReadOnly Treasure { get { return Wrapper.Treasure; } }
        public UnitWrapperReadOnly Units { get { return Wrapper.Units; } }
        public ShopWrapperReadOnly Shop { get { return Wrapper.Shop; } }
        public ConstructionWrapperReadOnly Construction { get { return Wrapper.Construction; } }
        public BuyingWrapper Buying { get { return Wrapper.Buying; } }
        public ExperienceWrapperReadOnly Experience { get { return Wrapper.Experience; } }
        public LocationWrapperReadOnly Locations { get { return Wrapper.Locations; } }
        public NormalizationWrapperReadOnly Normalization { get { return Wrapper.Normalization; } }
        public RaidWrapperReadOnly Raids { get { return Wrapper.Raid; } }
        public AllianceWrapperReadOnly Alliance { get { return Wrapper.Alliance; } }
        public BlackMarketWrapperReadOnly BlackMarket { get { return Wrapper.BlackMarket; } }
        public GameSettingsWrapperReadOnly GameSettings { get { return Wrapper.GameSettings; } }
        public LoyalityProgramWrapperReadOnly LoyalityProgram { get { return Wrapper.LoyalityProgram; } }
        public ResourcesConversionWrapperReadOnly ResourcesConversion { get { return Wrapper.ResourcesConversion; } }
        public InvitationWrapperReadOnly Invitation { get { return Wrapper.Invitation; } }
        public ItemsWrapperReadOnly Items { get { return Wrapper.Items; } }
        public HeroWrapperReadOnly Hero { get { return Wrapper.Hero; } }
        public OccupationWrapperReadOnly Occupation { get { return Wrapper.Occupation; } }
        public ArtifactWrapperReadOnly ArtifactData { get { return Wrapper.Artifact; } }
        public UserCyborgWrapperReadOnly CyborgData { get { return Wrapper.Cyborg; } }
        public EntityEffectsManager EntityEffects { get { return Wrapper.EntityEffects; } }
        public UserInteractionsManager Interactions { get { return Wrapper.UserInteractions; } }

        /// <summary>
        /// The innermost context on this thread that took a lock, or null if none is open.
        /// </summary>
        public static UserReadContext Current { get { return _current; } }
        /// <summary>
        /// This is false after Dispose, and also when a tryEnter attempt failed to get the lock, so
        /// callers using tryEnter must check it before reading anything.
        /// </summary>
        public bool ContextOpened { get { return Wrapper != null; } }

        /// <summary>
        /// Leaves Wrapper null, so ContextOpened is false and Dispose returns at once.
        /// </summary>
        protected UserReadContext()
        {
        }

        /// <summary>
        /// allowNestedContext only suppresses the nesting warning. tryEnter makes the lock attempt
        /// return immediately instead of waiting up to LockTimeoutMs.
        /// </summary>
        public UserReadContext(UserWrapper wrapper, bool allowNestedContext = false, bool tryEnter = false)
        {
            if (wrapper == null)
            {
                throw new InvalidOperationException("User is not initialized");
            }

            // Only the current context is compared. For example, with reads opened on A, then B,
            // then A again, the third takes the reentrant lock again and becomes current.
            if (_current != null && _current.Wrapper == wrapper)
            {
                if (!allowNestedContext)
                {
                    Log.WarnFormat("{0} opened inside {1}", GetType().Name, _current.GetType().Name);
                }
            }
            else
            {
                _swWaiting = Stopwatch.StartNew();
                if (tryEnter)
                {
                    // On failure the constructor returns with Wrapper unset, so the object is
                    // unopened and its Dispose does nothing.
                    if (!Monitor.TryEnter(wrapper))
                        return;
                }
                else
                {
                    // On timeout nothing has been made current and no lock is held.
                    if (!Monitor.TryEnter(wrapper, LockTimeoutMs))
                        throw new InvalidOperationException("User lock timeout");
                }
                _swWaiting.Stop();
                
                // Created lazily on the first lock taken by any context.
                if (_swProcessing == null)
                    _swProcessing = Stopwatch.StartNew();
                else
                    _swProcessing.Start();

                _previous = _current;
                _current = this;
            }
            Wrapper = wrapper;
            // A wrapper with no User leaves GameData and SocialData null, and Id, Revision and
            // MapPos then throw.
            GameData = wrapper.User == null ? null : wrapper.User.GameData;
            SocialData = wrapper.User == null ? null : wrapper.User.SocialData;
            InitHash();
        }

        public virtual void Dispose()
        {
            // A local copy is kept because Wrapper is cleared before the monitor is exited.
            var lockedWrapper = Wrapper;
            // A second Dispose, or one on an unopened context, returns here, so disposing more
            // than once is harmless.
            if (lockedWrapper == null)
                return;
            ValidateHash();

            Wrapper = null;
            GameData = null;

            // Only a context that took the lock can be current, so nested same-wrapper contexts
            // stop here and release nothing. A lock-taking context disposed while a later one is
            // still current also skips this block and keeps its lock.
            if (_current == this)
            {
                _current = _previous;
                _previous = null;

                var waiting = _swWaiting.ElapsedMilliseconds;
                var processing = _swProcessing.ElapsedMilliseconds;
                _swProcessing.Reset();

                // For example, 120 ms waiting plus 200 ms processing gives 320 ms, which is over
                // 300 and logs. Exactly 300 ms does not.
                if (processing + waiting > LongWaitingLockMs)
                {
                    // The label depends on whether the instance is a UserEditContext.
                    Log.WarnFormat("{0} (too slow): {1} ms + waiting {2} ms",
                                   (this is UserEditContext ? "User Editing" : "User Reading"), processing, waiting);
                }

                // The lock is released last, after the thread's current context has been restored.
                Monitor.Exit(lockedWrapper);
            }
        }

        private void InitHash()
        {
        }

        private void ValidateHash()
        {
        }
    }
}
