/*
 * Keeps the client's cached rating data: top lists by period and rating type, each user's own
 * ratings by period, prizes by rating type, and global mission ratings with their prizes. Each
 * store is a dictionary that is locked on its own, so readers and writers of different stores
 * never block each other. Server results come in through the Update overloads. They stamp the week
 * times, merge top lists into what is cached, and pass user and alliance notes on to AppModel.
 * Global mission entries carry their own timestamps, and ShouldRefreshRating and
 * ShouldRefreshPrize compare these with server time. A prize can only be attached once a rating
 * entry for the same key exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Assets.Model.Base.Gameplay.Users.Notes;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class RatingManager
	{
		/// <summary>
		/// Period (as int) maps to rating type (as int) maps to the top list. UpdateTime also takes
		/// this lock, so the week times change together with the tops.
		/// </summary>
		private readonly Dictionary<int, Dictionary<int, RatingTop>> _tops;
		/// <summary>
		/// Period (as int) maps to user id maps to ratings. Update(userId, ...) replaces entries
		/// whole and never merges them.
		/// </summary>
		private readonly Dictionary<int, Dictionary<long, UserRatings>> _userRatings;
		private readonly Dictionary<int, List<UserPrize>> _prizes;

		public readonly TimeSpan GlobalMissionUpdateTimeout = TimeSpan.FromMinutes(1);
		public readonly TimeSpan GlobalMissionPrizeUpdateTimeout = TimeSpan.FromMinutes(20);
		/// <summary>
		/// Keyed by the packed id from MakeCacheId. Clear leaves this cache as it is, so global
		/// mission entries outlive a Clear.
		/// </summary>
		private readonly Dictionary<long, GlobalMissionRatingItem> _missionRatingCache = new Dictionary<long, GlobalMissionRatingItem>();

		public RatingManager()
		{
			_tops = new Dictionary<int, Dictionary<int, RatingTop>>();
			_userRatings = new Dictionary<int, Dictionary<long, UserRatings>>();
			_prizes = new Dictionary<int, List<UserPrize>>();
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public DateTime? ThisWeekRatingTime { get; private set; }
		public DateTime? LastWeekRatingTime { get; private set; }

		public UserRatings this[long userId, RatingPeriod period]
		{
			get
			{
				// Stays null when either the period or the user has no entry.
				UserRatings res = null;
				lock(_userRatings)
				{
					Dictionary<long, UserRatings> userRatings;
					_userRatings.TryGetValue((int)period, out userRatings);

					if (userRatings != null)
						userRatings.TryGetValue(userId, out res);
				}
				return res;
			}
		}

		public RatingTop this[RatingPeriod preiod, RatingType type]
		{
			get
			{
				RatingTop ratingTop = null;

				lock(_tops)
				{
					Dictionary<int, RatingTop> typedTops;
					_tops.TryGetValue((int)preiod, out typedTops);

					if (typedTops != null)
						typedTops.TryGetValue((int)type, out ratingTop);
				}

				return ratingTop;
			}
		}

		/// <summary>
		/// Returns the stored list itself, not a copy, or null when no prizes were set for this
		/// type.
		/// </summary>
		public List<UserPrize> GetPrizes(RatingType ratingType)
		{
			lock(_prizes)
			{
				List<UserPrize> rewards;
				_prizes.TryGetValue((int) ratingType, out rewards);
				return rewards;
			}
		}

		public UserPrize GetPrize(RatingType ratingType, int position)
		{
			var prizes = GetPrizes(ratingType);
			// Out-of-range positions give null rather than throwing. With 3 prizes, position 3 or
			// -1 returns null.
			if (prizes != null && position >= 0 && position < prizes.Count)
				return prizes[position];
			return null;
		}

		public RatingType AllianceRatingType
		{
			get
			{
				if (AppModel.Settings.Features.TowersEnabled)
					return RatingType.AllianceTerritory;
				return RatingType.AllianceLevel;
			}
		}

		public void UpdatePrizes(RatingType type, List<UserPrize> prizes)
		{
			lock (_prizes)
			{
				_prizes[(int)type] = prizes;
			}
		}

		/// <summary>
		/// Order is week times, then the merge of the tops, then the notes. The notes go to
		/// AppModel stores and not to this object.
		/// </summary>
		public void Update(RatingPeriod period, RatingOutput commandOutput)
		{
			UpdateTime(commandOutput.LastWeekRatingTime, commandOutput.ThisWeekRatingTime);
			Update(period, commandOutput.Tops);
			UpdateNotes(commandOutput);
		}

		private static void UpdateNotes(RatingOutput commandOutput)
		{
			AppModel.UserNotes.Update(commandOutput.UserNotes);
			AppModel.UserNotes.Update(commandOutput.AllianceOwners);
			AppModel.AllianceNotes.Update(commandOutput.UserAlliances);
			AppModel.AllianceNotes.Update(commandOutput.AllianceNotes);
		}

		public void UpdateTime(DateTime? lastWeek, DateTime? thisWeek)
		{
			lock(_tops)
			{
				LastWeekRatingTime = lastWeek;
				ThisWeekRatingTime = thisWeek;
			}
		}

		/// <summary>
		/// A period not seen before gets a new map that holds addedTop itself. A known type is
		/// merged into the cached top. An unknown type under a known period is added by reference.
		/// </summary>
		public void Update(RatingPeriod period, RatingType type, RatingTop addedTop)
		{
			lock (_tops)
			{
				Dictionary<int, RatingTop> typedTops;

				if (!_tops.TryGetValue((int)period, out typedTops))
				{
					_tops.Add((int)period, new Dictionary<int, RatingTop> { { (int)type, addedTop } });
				}
				else
				{
					RatingTop top;

					if (typedTops.TryGetValue((int)type, out top))
						Merge(top, addedTop);
					else
						typedTops.Add((int)type, addedTop);
				}
			}
		}

		public void Update(long userId, UserRatingsOutput commandResult)
		{
			lock (_userRatings)
			{
				// Builds one model for each of the periods numbered 0, 1 and 2 from the same
				// output. FromOutput throws ArgumentException for any period it does not handle.
				for (int i = 0; i < 3; i++)
				{
					var period = (RatingPeriod)i;
					var model = UserRatings.FromOutput(period, commandResult);
					Dictionary<long, UserRatings> curDict;

					if (_userRatings.TryGetValue((int)period, out curDict))
						curDict[userId] = model;
					else
						_userRatings.Add((int)period, new Dictionary<long, UserRatings> { { userId, model } });
				}
			}
		}

		public void Update(RatingPeriod period, Dictionary<int, RatingTop> tops)
		{
			if (tops == null)
				return;

			foreach (var kv in tops)
			{
				Update(period, (RatingType)kv.Key, kv.Value);
			}
		}

		/// <summary>
		/// Matches items on EntityId. A match takes the other item's ObjId and Points, and anything
		/// else is appended. StartPosition and ItemPositions are not taken from other;
		/// ItemPositions only gets an empty list when Items was null.
		/// </summary>
		private void Merge(RatingTop @this, RatingTop other)
		{
			if (other.Items == null)
				return;

			if (@this.Items == null)
			{
				@this.Items = new List<RatingItem>();
				@this.ItemPositions = new List<int>();
			}

			foreach (var otherItem in other.Items)
			{
				var thisItem = @this.Items.Find(i => i.EntityId == otherItem.EntityId);
				if (thisItem != null)
				{
					thisItem.ObjId = otherItem.ObjId;
					thisItem.Points = otherItem.Points;
				}
				else
					@this.Items.Add(otherItem);
			}
		}

		/// <summary>
		/// Each store is cleared under its own lock. The week times and the global mission cache
		/// are kept.
		/// </summary>
		public void Clear()
		{
			lock (_tops)
			{
				_tops.Clear();
			}

			lock (_userRatings)
			{
				_userRatings.Clear();
			}

			lock (_prizes)
			{
				_prizes.Clear();
			}
		}

		public GlobalMissionRatingItem GetGlobalMissionRating(RatingType ratingId, int prototypeId, int leagueId)
		{
			// The league id is cut to 16 bits here, the same way the update methods do it, so
			// lookups and writes agree on the key.
			var cacheId = MakeCacheId(ratingId, prototypeId, (ushort)leagueId);
			lock (_missionRatingCache)
			{
				GlobalMissionRatingItem result;
				if (_missionRatingCache.TryGetValue(cacheId, out result))
				{
					return result;
				}
			}
			return null;
		}

		public bool ShouldRefreshRating(GlobalMissionRatingItem rating)
		{
			// True once the last update is more than one minute old. A rating stamped 90 seconds
			// ago refreshes; one stamped 30 seconds ago does not.
			return rating.LastRatingUpdate + GlobalMissionUpdateTimeout < AppModel.ServerTime.UtcNow;
		}

		public bool ShouldRefreshPrize(GlobalMissionRatingItem rating)
		{
			return rating.LastPrizeUpdate + GlobalMissionPrizeUpdateTimeout < AppModel.ServerTime.UtcNow;
		}

		public void UpdateGlobalMissionRating(RatingType ratingId, int prototypeId, int leagueId, RatingOutput commandOutput)
		{
			// The notes are applied even when the output carries no tops.
			UpdateNotes(commandOutput);
			if (!commandOutput.Tops.Any())
			{
				Log.WarnFormat("UpdateGlobalMissionRating: no ratings in commandOutput ratingId {0} prototypeId {1}, leagueId {2}", (int)ratingId, prototypeId, leagueId);
				return;
			}
			lock (_missionRatingCache)
			{
				var cacheId = MakeCacheId(ratingId, prototypeId, (ushort)leagueId);
				GlobalMissionRatingItem result;

				if (!_missionRatingCache.TryGetValue(cacheId, out result))
				{
					// ServerRatingId is taken from the first top key only when the entry is
					// created. Later updates replace Top and the timestamp but keep that id.
					_missionRatingCache.Add(cacheId, result = new GlobalMissionRatingItem
															{
																ServerRatingId = commandOutput.Tops.Keys.First(),
															});
				}
				result.LastRatingUpdate = AppModel.ServerTime.UtcNow;
				result.Top = commandOutput.Tops.Values.First();
			}
		}

		public void UpdateGlobalMissionPrize(RatingType ratingId, int prototypeId, int leagueId, List<UserPrize> prize)
		{
			lock (_missionRatingCache)
			{
				var cacheId = MakeCacheId(ratingId, prototypeId, (ushort)leagueId);
				GlobalMissionRatingItem result;

				// The prize needs an entry made earlier by UpdateGlobalMissionRating. Without one,
				// the prize is dropped and a warning is logged.
				if (!_missionRatingCache.TryGetValue(cacheId, out result))
				{
					Log.WarnFormat("UpdateGlobalMissionPrize: ratings was not found ratingId {0} prototypeId {1}, leagueId {2}", (int)ratingId, prototypeId, leagueId);
					return;
				}
				result.LastPrizeUpdate = AppModel.ServerTime.UtcNow;
				result.Prize = prize;
			}
		}

		/// <summary>
		/// Bits 40 and up hold entityId, bits 8 to 39 hold prototypeId, and the low byte holds the
		/// rating type cut to 8 bits. For example, type 3, prototype 5 and league 2 give
		/// (2&lt;&lt;40)|(5&lt;&lt;8)|3 = 2199023256835.
		/// </summary>
		private static long MakeCacheId(RatingType ratingId, int prototypeId = 0, ushort entityId = 0)
		{
			return ((long)entityId << 40) | ((long)prototypeId << 8) | (byte)ratingId;
		}
	}

	/// <summary>
	/// Server reply for a rating query. The one-letter JSON keys map to the week times, the tops
	/// keyed by rating type, and the notes that RatingManager passes on.
	/// </summary>
	public class RatingOutput
	{
		[Json.JsonAttribute("c")]
		public DateTime? ThisWeekRatingTime;

		[Json.JsonAttribute("l")]
		public DateTime? LastWeekRatingTime;

		[Json.JsonAttribute("t")]
		public Dictionary<int, RatingTop> Tops;

		[Json.JsonAttribute("u")]
		public List<UserNote> UserNotes;

		[Json.JsonAttribute("x")]
		public List<AllianceNote> UserAlliances;

		[Json.JsonAttribute("a")]
		public List<AllianceNote> AllianceNotes;

		[Json.JsonAttribute("o")]
		public List<UserNote> AllianceOwners;
	}

	public class RatingTop
	{
		[Json.JsonAttribute("t")]
		public List<RatingItem> Items;

		[Json.JsonAttribute("p")]
		public int StartPosition;

		[Json.JsonAttribute("i")]
		public List<int> ItemPositions;
	}

	public class RatingWinners
	{
		[Json.JsonAttribute("d")]
		public DateTime? RatingDate;

		[Json.JsonAttribute("t")]
		public Dictionary<int, List<RatingItem>> Tops;
	}
}
