/*
 * Seeds the in-memory help desk at the build's support address, under a test language. It adds two
 * categories, one nested in the other, and one article in each. The test waits until the loaded
 * FAQ's root is category 9101 and then opens the FAQ form. The list shows the child category
 * before the root's own article, and clicking that article opens the article form with its title
 * and text.
 */
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Dependencies.Build;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Faq;
using KayakoRestApi;
using KayakoRestApi.Core.Knowledgebase;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The help centre's questions and answers, loaded from the in-memory help desk's knowledge
    /// base in a language of their own.
    /// </summary>
    public class FaqFormsTests : FormJobs
    {
        /// <summary>
        /// Every seeded entry and the load itself use this language.
        /// </summary>
        private const string Lang = "faq-tests";

        [Fact]
        public void TheFaqListsACategorysSubcategoriesThenItsArticlesAndAnArticleOpensWithItsText()
        {
            var desk = HelpDesk.At(BuildSettings.KayakoUrl);
            var app = BuildSettings.BundleIdentifier;
            // Parent id 0 puts this category at the top, which is the id the wait below expects as
            // Faq.Id.
            desk.AddCategory(app, Lang, new KnowledgebaseCategory { Id = 9101, Title = "Game", ParentKnowledgebaseCategoryId = 0 });
            desk.AddCategory(app, Lang, new KnowledgebaseCategory { Id = 9102, Title = "Battles", ParentKnowledgebaseCategoryId = 9101 });
            desk.AddArticle(app, Lang, new KnowledgebaseArticle { Subject = "Lost troops", ContentsText = "Troops come back healed.", Categories = new[] { 9101 } });
            desk.AddArticle(app, Lang, new KnowledgebaseArticle { Subject = "Sieges", ContentsText = "A siege lasts a day.", Categories = new[] { 9102 } });
            SignedInSession.Run(() => AppViewModel.KayakoSupport.LoadFaq(Lang));
            // Loading runs on later steps, so the form may be opened only once the root is in
            // place.
            SignedInSession.StepUntil(() => AppViewModel.KayakoSupport.Faq != null && AppViewModel.KayakoSupport.Faq.Id == 9101, "the knowledge base to load");

            var faq = OpenFormBy<FaqFormContext>(FormType.FaqForm, AppViewModel.KayakoSupport.OpenFaqForm);

            Assert.Equal(new[] { "Battles", "Lost troops" }, faq.ItemsCollection.Select(i => i.Name.Value));
            // Last() is the article row. Its click opens the article form and not another category
            // list.
            var article = OpenFormBy<FaqArticleFormContext>(FormType.FaqArticleForm, faq.ItemsCollection.Last().OnCategoryClick);
            Assert.Equal("Lost troops", article.ArticleTitle.Value);
            Assert.Equal("Troops come back healed.", article.ArticleText.Value);
        }
    }
}
