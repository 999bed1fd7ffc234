/*
 * Supplies a comparison that orders widgets by their object names. Names that parse as integers
 * are compared as numbers and other names ordinally, and every non-numeric name sorts before every
 * numeric one. ExecuteLayout reruns the BaseLayout on the same object.
 */
using System;

using Assets.Views.Common.Utils;

using UnityEngine;

namespace Assets.Views.Common.Layouts
{
    [AddComponentMenu("Braredex/UI/Layouts/Layout Sort By Name")]
    [RequireComponent(typeof(BaseLayout))]
    public class LayoutSortByName : Assets.Views.Controls.Layouts.LayoutSort
    {
        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Editor columns

    	[ObservableProperty(EditedCallbackName = "ExecuteLayout")]
        public bool Reverse;

        #endregion Editor columns
        /////////////////////////////////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////////////////////////////////
        #region Overriden properties

        public override Comparison<UIWidget> SortFunction
        {
            get
            {
                // By default both groups come out in descending order because the result is
                // multiplied by -1; Reverse makes them ascending. Names "2" and "10" give 2 - 10 =
                // -8, then 8, so "10" comes first by default.
                return (a, b) =>
                {
                    int aNum, bNum;
                    if (!int.TryParse(a.name, out aNum))
                    {
                        return int.TryParse(b.name, out bNum) ? -1 : (string.CompareOrdinal(a.name, b.name)*(Reverse ? 1 : -1));
                    }

                    return !int.TryParse(b.name, out bNum) ? 1 : ((aNum - bNum)*(Reverse ? 1 : -1));
                };
            }
        }

        #endregion Overriden properties
        /////////////////////////////////////////////////////////////////////////////////////////////////////

        public void ExecuteLayout()
        {
            var layoutComponent = GetComponent<BaseLayout>();
            
            if(layoutComponent == null)
            {
                return;
            }

            layoutComponent.Execute();
        }
    }
}
