/*
 * Fetches knowledge-base categories and articles for one app id and language, links them into a
 * tree, and hands the root to the support object. Categories are attached to their parents
 * recursively by parent id, and each gets the articles that list its id.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using KayakoRestApi.Core;
using KayakoRestApi.Core.Knowledgebase;
using KayakoRestApi.Core.Tickets;

namespace Assets.Dependencies.Kayako.Commands
{
	public class LoadFaqCmd : BaseKayakoCmd
	{
		private readonly ISupport _support;

		private readonly string _appId;

		private readonly string _lang;

		public LoadFaqCmd(ISupport support, string appId, string lang):base("LoadFaq")
		{
			_support = support;
			_appId = appId;
			_lang = lang;
		}

		protected override void Action()
		{
			// Without a support object, nothing is fetched.
			if (_support == null) { return; }
			List<KnowledgebaseCategory> categories = _support.Client.Extensions.GetKnowledgebaseCategories(_appId, _lang);
			List<KnowledgebaseArticle> articles = _support.Client.Extensions.GetKnowledgebaseArticles(_appId, _lang);
			_support.UpdateKnowledgebase(CreateFaqFromData(categories, articles));
		}

	    private KnowledgebaseCategory CreateFaqFromData(List<KnowledgebaseCategory> categories, List<KnowledgebaseArticle> articles)
		{
			// The synthetic root has no parent, and top-level categories are those whose parent id
			// equals this root's Id.
			KnowledgebaseCategory faq = new KnowledgebaseCategory {ParentKnowledgebaseCategory = null, ParentKnowledgebaseCategoryId = 0 };
		    faq.Subcategories = GetSubcategoriesWithArticles(categories, articles, faq);
		    // When exactly one top-level category exists it becomes the returned root, so callers
		    // skip a redundant wrapper level.
		    return faq.Subcategories.Count == 1 ? faq.Subcategories[0] : faq;
		}

        private List<KnowledgebaseCategory> GetSubcategoriesWithArticles(List<KnowledgebaseCategory> categorySet,List<KnowledgebaseArticle> articleSet, KnowledgebaseCategory parentCategory)
		{
			List<KnowledgebaseCategory> mySubcategories = new List<KnowledgebaseCategory>();
			foreach (var c in categorySet)
			{
				// The fetched category objects are mutated in place, gaining parent links,
				// subcategories and article lists.
				if (c.ParentKnowledgebaseCategoryId == parentCategory.Id)
				{
					c.ParentKnowledgebaseCategory =parentCategory;
					c.Subcategories = GetSubcategoriesWithArticles(categorySet, articleSet, c);
					// Articles are rebuilt from scratch, and an article listing several category
					// ids is added to each of those categories.
					c.Articles = new List<KnowledgebaseArticle>();
					foreach (var knowledgebaseArticle in articleSet)
						if (Array.IndexOf(knowledgebaseArticle.Categories, c.Id) != -1)
							c.Articles.Add(knowledgebaseArticle);
					mySubcategories.Add(c);
				}
			}
			return mySubcategories;
		}
	}
}
