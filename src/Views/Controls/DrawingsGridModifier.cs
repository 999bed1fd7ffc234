/*
 * Sets a grid layout's items per line from the size of a bound collection. It checks again
 * whenever the collection's items change, then runs the base change handling.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class DrawingsGridModifier : NguiBinding
    {
        Collection _drawings;
        
        GridLayout _gridLayout;


        protected override void Bind()
        {
            _gridLayout = GetComponent<GridLayout>();
            // The as cast yields null for a non-Collection result, and then no handler is
            // attached.
            _drawings = FindCollection(Path) as Collection;
            if (_drawings != null)
            {
                _drawings.OnItemsChanged += OnChange;
            }
        } 

        protected override void Unbind()
        {
            if (_drawings != null)
            {
                _drawings.OnItemsChanged -= OnChange;
            }
        }

        protected override void OnChange()
        {
            if (_drawings == null)
            {
                return;
            }

            var itemsCount = _drawings.Count;
            if(itemsCount%4 == 0)
            {
                _gridLayout.MaxPerLine = 4;
            }

            // This check runs after the one for four and wins when both hold. 12 items give 3 per
            // line, 8 give 4, 10 leave it unchanged, and 0 ends at 3.
            if(itemsCount%6 == 0)
            {
                _gridLayout.MaxPerLine = 3;
            }
            base.OnChange();
        }
    }
}
