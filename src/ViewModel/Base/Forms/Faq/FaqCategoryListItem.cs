/*
 * Wraps one knowledge-base entry for an FAQ list, which is either a subcategory or an article. The
 * wrapped entry supplies the row's display name. A click drills down: a category reopens the FAQ
 * form on that category, and an article opens the article form.
 */
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using KayakoRestApi.Core.Knowledgebase;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class FaqCategoryListItem : SimpleContext, ISettableContext<FaqCategoryListItem.State>
	{
		public class State
		{
			/// <summary>
			/// Exactly one of CategoryInfo and ArticleInfo is expected to be set. CategoryInfo
			/// takes precedence whenever it is non-null.
			/// </summary>
			public KnowledgebaseCategory CategoryInfo;

			public KnowledgebaseArticle ArticleInfo;
		}

		private State _currentInfo;

		public readonly StringProperty Name = new StringProperty();

		public FaqCategoryListItem()
		{
		}

		public void Set(State info)
		{
			_currentInfo = info;
			// When CategoryInfo is null, ArticleInfo must be non-null, because its Subject is read
			// without a check.
			Name.Set((_currentInfo.CategoryInfo == null) ? _currentInfo.ArticleInfo.Subject : _currentInfo.CategoryInfo.Title);
		}

		public void OnCategoryClick()
		{
			if (_currentInfo.CategoryInfo != null)
			{
				// Opening FaqForm with the subcategory as its state lets the same form be reused
				// for each level of nesting.
				FaqFormContext.State state = new FaqFormContext.State();
				state.Categories = _currentInfo.CategoryInfo;
				AppViewModel.Forms.Open(FormType.FaqForm, state);
			}
			else
			{
				FaqArticleFormContext.State articleState = new FaqArticleFormContext.State();
				articleState.Article = _currentInfo.ArticleInfo;
				AppViewModel.Forms.Open(FormType.FaqArticleForm, articleState);
			}
		}
	}
}
