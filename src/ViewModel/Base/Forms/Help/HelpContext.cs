/*
 * Builds the help form: one header per static help category, each wired back to this form so that
 * clicking it shows that category's entries in Items. Only one header stays marked as clicked. The
 * form clears the previous header's flag before the clicked header stores the returned true.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Help
{
	public class HelpContext : FormContext
	{
		public readonly Collection<HelpItemHeaderContext> ItemHeaders = new Collection<HelpItemHeaderContext>();
		public readonly Collection<HelpItemContext> Items = new Collection<HelpItemContext>();

		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
			TitleText.Set(Localizer.Instance.Localize("forms-formHelp_title"));

			List<StaticHelpCategory> helpData = StaticData.Current.StaticHelpData;

			Collection<HelpItemHeaderContext> newHeaders = new Collection<HelpItemHeaderContext>();

			foreach (StaticHelpCategory category in helpData)
			{
				HelpItemHeaderContext headerItem = new HelpItemHeaderContext();
				headerItem.OnItemClicked += OnItemClicked;
				headerItem.Set(category);
				newHeaders.Add(headerItem);
			}

			ItemHeaders.Set(newHeaders);

			// Clicking the first header at open fills Items with the first category's entries
			// without any user input. With no categories this step is skipped.
			if (ItemHeaders.Count > 0)
				ItemHeaders.First().OnClick();
			
			QuestCompletionByClient.TryComplete(user, QuestCompletionByClientCode.OpenHelp, 0);
		}

		private bool OnItemClicked(List<HelpItemContext> helpItemContexts)
		{
			// This runs before the header sets its own IsClicked from the returned value, so
			// re-clicking the active header clears it and then marks it again.
			HelpItemHeaderContext activeHeaderContex = ItemHeaders.FirstOrDefault(i => i.IsClicked);
			if (activeHeaderContex != null)
				activeHeaderContex.IsClicked.Set(false);
			
			Items.Set(helpItemContexts);
			return true;
		}
	}
}
