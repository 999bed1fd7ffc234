/*
 * Holds one tree node: its character, parent, child transitions keyed by character, failure link
 * and the keywords that end at it. Child and keyword collections are created on first add, so the
 * Has properties treat null as empty, and callers check them before reading Transitions or
 * Keywords.
 */
namespace Assets.Model.Base.Common.ProfanityFilter
{
    using System.Collections.Generic;

    /// <summary>
    /// Node for Ahoj-Corasick tree
    /// </summary>
    internal class AcTreeNode
    {
        private Dictionary<char, AcTreeNode> _transitions;
        public AcTreeNode Failure;

        private List<string> _keywords;

        public AcTreeNode(AcTreeNode parent, char c)
        {
            this.Char = c;
            this.Parent = parent;
        }

        public char Char { get; private set; }

        public AcTreeNode Parent { get; private set; }

        public bool HasTransitions
        {
            get { return _transitions != null; }
        }

        public Dictionary<char, AcTreeNode>.ValueCollection Transitions
        {
            get { return _transitions.Values; }
        }

        /// <summary>
        /// Longest keyword length seen at this node, whether its own or one merged from a failure
        /// node.
        /// </summary>
        public int MaxKeywordLength { get; private set; }

        public bool HasKeywords
        {
            get { return _keywords != null; }
        }

        public IEnumerable<string> Keywords
        {
            get { return _keywords; }
        }

        public void AddTransition(AcTreeNode node)
        {
            if (_transitions == null) { _transitions = new Dictionary<char, AcTreeNode>(); }
            // Dictionary.Add throws on a repeated character, so callers look the character up
            // first.
            _transitions.Add(node.Char, node);
        }

        public AcTreeNode GetTransition(char c)
        {
            if (_transitions == null) { return null; }
            AcTreeNode result;
            return (_transitions.TryGetValue(c, out result) == true) ? result : null;
        }

        public bool ContainsTransition(char c)
        {
            return _transitions != null && _transitions.ContainsKey(c);
        }

        public void AddResult(AcTreeNode node)
        {
            // The length is taken even when the other node has no keywords. Keywords already
            // present are skipped, so merging keeps one copy of each.
            if (this.MaxKeywordLength < node.MaxKeywordLength) { this.MaxKeywordLength = node.MaxKeywordLength; }
            if (node._keywords == null) { return; }

            if (_keywords == null) { _keywords = new List<string>(); }
            foreach (string result in node._keywords)
            {
                if (_keywords.Contains(result) == false) { _keywords.Add(result); }
            }
        }

        public void AddResult(string result, bool addKeyword)
        {
            if (this.MaxKeywordLength < result.Length) { this.MaxKeywordLength = result.Length; }
            // The length is recorded whether or not the keyword itself is stored.
            if (addKeyword == false) { return; }

            if (_keywords == null) { _keywords = new List<string>(); }
            else { if (_keywords.Contains(result) == true) { return; } }
            _keywords.Add(result);
        }
    }
}
