/*
 * Pairs a keyword with an index. Empty, with index -1 and an empty keyword, serves as the
 * no-result value.
 */
using System;

namespace Assets.Model.Base.Common.ProfanityFilter
{
    public struct AcSearchResult
    {
        public readonly int Index;
        public readonly string Keyword;

        public AcSearchResult(int index, string keyword)
        {
            Index = index;
            Keyword = keyword;
        }

        public static AcSearchResult Empty = new AcSearchResult(-1, string.Empty);
    }
}
