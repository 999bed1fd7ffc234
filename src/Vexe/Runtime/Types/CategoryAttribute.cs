/*
 * Defines three small enums used to configure categories: which display features are turned on,
 * which kinds of member a category covers, and whether category sets are merged by union or by
 * intersection. CategoryDisplay and CategoryMemberType are bit flags, so values combine with |.
 */
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    [Flags]
    public enum CategoryDisplay
    {
        MemberSplitter    = 1,
        CategorySplitter  = 2,
        BoxedMembersArea  = 4,
        Headers           = 8,
        BoxedHeaders      = 16
    }

    [Flags]
    public enum CategoryMemberType
    {
        None = 0,
        /// <summary>
        /// Field starts at bit 2, so the values 1 and 2 are unused and All works out to 4+8+16 =
        /// 28.
        /// </summary>
        Field = 1 << 2,
        Method = 1 << 3,
        Property = 1 << 4,
        All = Field | Method | Property
    }

    public enum CategorySetOp { Union, Intersection }
}
