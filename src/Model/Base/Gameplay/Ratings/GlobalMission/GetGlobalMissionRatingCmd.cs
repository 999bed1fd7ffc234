/*
 * Client commands for global-mission ratings. GetGlobalMissionRatingCmd serves the entry cached in
 * AppModel.Ratings. When the entry is missing or stale, it chains a server rating request and, for
 * the GlobalMission type, a prize request by the stored ServerRatingId. It then hands back
 * whatever the store holds as its Dto. The nested commands write their replies into
 * AppModel.Ratings in OnOk. A second wrapper pairs a user's top rating from the server with cached
 * prizes. A plain command fetches the user's own position and points.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;
using System.Linq;

namespace Assets.Model.Base.Gameplay.Ratings.GlobalMission
{
  public class GetGlobalMissionRatingCmd : WrapperCmd<GlobalMissionRatingItem>
  {
    private readonly RatingType _ratingType;
    private readonly int _prototypeId;
    private readonly int _league;

    /// <summary>
    /// Both flags are decided once in Execute and read later by the asynchronous callbacks.
    /// </summary>
    private bool _refreshRating;
    private bool _refreshPrizes;

    public GetGlobalMissionRatingCmd(RatingType ratingType, int prototypeId, int league) : base("GetGlobalMissionRating")
    {
      _ratingType = ratingType;
      _prototypeId = prototypeId;
      _league = league;
    }

    private GlobalMissionRatingItem CurrentRating
    {
      get { return AppModel.Ratings.GetGlobalMissionRating(_ratingType, _prototypeId, _league); }
    }

    public override void Execute()
    {
      Notifier.OnStarting();
      var cachedRating = CurrentRating;
      // A null cache entry forces the request. Otherwise the store decides whether the entry is
      // stale.
      _refreshRating = (cachedRating == null) || AppModel.Ratings.ShouldRefreshRating(cachedRating);
      // For any rating type other than RatingType.GlobalMission, this stays false, so no prize
      // request is made.
      _refreshPrizes = _ratingType == RatingType.GlobalMission && ((cachedRating == null) || AppModel.Ratings.ShouldRefreshPrize(cachedRating));
      if (_refreshRating)
        RequestRating();
      else
        CompleteRequest();
    }

    private void RequestRating()
    {
      new RealGlobalMissionRatingCmd(_ratingType, _prototypeId, _league)
        .IfOk(cmd =>
              {
                // Rereads the store rather than using the reply, so the prize request sends the
                // ServerRatingId of the stored entry. With no entry, prizes are skipped and
                // CompleteRequest hands back null.
                var rating = CurrentRating;
                if (_refreshPrizes && rating != null)
                  RequestPrizes(rating.ServerRatingId);
                else
                  CompleteRequest();
              })
        .IfError(allCmd => OnError(allCmd.Response.FaultDto))
        .Execute();
    }

    private void RequestPrizes(long ratingId)
    {
      new GetRatingPrizesCmd(ratingId, _ratingType, _prototypeId, _league)
        .IfOk(cmd => CompleteRequest())
        .IfError(allCmd => OnError(allCmd.Response.FaultDto))
        .Execute();
    }

    private void CompleteRequest()
    {
      // Dto is taken from the store whether or not any request ran.
      Dto = CurrentRating;
      OnOk();
    }

    #region Log

    /// <summary>
    /// Debug dump of a rating table to the Unity log. Each top item becomes one row with its
    /// position, name, gold prize and points. The prize is -1 when there is no prize at that index.
    /// </summary>
    public static void ShowRatingTableByUsers(int prototypeId, int league, RatingOutput dto, RatingTop top, List<UserPrize> prizes)
    {
      var log = new List<string>();
      log.Add(string.Format("PrototypeId: {0} League: {1}", prototypeId, league));

      Dictionary<long, UserNote> userNotes = null;
      // Names come from the reply's notes when dto is given, otherwise from AppModel.UserNotes.
      // Either lookup expects an entry for each EntityId.
      if (dto != null) userNotes = dto.UserNotes.ToDictionary(note => note.Id, note => note);
      var position = top.StartPosition;
      foreach (var ratingItem in top.Items)
      {
        int ownPrize = -1;
        // Prizes are indexed by the running position, which starts at top.StartPosition. A top
        // starting at 0 pairs its first item with prizes[0].
        if ((prizes != null) && (position < prizes.Count))
        {
          ownPrize = (int) prizes[position].Resources.GoldMoney;
        }
        var name = ratingItem.EntityId.ToString();
        if (userNotes != null) name = userNotes[ratingItem.EntityId].UserName;
        else
        {
          name = AppModel.UserNotes[ratingItem.EntityId].UserName;
        }
        // Pads position, name, prize and points to widths 3, 15, 5 and 5, separated by tabs.
        log.Add(string.Format("{0,3}\t{1,15}\t{2,5}\t{3,5}", position++, name, ownPrize, ratingItem.Points));
      }
      UnityEngine.Debug.LogWarning(string.Join("\r\n", log.ToArray()));
    }

    #endregion

    public class RealGlobalMissionRatingCmd : GameCmd<GetGlobalMissionRatingDto, RatingOutput>
    {
      private readonly RatingType _ratingType;

      public RealGlobalMissionRatingCmd(RatingType ratingType, int prototypeId, int league)
      {
        _ratingType = ratingType;
        // The alliance variant calls a different server method with the same request and reply
        // shape.
        var method = ratingType == RatingType.GlobalMissionAlliance ? "Rating.GetGlobalMissionAlliance" : "Rating.GetGlobalMissionRating";
        Init(method, new GetGlobalMissionRatingDto {PrototypeId = prototypeId, League = league});
      }

      protected override void OnOk(RatingOutput result)
      {
        // Keys the store by the prototype id and league taken from the request that was sent.
        AppModel.Ratings.UpdateGlobalMissionRating(_ratingType, Request.Dto.PrototypeId, Request.Dto.League, result);
      }
    }

    public class GetRatingPrizesCmd : GameCmd<long, GetRatingPrizesCmd.Output>
    {
      private readonly RatingType _ratingType;
      private readonly int _prototypeId;
      private readonly int _league;

      public GetRatingPrizesCmd(long ratingId, RatingType ratingType, int prototypeId, int league)
      {
        _ratingType = ratingType;
        _prototypeId = prototypeId;
        _league = league;
        Init("Rating.GetPrizes", ratingId);
      }

      protected override void OnOk(Output output)
      {
        // A null prize list leaves the store untouched.
        if (output.Prizes == null) return;
        AppModel.Ratings.UpdateGlobalMissionPrize(_ratingType, _prototypeId, _league, output.Prizes);
      }

      public class Output
      {
        [Json("p")] public List<UserPrize> Prizes;
      }
    }
  }

  public class GetGlobalMissionRatingDto
  {
    [Json("i")] public int PrototypeId;
    [Json("l")] public int League;
    [Json("c")] public int Count;
  }

  public class GetGlobalMissionUserTopRatingCmd : WrapperCmd<GlobalMissionRatingItem>
  {
    private readonly int _prototypeId;
    private readonly int _league;

    public GetGlobalMissionUserTopRatingCmd(int prototypeId, int league)
      : base("GetGlobalMissionUserTopRatingCmd_wrapper")
    {
      _prototypeId = prototypeId;
      _league = league;
    }

    public override void Execute()
    {
      Notifier.OnStarting();
      new RequestGlobalMissionUserTopRatingCmd(_prototypeId, _league)
        .IfOk(icmd =>
              {
                // Prizes come from the cached GlobalMission entry, not from a server call. With no
                // entry, the prize list is empty.
                var prizes = AppModel.Ratings.GetGlobalMissionRating(RatingType.GlobalMission, _prototypeId, _league);
                var cmd = (RequestGlobalMissionUserTopRatingCmd) icmd;
                Dto = new GlobalMissionRatingItem
                      {
                        Top = cmd.Response.Dto.Tops.Values.FirstOrDefault(),
                        Prize = prizes != null ? prizes.Prize : new List<UserPrize>()
                      };
                OnOk();
              })
        .IfError(allCmd => OnError(allCmd.Response.FaultDto))
        .Execute();
    }

    private class RequestGlobalMissionUserTopRatingCmd : GameCmd<GetGlobalMissionRatingDto, RatingOutput>
    {
      public RequestGlobalMissionUserTopRatingCmd(int prototypeId, int league)
      {
        Init("Rating.GetGlobalMissionUserTopRating", new GetGlobalMissionRatingDto {PrototypeId = prototypeId, League = league});
      }

      /// <summary>
      /// Stores nothing. The wrapper reads the reply directly.
      /// </summary>
      protected override void OnOk(RatingOutput result)
      {
      }
    }
  }

  public class GetUserGlobalMissionRatingCmd : GameCmd<GetGlobalMissionRatingDto, GetUserGlobalMissionRatingCmd.Output>
  {
    public GetUserGlobalMissionRatingCmd(int prototypeId, int league)
    {
      Init("Rating.GetUserGlobalMissionRating", new GetGlobalMissionRatingDto {PrototypeId = prototypeId, League = league});
    }

    /// <summary>
    /// Stores nothing. Callers read Position and Points from the reply.
    /// </summary>
    protected override void OnOk(Output result)
    {
    }

    public class Output
    {
      [Json("p")] public int Position;
      [Json("i")] public long Points;
    }
  }

  public class GlobalMissionRatingItem
  {
    /// <summary>
    /// ServerRatingId is the id that GetRatingPrizesCmd sends to fetch prizes for this rating.
    /// </summary>
    public long ServerRatingId;
    public DateTime LastRatingUpdate;
    public RatingTop Top;
    public DateTime LastPrizeUpdate;
    public List<UserPrize> Prize;
  }
}
