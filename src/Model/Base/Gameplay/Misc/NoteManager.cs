/*
 * Caches notes of type T by id in a dictionary, queues added or changed events on update, and
 * fetches missing notes from the server. Request sends a single-id command for an uncached note.
 * TryGetNoteOrRequest instead batches misses: DelayedRequest collects ids and restarts a one-shot
 * 2000 ms timer. When the timer fires, SendDelayedRequest sends the ids still missing in one
 * command. Dictionary reads and writes mostly lock Notes, while the pending ids and the timer
 * share _requestDelayLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;

namespace Assets.Model.Base.Gameplay.Misc
{
	public abstract class NoteManager<T> where T : class, INote
	{
		protected readonly Dictionary<long, T> Notes = new Dictionary<long, T>();

		public EventNoExcept NotesChanged = new EventNoExcept($"{nameof(Notes)}.{nameof(NotesChanged)}");
		public EventNoExcept<long> NoteChanged = new EventNoExcept<long>($"{nameof(Notes)}.{nameof(NoteChanged)}");
		public EventNoExcept<long> NoteAdded = new EventNoExcept<long>($"{nameof(Notes)}.{nameof(NoteAdded)}");

		protected virtual void PostUpdate(long id)
		{
			NoteChanged.Enqueue(id);
		}

		protected virtual void PostUpdate()
		{
			NotesChanged.Enqueue();
		}

		private Timer _requestDelayTimer;
		private List<long> _userIdsToRequest;
		private readonly object _requestDelayLock = new object();
		private readonly long _requestDelayMs = 2000;

		/// <summary>
		/// By default the single-id fetch just reports failure at once. Subclasses override it to
		/// send a real command.
		/// </summary>
		protected virtual void SendManagerAssociatedCmd(long id, Action<T> okCallback, Action errorCallback)
		{
			errorCallback.Invoke();
		}

		protected abstract void SendManagerAssociatedCmd(List<long> ids);

		/// <summary>
		/// Returns the live Values view without taking the lock, and Count below also reads without
		/// it.
		/// </summary>
		public IEnumerable<T> Get() => Notes.Values;

		public bool Contains(long id)
		{
			lock (Notes)
			{
				return Notes.ContainsKey(id);
			}
		}

		public T this[long id]
		{
			get
			{
				lock (Notes)
				{
					return !Notes.TryGetValue(id, out var value) ? null : value;
				}
			}
		}

		public int Count => Notes.Count;

		/// <summary>
		/// A null note is ignored. The event reports whether the id was new or replaced, and
		/// PostUpdate is not called here.
		/// </summary>
		public void Update(T note)
		{
			if (note == null)
				return;
			lock (Notes)
			{
				var isExist = Notes.ContainsKey(note.Id);
				Notes[note.Id] = note;
				if (isExist)
					NoteChanged.Enqueue(note.Id);
				else
					NoteAdded.Enqueue(note.Id);
			}
		}

		/// <summary>
		/// After the lock is released, PostUpdate runs once for the whole batch, which by default
		/// queues NotesChanged.
		/// </summary>
		public void Update(IList<T> notes)
		{
			if (notes == null)
				return;
			if (notes.Count == 0)
				return;
			lock (Notes)
			{
				foreach (T note in notes)
				{
					if (Notes.ContainsKey(note.Id))
					{
						Notes[note.Id] = note;
						NoteChanged.Enqueue(note.Id);
					}
					else
					{
						Notes.Add(note.Id, note);
						NoteAdded.Enqueue(note.Id);
					}
				}
			}
			PostUpdate();
		}

		/// <summary>
		/// The action mutates the cached note in place under the lock. An unknown id raises no
		/// event.
		/// </summary>
		public void Update(long id, Action<T> action)
		{
			if (action == null)
				return;
			lock (Notes)
			{
				if (!Notes.TryGetValue(id, out var note))
					return;
				action(note);
			}
			PostUpdate(id);
		}

		/// <summary>
		/// Dropping the pending ids makes a timer callback that is already running find null and
		/// return without sending.
		/// </summary>
		public void Clear()
		{
			Notes.Clear();
			lock (_requestDelayLock)
			{
				_userIdsToRequest = null;
				if (_requestDelayTimer != null)
				{
					_requestDelayTimer.Dispose();
					_requestDelayTimer = null;
				}
			}
		}

		/// <summary>
		/// A cached note is handed to okCallback at once. Otherwise a null errorCallback is
		/// replaced by ShowErrorPopup, which does nothing.
		/// </summary>
		public void Request(long id, Action<T> okCallback, Action errorCallback = null)
		{
			var note = this[id];
			if (note != null)
				okCallback?.Invoke(note);
			else
			{
				if (errorCallback == null)
					errorCallback = ShowErrorPopup;
				SendManagerAssociatedCmd(id, okCallback, errorCallback);
			}
		}

		/// <summary>
		/// Returns false for an uncached id and schedules a batched fetch, so callers can retry
		/// later, for example on NoteAdded.
		/// </summary>
		public bool TryGetNoteOrRequest(long noteId, out T note)
		{
			note = null;
			if (!Contains(noteId))
			{
				DelayedRequest(noteId);
				return false;
			}

			note = this[noteId];
			return note != null;
		}

		private static void ShowErrorPopup()
		{
		}
		
		/// <summary>
		/// Each call moves the deadline to 2000 ms from now, and the period of -1 stops repeats. A
		/// burst of calls therefore sends one batch 2 s after the last call. The same id may be
		/// queued twice.
		/// </summary>
		public void DelayedRequest(long id)
		{
			lock (_requestDelayLock)
			{
				if (_requestDelayTimer != null)
					_requestDelayTimer.Change(_requestDelayMs, -1);
				else
					_requestDelayTimer = new Timer(delegate { SendDelayedRequest(); }, null, _requestDelayMs, -1);
				if (_userIdsToRequest == null)
					_userIdsToRequest = new List<long>();
				_userIdsToRequest.Add(id);
			}
		}

		private void SendDelayedRequest()
		{
			List<long> ids;
			lock (_requestDelayLock)
			{
				if (_userIdsToRequest == null)
					return;
				// Ids cached since they were queued are filtered out. Contains takes the Notes
				// lock while _requestDelayLock is held. The command is sent outside the lock and
				// only while AppModel.IsActive, otherwise the ids are dropped.
				ids = _userIdsToRequest.Where(id => !Contains(id)).ToList();
				_userIdsToRequest = null;
			}
			if (ids.Any() && AppModel.IsActive)
				SendManagerAssociatedCmd(ids);
		}
	}
}
