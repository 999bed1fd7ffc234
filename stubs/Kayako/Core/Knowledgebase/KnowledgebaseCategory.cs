// Stand-in for the help desk client's KnowledgebaseCategory (KayakoRestApi.Core.Knowledgebase).
// The help desk gives categories flat, each with its parent's id (0 at the top); the tree links
// (parent, subcategories, articles) are the client's to build.
using System.Collections.Generic;

namespace KayakoRestApi.Core.Knowledgebase
{
    public class KnowledgebaseCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int ParentKnowledgebaseCategoryId { get; set; }

        public KnowledgebaseCategory ParentKnowledgebaseCategory { get; set; }
        public List<KnowledgebaseCategory> Subcategories { get; set; }
        public List<KnowledgebaseArticle> Articles { get; set; }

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
