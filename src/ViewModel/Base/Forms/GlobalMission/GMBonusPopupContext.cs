/*
 * Popup for a global mission bonus item, which copies each value from its State into bound
 * properties once, when it is set. The go-to button closes all popups and opens the global mission
 * form with no state, and ShowButton passes on the state's flag for that button.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.GlobalMission
{
	public class GMBonusPopupContext : PopupContext<GMBonusPopupContext.State>
	{
		public readonly StringProperty Count = new StringProperty();
		public readonly StringProperty ItemType = new StringProperty();
		public readonly StringProperty GMColor = new StringProperty();
		public readonly StringProperty ItemDesc = new StringProperty();
		public readonly StringProperty ItemName = new StringProperty();
		public readonly BoolProperty ShowButton = new BoolProperty();

		protected override void Set()
		{
			FillFields();
		}

		private void FillFields()
		{
			Count.Set(CurrentState.Count);
			ItemType.Set(CurrentState.ItemType);
			GMColor.Set(CurrentState.GMColor);
			ItemDesc.Set(CurrentState.ItemDesc);
			ItemName.Set(CurrentState.ItemName);
			ShowButton.Set(CurrentState.ShowButton);
		}

		public void ClosePopup()
		{
			// An asynchronous close; no other form is opened.
			Close(false);
		}

		public void OnGotoGMClick()
		{
			// Popups are closed before the form opens.
			AppViewModel.CloseAllPopups();
			AppViewModel.Forms.Open(FormType.GlobalMissionForm,  null);
		}
		
		public class State
		{
			public string Count;
			public string ItemType;
			public string GMColor;
			public string ItemDesc;
			public string ItemName;
			public bool ShowButton;
		}
	}
}
