/*
 * Represents one help category. Set localizes the category title and builds one HelpItemContext
 * per sub-node. OnClick hands that list to the OnItemClicked callback assigned by the owning form
 * and stores the callback's answer as the clicked flag.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Help
{
	public class HelpItemHeaderContext : SimpleContext
	{
		public Func<List<HelpItemContext>, bool> OnItemClicked;
		
		public readonly StringProperty HelpHeaderText = new StringProperty();
		public readonly BoolProperty IsClicked = new BoolProperty();

		private readonly List<HelpItemContext> _items = new List<HelpItemContext>();

		public void Set(StaticHelpCategory category)
		{
			HelpHeaderText.Set(Localizer.Instance.Localize(category.Title));

			// Clearing first lets Set run again on the same header without appending a second copy
			// of the entries.
			_items.Clear();

			List<HelpItemContext> newHelpItemContexts = new List<HelpItemContext>();

			foreach (StaticHelpItem item in category.SubNodes)
			{
				HelpItemContext helpItemContext = new HelpItemContext();
				helpItemContext.Set(item);
				newHelpItemContexts.Add(helpItemContext);
			}

			_items.AddRange(newHelpItemContexts);
		}

		public void OnClick()
		{
			// With no callback assigned, a click changes nothing, IsClicked included.
			if (OnItemClicked != null)
				IsClicked.Set(OnItemClicked(_items));
		}
	}
}
