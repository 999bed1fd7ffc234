using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    /// <summary>
    /// The buffers of one mesh: vertices with their colours, and triangle indices.
    /// </summary>
    public class Geometry
    {
        public readonly BetterList<Vector3> Verts = new BetterList<Vector3>();
        public readonly BetterList<Color> Colors = new BetterList<Color>();
        public readonly BetterList<int> Indices = new BetterList<int>();

        public void Clear()
        {
            Verts.Clear();
            Colors.Clear();
            Indices.Clear();
        }
    }
}
