/*
 * Keeps a thread-safe reference count per EventCategory and, after each increment or decrement,
 * queues a BlockerData with the new count through StaticEvent; EventCategory.None is ignored
 * throughout.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Events;

namespace Assets.Model.Base.Common.Blocker {
	public struct BlockerData {
		public readonly EventCategory Event;
		public readonly int Count;

		public BlockerData(EventCategory blockerEvent, int count) {
			Event = blockerEvent;
			Count = count;
		}
	}

	public class BlockerManager {
		private readonly Dictionary<EventCategory, int> _events = new Dictionary<EventCategory, int>();

		public void IncRef(EventCategory blockerEvent) {
			if (blockerEvent == EventCategory.None)
				return;

			int count;
			lock (_events) {
				if (!_events.ContainsKey(blockerEvent))
					_events.Add(blockerEvent, 0);
				count = ++_events[blockerEvent];
			}

			// Raised outside the lock so listeners never run while _events is held.
			RaiseEvent(blockerEvent, count);
		}

		public void DecRef(EventCategory blockerEvent) {
			if (blockerEvent == EventCategory.None)
				return;

			var count = 0;
			lock (_events) {
				// A decrement on a missing or zero count leaves it unchanged but still raises an
				// event with count 0.
				if (_events.ContainsKey(blockerEvent) && _events[blockerEvent] > 0)
					count = --_events[blockerEvent];
			}

			RaiseEvent(blockerEvent, count);
		}

		/// <summary>
		/// Clears counts without raising any events.
		/// </summary>
		public void Reset() {
			lock (_events)
				_events.Clear();
		}

		public int GetCount(EventCategory blockerEvent) {
			if (blockerEvent == EventCategory.None)
				return 0;

			lock (_events)
				return _events.ContainsKey(blockerEvent) ? _events[blockerEvent] : 0;
		}

		private void RaiseEvent(EventCategory blockerEvent, int count) {
			StaticEvent.DispatchEnqueue(new BlockerData(blockerEvent, count));
		}
	}
}
