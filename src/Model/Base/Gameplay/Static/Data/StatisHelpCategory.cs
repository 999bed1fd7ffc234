/*
 * Defines help content read from JSON as categories. Each category has a title and a list of
 * items, and each item carries a title and a description.
 */
using System;
using Json;
using Assets.Model.Base.Common.Localization;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticHelpCategory
    {
        [Json("t")] public String Title;
        [Json("s")] public List<StaticHelpItem> SubNodes;
    }

    public class StaticHelpItem
    {
        [Json("t")] public String Title;
        [Json("d")] public String Description;
    }
}
