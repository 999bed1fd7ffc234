/*
 * Keeps at most one selected object, calling Deselect on the old one and Select on the new one.
 * With unselectOnSecondHit, hitting the selected object again clears the selection instead of
 * selecting it anew.
 */
using System;

namespace Assets.ViewModel.Base.Common.Misc
{
    public class SelectionHolder<TSelectable> : IDisposable where TSelectable : class, ISelectable
    {
        private TSelectable _selectedObject;
        private readonly bool _unselectOnSecondHit;

        public SelectionHolder(bool unselectOnSecondHit = false)
        {
            _unselectOnSecondHit = unselectOnSecondHit;
        }

        public void ToggleSelection(TSelectable objectToSelect)
        {
            // The current object is deselected first in every case. Without unselectOnSecondHit,
            // hitting the same object deselects it and then selects it again.
            if (_selectedObject != null)
            {
                _selectedObject.Deselect();
            }

            if (_unselectOnSecondHit && _selectedObject == objectToSelect)
            {
                _selectedObject = null;
                return;
            }

            if (objectToSelect == null)
            {
                return;
            }

            _selectedObject = objectToSelect;
            _selectedObject.Select();
        }

        public void ResetSelection()
        {
            if (_selectedObject == null)
            {
                return;
            }

            _selectedObject.Deselect();
            _selectedObject = null;
        }

        public void Dispose()
        {
            // Only drops the reference; Deselect is not called.
            _selectedObject = null;
        }
    }
}
