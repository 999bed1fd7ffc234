/*
 * A throttle that reports true at most once per compareWith milliseconds of Environment.TickCount.
 * Every true result restarts the interval. A stored tick ahead of the current tick, as after
 * TickCount wraps, also counts as elapsed, and so does the int.MinValue sentinel.
 */
using System;

namespace Assets.Model.Base.Common.Misc
{
	public class TimeMeasurer
	{
		private readonly int _compareWith;

		private volatile int _ticksCounter;

		public TimeMeasurer(int compareWith)
		{
			_ticksCounter = 0;
			_compareWith = compareWith;
		}

		public bool IsElapsed()
		{
			int storedTicks = _ticksCounter;
			if (storedTicks != int.MinValue)
			{
				int tickCount = Environment.TickCount;
				if (tickCount >= storedTicks && tickCount - storedTicks < _compareWith)
				{
					return false;
				}
			}
			UpdateTicksCount();
			return true;
		}

		public void ResetPassedTime()
		{
			_ticksCounter = 0;
		}

		public void UpdateTicksCount()
		{
			_ticksCounter = Environment.TickCount;
		}
	}
}
