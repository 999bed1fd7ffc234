/*
 * Shows one knowledge-base category as a titled list. Its subcategories and articles become
 * FaqCategoryListItem rows, and clicking a subcategory reopens this form one level deeper.
 */
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using KayakoRestApi.Core.Knowledgebase;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class FaqFormContext : FormContext<FaqFormContext.State>
	{
		public class State
		{
			public KnowledgebaseCategory Categories;
		}

		public readonly Collection<FaqCategoryListItem> ItemsCollection = new Collection<FaqCategoryListItem>();

		protected override void Refresh(UserReadContext user)
		{
			// The generic localized title is set first and is replaced only for nested categories.
			// A category with no parent, or with parent id 0, keeps the generic title.
			base.TitleText.SetLocalizedValue("forms-faqForm-title");
			// With no category in the state, the title is still set, but ItemsCollection keeps
			// whatever it held before.
			if (base.CurrentState.Categories != null)
			{
				if (base.CurrentState.Categories.ParentKnowledgebaseCategory != null && base.CurrentState.Categories.ParentKnowledgebaseCategoryId != 0)
				{
					base.TitleText.Set(base.CurrentState.Categories.Title);
				}
				// Subcategories are passed before articles, and each state fills only one of its
				// two fields.
				ItemsCollection.Set(base.CurrentState.Categories.Subcategories.Select((KnowledgebaseCategory item) => new FaqCategoryListItem.State
				{
					CategoryInfo = item
				}), base.CurrentState.Categories.Articles.Select((KnowledgebaseArticle item) => new FaqCategoryListItem.State
				{
					ArticleInfo = item
				}));
			}
		}
	}
}
