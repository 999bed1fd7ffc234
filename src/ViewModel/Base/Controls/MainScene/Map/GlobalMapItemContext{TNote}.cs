/*
 * Adds a typed note to a map item and tracks when that note is replaced. Set stores a new note
 * only when it differs, by reference or by CheckEquals, from the current one. It then raises
 * NoteChanged, lets the subclass react through OnNewStateSet, and asks for a refresh. The sealed
 * Refresh clears NoteChanged only after the subclass's OnRefresh has run, so OnRefresh can rebuild
 * expensive view data just once per new note.
 */
namespace Assets.ViewModel.Base.Controls.MainScene.Map
{
	using Assets.Model.Base.Gameplay.Misc;
	using Assets.Model.Base.Gameplay;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Assets.ViewModel.Base.Common.Contextes;
	
	public abstract class GlobalMapItemContext<TNote> : global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext, IKeyAdapter, ISettableContext<TNote> where TNote : class, INote
	{
		protected TNote Note;
		
		public GlobalMapItemContext()
		{
			// Starts true so the first refresh treats the note as new.
			this.NoteChanged = true;
		}
		
		public bool NoteChanged
		{
			get;
			private set;
		}
		
		public long NoteId
		{
			get
			{
				// Gives -1 when no note is set, so Key and equality checks still have a value.
				return this.Note != null ? this.Note.Id : -1;
			}
		}
		
		public long Key
		{
			get
			{
				return this.NoteId;
			}
		}
		
		public virtual void Set(TNote value)
		{
			// When the note is equal there is no dirty mark and no resubscribe, so setting the
			// same data again costs nothing.
			if (this.Note == value || this.CheckEquals(value))
			{
				return;
			}

			this.NoteChanged = true;
			this.Note = value;
			// The note is assigned before OnNewStateSet, so overrides already see the new value.
			this.OnNewStateSet();
			this.MarkAsDirtyAndResubscribe();
		}
		
		protected virtual bool CheckEquals(TNote value)
		{
			return this.NoteId == value.Id;
		}
		
		protected virtual void OnNewStateSet()
		{
		}
		
		public sealed override bool EqualsData(global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext item)
		{
			global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<TNote> other = (item as global::Assets.ViewModel.Base.Controls.MainScene.Map.GlobalMapItemContext<TNote>);
			// Items match when they have the same note type and the same id; two items without
			// notes both give -1 and so match.
			return other != null && this.NoteId == other.NoteId;
		}
		
		protected sealed override void Refresh(UserReadContext user)
		{
			base.Refresh(user);
			this.NoteChanged = false;
		}
	}
}
