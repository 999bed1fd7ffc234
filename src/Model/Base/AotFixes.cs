/*
 * Declares static fields whose types are closed generic forms of event, handler collection,
 * response, dictionary and list types from the game model, plus an Init that would build one
 * instance of each, and two extension methods that count or test a non-generic IEnumerable by
 * walking its enumerator by hand. AppModel's static constructor calls Init. Because False starts
 * out false, Init returns at its first check and assigns nothing, so these fields keep whatever
 * other code puts in them, which is null by default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.SocialInteraction.Facebook;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Common;
using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Model.Base
{
    public static class AotFixes
    {
        // DO NOT CHANGE!!!
        //IMPORTANT this false is for AOT Compiler (Il2Cpp) to generate for Notes Serialization mandatory fields
        //Please do not remove it was create to fix issue "MethodAccessException Message Attempting to call method 'Assets.Model.Base.Gameplay.Chat.DialogNote::set_Note(System.String)' for which no ahead of time (AOT) code was generated. at ..."
        public static bool False = false;
        public static Dictionary<long, AllianceNote> AllianceNotes;
        public static Dictionary<long, FacebookNote> FacebookNotes;

        public static EventNoExcept<GlobalEventGameCmdError> Event;
        public static EventNoExcept<GlobalEventGameLoadingProgress> GameLoadingProgress;
        public static EventHandlerCollection<EventNoExcept<GlobalEventGameCmdError>.Handler> Handlers;
        public static EventHandlerCollection<EventNoExcept<GlobalEventGameLoadingProgress>.Handler> GameLoadingProgressHandlers;
        public static EventNoExcept<GlobalEventAuthCmdError> EventAuth;
        public static EventHandlerCollection<EventNoExcept<GlobalEventAuthCmdError>.Handler> HandlersAuth;
        public static UserResponse<bool> UserResponseBool; //For Deserealize of SecondUserGetCmd.OnUserResponseBadgeAdded
        public static UserResponse<long> UserResponseLong;//For Deserealize of SecondGetUserLocationId.OnUserResponseLocationId
        public static GameResponse<int> GameResponse;//For Deserealize of AdvertismentManager.ExecuteVideo
        public static Dictionary<long, DateTime> AllianceMembershipData_RemovedMembers;
        public static Dictionary<long, long> LongLongDict;
        public static Dictionary<long, double> LongDoubleDict;
        public static Dictionary<int, BlackMarketItem> BlackMarketStaticCache;
        public static Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TroopsStats;   

        public static Dictionary<int, DateTime> NotificationDictionary;
        public static Dictionary<int, List<UserPrize>> RatingPrizes;
        public static Dictionary<int, List<double>> MissionStepsByStatsType;
        public static List<int> MissionItemIdByStep;

        public static void Init()
        {
            // False is a public, non-readonly field, so the assignments below run only if some
            // code sets it to true before Init is called; otherwise Init does nothing.
            if (!False)
                return;
            // The event and handler collection constructors are all given null here.
            GameLoadingProgress = new EventNoExcept<GlobalEventGameLoadingProgress>(null);
            GameLoadingProgressHandlers = new EventHandlerCollection<EventNoExcept<GlobalEventGameLoadingProgress>.Handler>(null);
            AllianceNotes = new Dictionary<long, AllianceNote>();
            FacebookNotes = new Dictionary<long, FacebookNote>();
            Event = new EventNoExcept<GlobalEventGameCmdError>(null);
            Handlers = new EventHandlerCollection<EventNoExcept<GlobalEventGameCmdError>.Handler>(null);
            EventAuth = new EventNoExcept<GlobalEventAuthCmdError>(null);
            HandlersAuth = new EventHandlerCollection<EventNoExcept<GlobalEventAuthCmdError>.Handler>(null);            
            NotificationDictionary = new Dictionary<int, DateTime>();
            RatingPrizes = new Dictionary<int, List<UserPrize>>();
            UserResponseBool = new UserResponse<bool>();
            UserResponseLong = new UserResponse<long>();
            GameResponse = new GameResponse<int>();
            AllianceMembershipData_RemovedMembers = new Dictionary<long, DateTime>();
            LongLongDict = new Dictionary<long, long>();
            LongDoubleDict = new Dictionary<long, double>();
            TroopsStats = new Dictionary<long, Dictionary<long, AllianceUserTroopsStats>>();
            BlackMarketStaticCache = new Dictionary<int, BlackMarketItem>();
            MissionStepsByStatsType = new Dictionary<int, List<double>>();
            MissionItemIdByStep = new List<int>();
        }

        /// <summary>
        /// Counts elements by calling MoveNext until it returns false, so it walks the whole
        /// sequence. For example, a list holding 3 items gives 3 and an empty array gives 0.
        /// </summary>
        public static int AotCount(this IEnumerable collection)
        {
            // A null collection throws, while AotAny returns false for null; callers that may pass
            // null should use AotAny or check first.
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            
            var count = 0;
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext()) 
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// Reports whether the collection yields at least one element. It stops after the first
        /// MoveNext, so the cost does not grow with the size of the collection.
        /// </summary>
        public static bool AotAny(this IEnumerable collection)
        {
            // Null is treated the same as an empty collection.
            if (collection == null)
            {
                return false;
            }

            var enumerator = collection.GetEnumerator();
            if (enumerator.MoveNext())
            {
                return true;
            }

            return false;
        }
    }
}
