using System;

namespace Assets.Model.Base.Network.GameServer.Managers
{
	/// <summary>
	/// Keeps server time as the last value received plus the local milliseconds elapsed since then,
	/// so no server call is needed to read it.
	/// </summary>
	public class ServerTimeManager
	{
		private readonly object _lock = new object();
		
		private DateTime _lastServerTime;
		private int _lastTickCount;

		public DateTime UtcNow
		{
			get
			{
				lock (_lock)
				{
					// Reading before the first response set a value throws rather than returning a
					// meaningless time.
					if (_lastServerTime == default(DateTime))
					{
						throw new InvalidOperationException("ServerTime is not initialized");
					}

					var currTickCount = Environment.TickCount; // can roll over

					var diff = currTickCount >= _lastTickCount
					                    ? currTickCount - _lastTickCount
					                    : currTickCount - int.MinValue + (int.MaxValue - _lastTickCount); // roll over
					
					return _lastServerTime + TimeSpan.FromMilliseconds(diff);
				}
			}

			set
			{
				lock (_lock)
				{
					_lastServerTime = value;
					_lastTickCount = Environment.TickCount;
				}
			}
		}
	}
}
