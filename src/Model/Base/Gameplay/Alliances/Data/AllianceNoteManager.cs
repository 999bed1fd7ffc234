/*
 * Keeps alliance notes current from visit data and from full alliance objects, and asks the server
 * for notes through the base class's command hooks. Both update paths lock Notes and skip ids that
 * have no note yet, so they only change notes that already exist.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceNoteManager : NoteManager<AllianceNote>
	{
		public AllianceNoteManager()
		{

		}

		public void UpdateFromVisitData(long id, AllianceGameData gameData)
		{
			lock (Notes)
			{
				AllianceNote note;
				// An unknown id returns early, so PostUpdate runs only when a stored note was
				// changed.
				if (!Notes.TryGetValue(id, out note))
					return;

				note.MembersCount = gameData.MembershipData.Members.Count;
			}

			PostUpdate(id);
		}

		public void Update(Alliance alliance)
		{
			lock (Notes)
			{
				var note = this[alliance.Id];
				if (note == null)
					return;
				note.Update(alliance);
			}
		}

		protected override void SendManagerAssociatedCmd(long id, Action<AllianceNote> okCallback, Action errorCallback)
		{
			new AllianceGetNotesCmd(new List<long> { id })
				.IfOk((c) => okCallback(this[id]))
				.IfError((c) => errorCallback())
				.Execute();
		}

		protected override void SendManagerAssociatedCmd(List<long> ids)
		{
			new AllianceGetNotesCmd(ids).Execute();
		}
	}
}
