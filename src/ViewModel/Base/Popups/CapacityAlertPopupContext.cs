/*
 * Shows a localized warning with the resources that will be lost and optional OK and Cancel
 * buttons, all copied from the state in Set. OK and Cancel report true or false through the
 * state's SetChoice and then close. Calling ClosePopup directly closes without reporting any
 * choice.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Popups
{
	public class CapacityAlertPopupContext : PopupContext<CapacityAlertPopupContext.State>
	{
		public readonly ResourcesContext RequiredResources = new ResourcesContext();
		public readonly BoolProperty ShowCancel = new BoolProperty();
		public readonly BoolProperty ShowOk = new BoolProperty();
		public readonly StringProperty Text = new StringProperty();

		protected override void Set()
		{
			Text.Set(Localizer.Instance.Localize("forms-buildingInfo-ResourceStorageIfFull"));
			ShowCancel.Set(CurrentState.ShowCancel);
			ShowOk.Set(CurrentState.ShowOk);
			RequiredResources.Set(CurrentState.ResourcesWillLost);
		}

		public void OnOkClick()
		{
			// SetChoice is optional; without it the buttons only close the popup.
			if (CurrentState.SetChoice!=null)
				CurrentState.SetChoice(true);
			
			ClosePopup();
		}

		public void OnCancelClick()
		{
			if (CurrentState.SetChoice!=null)
				CurrentState.SetChoice(false);

			ClosePopup();
		}

		public void ClosePopup()
		{
			Close(false);
		}

		public class State
		{
			public Action<bool> SetChoice; // true, если да
			public bool ShowCancel;
			public bool ShowOk;
			public Resources ResourcesWillLost;
		}
	}
}
