/*
 * Builds the keyword tree for searching: one path of character nodes per keyword, with each
 * keyword recorded at its last node, then optionally failure links found level by level. Each node
 * links to the deepest node spelling a proper suffix of its path and takes on that node's
 * keywords.
 */
namespace Assets.Model.Base.Common.ProfanityFilter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class AcTree
    {
        /// <summary>
        /// Builds with failure links; ignoreCase first puts the keywords in lower case, as the text
        /// searched is.
        /// </summary>
        public static AcTreeNode Build(IEnumerable<string> keywords, bool ignoreCase = false)
        {
            return Build(ignoreCase ? keywords.Select(k => k.ToLower()) : keywords, true, true);
        }

        public static AcTreeNode Build(IEnumerable<string> keywords, bool findFailures, bool addKeywords)
        {
            AcTreeNode root = BuildTransitions(keywords, addKeywords);
            if (findFailures == true) { FindFailures(root); }
            return root;
        }

        private static AcTreeNode BuildTransitions(IEnumerable<string> keywords, bool addKeywords)
        {
            AcTreeNode root = new AcTreeNode(null, ' ');

            foreach (string word in keywords)
            {
                AcTreeNode ptr = root;
                foreach (char ch in word)
                {
                    AcTreeNode next = ptr.GetTransition(ch);
                    if (next == null)
                    {
                        next = new AcTreeNode(ptr, ch);
                        ptr.AddTransition(next);
                    }
                    ptr = next;
                }
                // A repeated keyword reaches the same node and is stored once.
                ptr.AddResult(word, addKeywords);
            }

            return root;
        }

        private static void FindFailures(AcTreeNode root)
        {
            List<AcTreeNode> current = new List<AcTreeNode>();
            // Depth-one nodes fail to the root. The breadth-first pass then handles each level
            // only after its parents' links are set.
            if (root.HasTransitions == true)
            {
                foreach (AcTreeNode node in root.Transitions)
                {
                    node.Failure = root;
                    if (node.HasTransitions == true)
                    {
                        foreach (AcTreeNode childNode in node.Transitions) { current.Add(childNode); }
                    }
                }
            }

            while (current.Count != 0)
            {
                List<AcTreeNode> next = new List<AcTreeNode>();

                foreach (AcTreeNode node in current)
                {
                    AcTreeNode ptr = node.Parent.Failure;
                    char ch = node.Char;
                    // Walks the parent's failure chain to a node with a transition on the same
                    // character. root.Failure is still null here, so a walk past the root ends in
                    // null instead of looping.
                    while (ptr != null && ptr.ContainsTransition(ch) == false) { ptr = ptr.Failure; }
                    if (ptr == null) { node.Failure = root; }
                    else
                    {
                        node.Failure = ptr.GetTransition(ch);
                        // The failure node is shallower and already merged, so this node gets
                        // every keyword ending at it: with "she" and "he", the "she" node fails to
                        // "he" and lists both.
                        node.AddResult(node.Failure);
                    }

                    if (node.HasTransitions == true)
                    {
                        foreach (AcTreeNode childNode in node.Transitions) { next.Add(childNode); }
                    }
                }

                current = next;
            }

            // Set only after the pass, since setting it earlier would make the walk above loop
            // forever on characters the root lacks.
            root.Failure = root;
        }
    }
}
