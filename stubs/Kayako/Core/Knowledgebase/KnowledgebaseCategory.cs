// Stand-in for the help desk client's KnowledgebaseCategory (KayakoRestApi.Core.Knowledgebase).
// The help desk gives categories flat, each with its parent's id (0 at the top); the tree links
// (parent, subcategories, articles) are the client's to build; a new category's lists start empty.
using System.Collections.Generic;

namespace KayakoRestApi.Core.Knowledgebase
{
    public class KnowledgebaseCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int ParentKnowledgebaseCategoryId { get; set; }

        public KnowledgebaseCategory ParentKnowledgebaseCategory { get; set; }
        public List<KnowledgebaseCategory> Subcategories { get; set; } = new List<KnowledgebaseCategory>();
        public List<KnowledgebaseArticle> Articles { get; set; } = new List<KnowledgebaseArticle>();

        internal KnowledgebaseCategory Copy()
        {
            return new KnowledgebaseCategory
            {
                Id = Id,
                Title = Title,
                ParentKnowledgebaseCategoryId = ParentKnowledgebaseCategoryId
            };
        }
    }
}
