/*
 * Server commands for general ratings: a top-list query, a prize lookup for several rating types
 * at once, and a user's own ratings with positions. Each stores its reply in AppModel.Ratings in
 * OnOk. The top query also merges the user and alliance notes from the same reply into
 * AppModel.UserNotes and AppModel.AllianceNotes. RatingPeriod lists the periods sent to the
 * server.
 */
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
  public class GetRatingTopCmd : GameCmd<GetRatingTopCmd.Input, GetRatingTopCmd.Output>
  {
    private readonly RatingType _type;
    private readonly RatingPeriod _period;

    public GetRatingTopCmd(RatingType type, RatingPeriod period, long entityId, long points, int move, int count, long? minPoints = null)
    {
      _type = type;
      _period = period;
      EventCategory = EventCategory.Social;
      Init("Rating.GetTop", new Input { RatingType = type, RatingPeriod = period, EntityId = entityId, Points = points, Move = move, Count = count, MinPoints = minPoints });
    }

    protected override void OnOk(Output result)
    {
      // The stored top is built from the items alone, so StartPosition and any other RatingTop
      // members keep their defaults.
      AppModel.Ratings.Update(_period, _type, new RatingTop {Items = result.TopItems});
      // AdditionalItems, when present, are stored as the GuildHelpPoints top for the same period,
      // whatever _type was requested.
      if (result.AdditionalItems != null) AppModel.Ratings.Update(_period, RatingType.GuildHelpPoints, new RatingTop {Items = result.AdditionalItems});
      AppModel.UserNotes.Update(result.UserNotes);
      AppModel.UserNotes.Update(result.AllianceOwners);
      AppModel.AllianceNotes.Update(result.UserAlliances);
      AppModel.AllianceNotes.Update(result.AllianceNotes);
    }

    public class Input
    {
      [Json("t")] public RatingType RatingType;
      [Json("r")] public RatingPeriod RatingPeriod;
      [Json("u")] public long EntityId;
      [Json("p")] public long Points;
      [Json("m")] public int Move;
      [Json("c")] public int Count;
      [Json(".mp")] public long? MinPoints;
    }

    public class Output
    {
      [Json("t")] public List<RatingItem> TopItems;
      [Json("d")] public List<RatingItem> AdditionalItems;
      [Json("u")] public List<UserNote> UserNotes;
      [Json("x")] public List<AllianceNote> UserAlliances;
      [Json("a")] public List<AllianceNote> AllianceNotes;
      [Json("o")] public List<UserNote> AllianceOwners;
    }
  }

  public class GetRatingsPrizesCmd : GameCmd<RatingType[], List<GetRatingsPrizesCmd.Output>>
  {
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly RatingType[] _ratingTypes;

    public GetRatingsPrizesCmd(params RatingType[] ratingTypes)
    {
      _ratingTypes = ratingTypes;
      Init("Rating.GetPrizes2", ratingTypes);
    }

    /// <summary>
    /// Returns true only when every requested type already has prizes in the store. A single
    /// missing type returns false at once. With no types given, the loop does not run and the
    /// method returns true.
    /// </summary>
    protected override bool OnStarting()
    {
      foreach (var type in _ratingTypes)
      {
        var prize = AppModel.Ratings.GetPrizes(type);
        if (prize == null) return false;
      }
      return true;
    }

    protected override void OnOk(List<Output> result)
    {
      // A null reply list leaves the store unchanged.
      if (result == null) return;
      foreach (var output in result)
      {
        // A missing prize list logs the type and stops the loop, so later entries in the same
        // reply are not stored.
        if (output.Prizes == null)
        {
          Log.ErrorFormat("Server not returned prizes for rating [RatingType: {0}]", (int) output.RatingType);
          return;
        }
        AppModel.Ratings.UpdatePrizes(output.RatingType, output.Prizes);
      }
    }

    public class Output
    {
      [Json("t")] public RatingType RatingType;
      [Json("p")] public List<UserPrize> Prizes;
    }
  }

  public class GetUserRatingsCmd : GameCmd<long, UserRatingsOutput>
  {
    private readonly long _userId;

    public GetUserRatingsCmd(long userId)
    {
      _userId = userId;
      Init("Rating.GetUserRatingsWithPosition", userId);
    }

    protected override void OnOk(UserRatingsOutput result)
    {
      // Stored under the requested user id, not under an id taken from the reply.
      AppModel.Ratings.Update(_userId, result);
    }
  }

  public enum RatingPeriod
  {
    AllTime = 0,
    ThisWeek = 1,
    LastWeek = 2,
  }
}
