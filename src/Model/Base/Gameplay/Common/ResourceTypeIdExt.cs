/*
 * Maps resource types to a localized display name and to an icon sprite name, throwing
 * ArgumentOutOfRangeException for any type without a mapping.
 */
using System;

namespace Assets.Model.Base.Gameplay.Common
{
    public static class ResourceTypeIdExt
    {
        /// <summary>
        /// Covers money, uranium, titanite, gold money and silver; each call looks the key up
        /// through Localization again rather than caching the text.
        /// </summary>
        public static string GetGenericName(this ResourceTypeId typeId)
        {
            switch (typeId)
            {
                case ResourceTypeId.Money:
                    return Localization.Get("forms-common_money");
                case ResourceTypeId.Uranium:
                    return Localization.Get("forms-common_uranium");
                case ResourceTypeId.Titanite:
                    return Localization.Get("forms-common_titanite");
                case ResourceTypeId.GoldMoney:
                    return Localization.Get("forms-common_crystalls");
                case ResourceTypeId.Silver:
                    return Localization.Get("forms-common_silver");
                default:
                    throw new ArgumentOutOfRangeException("typeId");
            }
        }

        /// <summary>
        /// Covers four types only; silver has a display name above but no case here, so it throws
        /// just like an unknown value.
        /// </summary>
        public static string GetIconName(this ResourceTypeId typeId)
        {
            switch (typeId)
            {
                case ResourceTypeId.Money:
                    return "TDRu_resours_3";
                case ResourceTypeId.Uranium:
                    return "TDRu_resours_1";
                case ResourceTypeId.Titanite:
                    return "TDRu_resours_2";
                case ResourceTypeId.GoldMoney:
                    return "TDRu_resours_cristal";
                default:
                    throw new ArgumentOutOfRangeException("typeId");
            }
        }
    }
}
