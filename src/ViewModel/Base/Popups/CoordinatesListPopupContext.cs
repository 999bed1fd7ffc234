/*
 * Lists map positions from the popup state, one row per position, with the final row flagged.
 */
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Popups {
    public class CoordinatesListPopupContext : PopupContext<CoordinatesListPopupContext.State> {
        public readonly Collection<CoordListPopupItemContext> Coordinates = new Collection<CoordListPopupItemContext>();

        protected override void Set() {
            // A null or empty list leaves the collection empty.
            if (CurrentState.MapPositions == null || CurrentState.MapPositions.Count == 0) {
                return;
            }

            for (int i = 0, count = CurrentState.MapPositions.Count; i < count; ++i) {
                // Only the final index gets the flag, so with three positions just the third row
                // is marked last. Rows are added without clearing earlier ones.
                Coordinates.Add(new CoordListPopupItemContext(CurrentState.MapPositions[i], i == count - 1));
            }
        }  

        public void ClosePopup() {
            Close(false);
        }

        public new class State {
            public List<MapPos> MapPositions;
        }
    }
}
