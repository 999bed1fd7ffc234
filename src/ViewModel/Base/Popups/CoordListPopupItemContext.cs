/*
 * One row of a coordinates list, holding the map position shown and whether it is the final row,
 * both fixed when the row is built.
 */
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Popups {
    public class CoordListPopupItemContext : SimpleContext {
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly BoolProperty IsLastElement = new BoolProperty();

        public CoordListPopupItemContext(MapPos mapPos, bool isLastElement = false) {
            Coordinates.Set(mapPos);
            IsLastElement.Set(isLastElement);
        }
    }
}
