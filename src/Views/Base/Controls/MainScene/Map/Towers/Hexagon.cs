using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    /// <summary>
    /// The template cell of a hexagon map: a pointy-topped hexagon of the given radius, built as
    /// six triangles around its centre.
    /// </summary>
    public class Hexagon : MonoBehaviour
    {
        public float Radius = 1f;

        /// <summary>
        /// The distance between the centres of two neighbours in a row.
        /// </summary>
        public float Width
        {
            get { return Mathf.Sqrt(3f) * Radius; }
        }

        /// <summary>
        /// The distance between two rows, which interlock by a quarter of the hexagon.
        /// </summary>
        public float Height
        {
            get { return 1.5f * Radius; }
        }

        /// <summary>
        /// Adds the centre and the six corners (from the top, clockwise), a white colour for each,
        /// and the indices of the six triangles.
        /// </summary>
        public void FillGeometry(List<Vector3> verts, List<Color> colors, List<int> indices)
        {
            var first = verts.Count;
            verts.Add(Vector3.zero);
            colors.Add(Color.white);
            for (var i = 0; i < 6; i++)
            {
                var angle = Mathf.PI / 2f - i * Mathf.PI / 3f;
                verts.Add(new Vector3(Mathf.Cos(angle) * Radius, Mathf.Sin(angle) * Radius, 0f));
                colors.Add(Color.white);
            }
            for (var i = 0; i < 6; i++)
            {
                indices.Add(first);
                indices.Add(first + 1 + i);
                indices.Add(first + 1 + (i + 1) % 6);
            }
        }
    }
}
