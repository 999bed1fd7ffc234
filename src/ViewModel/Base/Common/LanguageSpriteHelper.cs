using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;

namespace Assets.ViewModel.Base.Common
{
    /// <summary>
    /// Maps language indices to flag sprite names.
    /// </summary>
    public static class LanguageSpriteHelper  {
        /// <summary>
        /// Dictionary of language indices and their flag sprite names.
        /// </summary>
        public static readonly Dictionary<int, string> CountriesSprites = new Dictionary<int, string>
        {
             {0, "flag_en"},
            {1, "flag_en"},
            {2, "flag_ru"},
            {3, "flag_de"},
            {4, "flag_fr"},
            {5, "flag_sp"},
            {6, "flag_it"},
            {7, "flag_br_pt"},
            {8, "flag_cn"},
            {10, "flag_jp"},
            {9, "flag_kr"}
        };
    }
}
