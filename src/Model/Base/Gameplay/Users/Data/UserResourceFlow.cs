/*
 * Tracks how many resources one user has received from another, as a list of per-day buckets kept
 * in append order. AddResources adds to today's bucket and opens a new bucket when the last one
 * belongs to another day. GetResources sums the buckets back from the newest until it reaches one
 * older than the configured limit period. The daily caravan count is kept beside the buckets.
 */
namespace Assets.Model.Base.Gameplay.Users.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Assets.Model.Base.Gameplay.Static;

  using Json;

  /// <summary>
  /// One day's received total. Buckets made by GetOrAddDailyResourceFlow store the calendar date
  /// with the time of day cut off.
  /// </summary>
  public class DailyResourceFlow
  {
    [Json("r")]
    public double Resources;

    [Json("d")]
    public DateTime Date;

    public DailyResourceFlow()
    {
    }

    public DailyResourceFlow(double resources, DateTime date)
    {
      this.Resources = resources;
      this.Date = date;
    }
  }

  public class UserResourceFlow
  {
    [Json("i")]
    public long UserId;

    /// <summary>
    /// Количество караванов с ресурсами отправленных сегодня этому пользователю
    /// </summary>
    [Json("c")]
    public int ResourceCaravansSentToday;

    /// <summary>
    /// Динамика количества полученных ресурсов от пользователя
    /// </summary>
    [Json("x")]
    public List<DailyResourceFlow> DailyResourceFlows;

    public UserResourceFlow()
    {
    }

    #region Logic

    /// <summary>
    /// Walks from the newest bucket back and stops at the first one at least
    /// UserResourceFlowLimitPeriodDays old. With a period of 7 and a time on the 10th, a bucket
    /// dated the 4th (6 days) is counted and one dated the 3rd (7 days) ends the loop. This relies
    /// on the buckets being in ascending date order. A null or empty list gives 0.
    /// </summary>
    public double GetResources(DateTime time)
    {
      if (this.DailyResourceFlows == null)
      {
        return 0;
      }

      int currentPeriodDays = StaticData.Current.KnownUsersData.UserResourceFlowLimitPeriodDays;
      double sum = 0.0;

      for (int i = this.DailyResourceFlows.Count - 1; i >= 0; --i)
      {
        DailyResourceFlow dailyResourceFlow = this.DailyResourceFlows[i];

        // Comparing against time.Date counts whole calendar days, so the hour of the query does
        // not move the cutoff.
        if ((time.Date - dailyResourceFlow.Date).TotalDays >= currentPeriodDays)
        {
          // This start checking period that already not counted. Stop checking if so
          break;
        }

        sum += dailyResourceFlow.Resources;
      }

      return sum;
    }

    public void AddResources(DateTime time, double resources)
    {
      DailyResourceFlow dailyResourceFlow = this.GetOrAddDailyResourceFlow(time);

      dailyResourceFlow.Resources += resources;
    }

    /// <summary>
    /// Reuses the last bucket only when its date equals time.Date. Any other date, earlier or
    /// later, appends a new bucket starting at zero.
    /// </summary>
    private DailyResourceFlow GetOrAddDailyResourceFlow(DateTime time)
    {
      if (this.DailyResourceFlows == null || this.DailyResourceFlows.Count == 0 || this.DailyResourceFlows.Last().Date != time.Date)
      {
        // Add new DailyResourceFlow
        DailyResourceFlow dailyResourceFlow = new DailyResourceFlow(0, time.Date);
        if (this.DailyResourceFlows == null)
        {
          this.DailyResourceFlows = new List<DailyResourceFlow>();
        }
        this.DailyResourceFlows.Add(dailyResourceFlow);
      }

      // The last item is now either the matching bucket or the one just appended.
      return this.DailyResourceFlows.Last();
    }

    #endregion
  }
}
