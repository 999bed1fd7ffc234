/*
 * Finds keywords in a string by feeding its characters, from the start index onward, through a
 * keyword tree with failure links, so no position is scanned twice. Each search method moves one
 * pointer with Transite and reports matches at nodes that carry keywords.
 */
namespace Assets.Model.Base.Common.ProfanityFilter
{
    public class AcSearch
    {
        private readonly AcTreeNode _root;

        public AcSearch(System.Collections.Generic.IEnumerable<string> keywords)
        {
            // Keywords are inserted as given, and both failure links and keyword lists are built.
            this._root = AcTree.Build(keywords, true, true);
        }

        public System.Collections.Generic.List<AcSearchResult> FindAll(string text, int index = 0)
        {
            System.Collections.Generic.List<AcSearchResult> results = new System.Collections.Generic.List<AcSearchResult>();
            AcTreeNode ptr = this._root;

            while (index < text.Length)
            {
                ptr = this.Transite(ptr, text[index]);
                if (ptr.HasKeywords == true)
                {
                    // A keyword ending at index starts at index - length + 1, so "ab" ending at
                    // index 3 starts at 2. AddRange consumes the lazy Select before index++
                    // changes the captured index.
                    results.AddRange(System.Linq.Enumerable.Select(ptr.Keywords, w => new AcSearchResult(index - w.Length + 1, w)));
                }
                index++;
            }

            return results;
        }

        public AcSearchResult FindFirst(string text, int index = 0)
        {
            AcTreeNode ptr = this._root;

            for (; index < text.Length; index++)
            {
                ptr = this.Transite(ptr, text[index]);
                if (ptr.HasKeywords == true)
                {
                    string word = System.Linq.Enumerable.First(ptr.Keywords);
                    return new AcSearchResult(index - word.Length + 1, word);
                }
            }

            return AcSearchResult.Empty;
        }

        public bool ContainsAny(string text, int index = 0)
        {
            AcTreeNode ptr = this._root;

            for (; index < text.Length; index++)
            {
                ptr = this.Transite(ptr, text[index]);
                if (ptr.HasKeywords == true) { return true; }
            }

            return false;
        }

        private AcTreeNode Transite(AcTreeNode ptr, char ch)
        {
            AcTreeNode next = null;
            // Falls back along failure links until some node has a transition on ch. At the root
            // the loop stops, so an unmatched character returns the root and matching restarts
            // there.
            while (next == null)
            {
                next = ptr.GetTransition(ch);
                if (ptr == this._root) { break; }
                if (next == null) { ptr = ptr.Failure; }
            }

            return next ?? ptr;
        }
    }
}
