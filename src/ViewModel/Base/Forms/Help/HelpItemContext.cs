/*
 * Holds one help entry's localized title and description, filled from static data by the owning
 * header, and opens the detail form for that entry on request.
 */
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Help
{
	public class HelpItemContext : SimpleContext
	{
		public readonly StringProperty Text = new StringProperty();
		public readonly StringProperty Description = new StringProperty();

		public void Set(StaticHelpItem item)
		{
			Text.Set(Localizer.Instance.Localize(item.Title));
			Description.Set(Localizer.Instance.Localize(item.Description));
		}

		public void OnInfoClicked()
		{
			// Passes this context itself as the state, so the detail form shows the strings
			// already localized here.
			AppViewModel.Forms.Open(FormType.HelpItemForm, new HelpInfoContext.State { Item = this });
		}
	}
}
