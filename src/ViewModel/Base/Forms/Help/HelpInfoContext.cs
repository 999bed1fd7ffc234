/*
 * Detail form for a single help entry: the caller passes a HelpItemContext in State, and each time
 * the form is enabled, that item's already localized text and description are copied into Title
 * and Description.
 */
using Assets.Model.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Help
{
	public class HelpInfoContext : FormContext<HelpInfoContext.State>
	{
		public readonly StringProperty Title = new StringProperty();
		public readonly StringProperty Description = new StringProperty();
		
		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
		}

		protected override void OnEnabled()
		{
			// Reads through CurrentState.Item, so enabling the form with a null Item throws here.
			Title.Set(CurrentState.Item.Text);
			Description.Set(CurrentState.Item.Description);
		}

		public class State
		{
			public HelpItemContext Item;
		}
	}
}
