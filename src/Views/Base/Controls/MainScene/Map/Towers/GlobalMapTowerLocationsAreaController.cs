using System.Linq;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.GlobalMap;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    /// <summary>
    /// Paints the areas of the tower locations on a hexagon map on the towers map, anew for each
    /// answer of the towers map: one cell per area, at the towers map's grid cell of the tower
    /// counted from the lowest one, coloured by the alliance that holds the tower. Cells without an
    /// area, or with a tower no alliance holds, stay clear.
    /// </summary>
    public class GlobalMapTowerLocationsAreaController : MonoBehaviour
    {
        private static readonly Color NoAllianceColor = new Color(0, 0, 0, 0);

        public HexagonMap Map;

        /// <summary>
        /// Alliances take these colours in turn, by their id.
        /// </summary>
        public ColorList AllianceColors;

        private readonly Geometry _geometry = new Geometry();
        private readonly BetterList<long> _cells = new BetterList<long>();
        private GlobalMapContext _context;

        public void Bind(GlobalMapContext context)
        {
            _context = context;
            _context.TowersLocationUpdated += OnTowersLocationUpdated;
            Redraw();
        }

        public void Unbind(GlobalMapContext context)
        {
            context.TowersLocationUpdated -= OnTowersLocationUpdated;
            if (_context == context)
            {
                _context = null;
            }
        }

        private void OnTowersLocationUpdated(GetTowersMapCmd cmd)
        {
            Redraw();
        }

        private void Redraw()
        {
            if (Map == null || _context == null)
            {
                return;
            }

            var areas = _context.TowerLocationsArea.Contexts.Where(a => a.LocationNote != null && a.LocationNote.MapPos != null).ToList();
            if (areas.Count == 0)
            {
                return;
            }

            var tiles = Map.GetComponentInParent<MapBaseController>();
            var step = tiles.GridStepValue;
            var cells = areas.Select(a => new ElementPosition(new MapPosStruct(a.LocationNote.MapPos), step).GridPosition).ToList();
            var minX = cells.Min(c => c.X);
            var minY = cells.Min(c => c.Y);
            var width = cells.Max(c => c.X) - minX + 1;
            var height = cells.Max(c => c.Y) - minY + 1;

            _cells.Clear();
            for (var i = 0; i < width * height; i++)
            {
                _cells.Add(0);
            }
            for (var i = 0; i < areas.Count; i++)
            {
                _cells[(cells[i].X - minX) * height + (cells[i].Y - minY)] = areas[i].LocationNote.OccupantAllianceId ?? 0;
            }

            Map.SetColorConvertFunc(AllianceColor);
            Map.CalculateGeometry(_geometry, _cells, width, height);
            Map.FlushGeometry(_geometry);
            // The hexagons lie a grid cell apart: the even rows on their cells' middles, the odd
            // rows half a cell to the left.
            tiles.PositionElement(Map.gameObject, new MapPosStruct(minX * step, minY * step + step / 2));
            Map.transform.localScale = new Vector3(tiles.CellSizeValue / Map.Template.Width, tiles.CellSizeValue / Map.Template.Height, 1f);
        }

        private Color AllianceColor(long allianceId)
        {
            if (allianceId == 0 || AllianceColors == null || AllianceColors.Colors.Count == 0)
            {
                return NoAllianceColor;
            }
            return AllianceColors.Colors[(int) (allianceId % AllianceColors.Colors.Count)];
        }
    }
}
