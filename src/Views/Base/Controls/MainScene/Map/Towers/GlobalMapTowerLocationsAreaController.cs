using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    /// <summary>
    /// Paints the areas of the tower locations on a hexagon map: one cell per area, at the area's
    /// map position counted from the lowest one, coloured by the alliance that holds the tower.
    /// Cells without an area, or with a tower no alliance holds, stay clear.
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
            _context.TowerLocationsArea.Changed += OnAreasChanged;
            Redraw();
        }

        public void Unbind(GlobalMapContext context)
        {
            context.TowerLocationsArea.Changed -= OnAreasChanged;
            if (_context == context)
            {
                _context = null;
            }
        }

        private void OnAreasChanged(IEnumerable<GlobalMapTowerLocationAreaContext> added, IEnumerable<GlobalMapTowerLocationAreaContext> removed)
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

            var minX = areas.Min(a => a.LocationNote.MapPos.X);
            var minY = areas.Min(a => a.LocationNote.MapPos.Y);
            var width = areas.Max(a => a.LocationNote.MapPos.X) - minX + 1;
            var height = areas.Max(a => a.LocationNote.MapPos.Y) - minY + 1;

            _cells.Clear();
            for (var i = 0; i < width * height; i++)
            {
                _cells.Add(0);
            }
            foreach (var area in areas)
            {
                var pos = area.LocationNote.MapPos;
                _cells[(pos.X - minX) * height + (pos.Y - minY)] = area.LocationNote.OccupantAllianceId ?? 0;
            }

            Map.SetColorConvertFunc(AllianceColor);
            Map.CalculateGeometry(_geometry, _cells, width, height);
            Map.FlushGeometry(_geometry);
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
