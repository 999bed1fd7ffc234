// Stand-in for the help desk client's KnowledgebaseArticle (KayakoRestApi.Core.Knowledgebase).
namespace KayakoRestApi.Core.Knowledgebase
{
    public class KnowledgebaseArticle
    {
        public string Subject { get; set; }
        public string ContentsText { get; set; }
        /// <summary>
        /// Ids of the categories the article is filed under.
        /// </summary>
        public int[] Categories { get; set; }

        internal KnowledgebaseArticle Copy()
        {
            var copy = (KnowledgebaseArticle)MemberwiseClone();
            copy.Categories = Categories == null ? new int[0] : (int[])Categories.Clone();
            return copy;
        }
    }
}
