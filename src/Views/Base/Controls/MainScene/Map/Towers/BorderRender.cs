using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    /// <summary>
    /// Draws the borders of a hexagon map as lines; it takes the cell shape from the map's template
    /// hexagon.
    /// </summary>
    public class BorderRender : LinesRenderer
    {
        private readonly BetterList<Vector3> _outline = new BetterList<Vector3>();

        /// <summary>
        /// Takes the outline of one cell, the six corners and the first again, to draw borders with.
        /// </summary>
        public void Init(Hexagon template)
        {
            _outline.Clear();
            for (var i = 0; i <= 6; i++)
            {
                var angle = Mathf.PI / 2f - (i % 6) * Mathf.PI / 3f;
                _outline.Add(new Vector3(Mathf.Cos(angle) * template.Radius, Mathf.Sin(angle) * template.Radius, 0f));
            }
        }
    }
}
