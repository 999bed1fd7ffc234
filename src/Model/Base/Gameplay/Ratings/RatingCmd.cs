/*
 * Base for period rating commands. A subclass picks the server method and sends an Input of period
 * and count, and the reply is stored in AppModel.Ratings under Period. RatingItem is one row: an
 * entity, an optional object id, and points.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
  public abstract class RatingCmd : GameCmd<RatingCmd.Input, RatingOutput>
  {
    protected readonly RatingPeriod Period;

    protected RatingCmd(RatingPeriod period)
    {
      Period = period;
    }


    protected override void OnOk(RatingOutput result)
    {
      AppModel.Ratings.Update(Period, result);
    }

    public class Input
    {
      [Json("p")] public RatingPeriod RatingPeriod;
      [Json("c")] public int Count;
    }
  }

  public class RatingItem
  {
    [Json("u")] public long EntityId;
    [Json("o")] public long? ObjId;
    [Json("p")] public long Points;
  }
}
