/*
 * Extension methods that snap a DateTime back to the start of a rating archive period and step it
 * forward or back by whole periods, so that archive boundaries come from rounding first and then
 * adding.
 */
using System;

namespace Assets.Model.Base.Gameplay.Ratings
{
  public static class DateTimeExtensions
  {
    public static DateTime RoundAdd(this DateTime time, RatingArchivePeriod period, int diff)
    {
      // Rounds first, then steps. For example, Hour with diff -1 on 14:37 gives 13:00, the start
      // of the previous hour.
      return time.Round(period).Add(period, diff);
    }

    public static DateTime Add(this DateTime time, RatingArchivePeriod period, int diff)
    {
      switch (period)
      {
        case RatingArchivePeriod.Minute:
          return time.AddMinutes(diff);
        case RatingArchivePeriod.Hour:
          return time.AddHours(diff);
        case RatingArchivePeriod.Day:
          return time.AddDays(diff);
        case RatingArchivePeriod.Week:
          return time.AddDays(diff * 7);
        case RatingArchivePeriod.Month:
          return time.AddMonths(diff);
        default:
          throw new ArgumentException("period");
      }
    }

    public static DateTime Round(this DateTime time, RatingArchivePeriod period)
    {
      switch (period)
      {
        case RatingArchivePeriod.Minute:
          // 10000 ticks per millisecond × 1000 × 60 is one minute of ticks. Subtracting the
          // remainder drops the seconds and anything smaller. The result is built from raw ticks,
          // so the Kind of time is not carried over.
          return new DateTime(time.Ticks - time.Ticks % (10000L * 1000 * 60));
        case RatingArchivePeriod.Hour:
          return new DateTime(time.Ticks - time.Ticks % (10000L * 1000 * 60 * 60));
        case RatingArchivePeriod.Day:
          return time.Date;
        case RatingArchivePeriod.Week:
          // DayOfWeek counts Sunday as 0, so weeks start on Sunday. A Wednesday steps back 3 days.
          return time.AddDays(-(int) time.DayOfWeek).Date;
        case RatingArchivePeriod.Month:
          // Steps back to day 1 of the same month. For example, the 17th goes back 16 days.
          return time.AddDays(1 - time.Day).Date;
        default:
          throw new ArgumentException("period");
      }
    }

    public static DateTime Round(this DateTime time, RatingArchivePeriod period, int steps)
    {
      if (steps <= 0) throw new ArgumentException("steps");
      switch (period)
      {
        case RatingArchivePeriod.Minute:
          // Truncates to a multiple of steps periods, counted from tick zero. For example, steps
          // 15 on 10:37 gives 10:30.
          return new DateTime(time.Ticks - time.Ticks % (steps * 10000L * 1000 * 60));
        case RatingArchivePeriod.Hour:
          return new DateTime(time.Ticks - time.Ticks % (steps * 10000L * 1000 * 60 * 60));
        case RatingArchivePeriod.Day:
          return new DateTime(time.Ticks - time.Ticks % (steps * 10000L * 1000 * 60 * 60 * 24));
        case RatingArchivePeriod.Week:
        case RatingArchivePeriod.Month:
          throw new ArgumentException("Steps cannot be applyed to this time period type");
        default:
          throw new ArgumentException("period");
      }
    }
  }
}
