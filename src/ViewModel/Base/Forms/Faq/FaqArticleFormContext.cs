/*
 * Shows one knowledge base article in a form. Initialization sets a localized title bar caption,
 * and each refresh copies the article's subject and contents text from the form state into the two
 * bound properties.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using KayakoRestApi.Core.Knowledgebase;

namespace Assets.ViewModel.Base.Forms.Faq
{
    public class FaqArticleFormContext : FormContext<FaqArticleFormContext.State>
    {
        public readonly StringProperty ArticleTitle = new StringProperty();
        public readonly StringProperty ArticleText = new StringProperty();

        public FaqArticleFormContext()
        {
        }

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-faqArticleForm-title");
        }

        protected override void Refresh(UserReadContext user)
        {
            // State.Article must be set before the form refreshes, since both lines read from it.
            ArticleTitle.Set(CurrentState.Article.Subject);
            ArticleText.Set(CurrentState.Article.ContentsText);
        }

        public class State
        {
            public KnowledgebaseArticle Article;
        }
    }
}
