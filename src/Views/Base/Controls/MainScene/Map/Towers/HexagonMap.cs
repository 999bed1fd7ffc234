/*
 * Builds one Unity mesh that holds a grid of hexagons. Each hexagon is a copy of the Template
 * hexagon's vertices, colors and indices, moved to its grid cell and tinted by the color a
 * caller-supplied function returns for that cell's id. CalculateGeometry fills a Geometry buffer
 * with positions, colors and shifted indices and records the grid size, and FlushGeometry then
 * pushes that buffer to the mesh. For a color-only refresh, UpdateGeometryColors rewrites the
 * colors in the same buffer and FlushUpdatedColors uploads only those. Data is read column-major,
 * so cell (x, y) uses data[x * height + y].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Array = System.Array;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    [RequireComponent(typeof(MeshFilter))]
    public class HexagonMap : MonoBehaviour
    {
        /// <summary>
        /// Fully transparent; used when no converter is set or when a cell lies outside the
        /// incoming data.
        /// </summary>
        private static readonly Color EmptyHexColor = new Color(0, 0, 0, 0);

        public Hexagon Template;
        public BorderRender BorderRender;

        private MeshFilter _meshFilter;
        private Mesh _mesh;

        /// <summary>
        /// Per-hexagon template geometry, filled once in Awake and copied for every cell.
        /// </summary>
        private readonly List<Vector3> _hexVerts = new List<Vector3>();
        private readonly List<Color> _hexCols = new List<Color>();
        private readonly List<int> _hexIndices = new List<int>();
        private float _hexWidth;
        private float _hexHeight;
        private IdToColorDelegate _idToColorFunc;
        /// <summary>
        /// Grid size from the last CalculateGeometry call; UpdateGeometryColors walks this grid,
        /// not the one passed to it.
        /// </summary>
        private int _width;
        private int _height;


        private void Awake()
        {
            _meshFilter = GetComponent<MeshFilter>();
            _mesh = new Mesh();
            _mesh.MarkDynamic();
            _meshFilter.mesh = _mesh;

            Template.FillGeometry(_hexVerts, _hexCols, _hexIndices);

            _hexWidth = Template.Width;
            _hexHeight = Template.Height;

            BorderRender.Init(Template);
        }

        public void SetColorConvertFunc(IdToColorDelegate func)
        {
            _idToColorFunc = func;
        }

        private Color IdToColor(long id)
        {
            return _idToColorFunc != null ? _idToColorFunc(id) : EmptyHexColor;
        }

        /// <summary>
        /// Expects geomToFill to still have the layout from the last CalculateGeometry. Cells
        /// beyond the new width or height get the transparent color; for example, after building
        /// 4x4 and updating with 3x4 data, the whole x = 3 column is cleared.
        /// </summary>
        public void UpdateGeometryColors(Geometry geomToFill, BetterList<long> data, int width, int height)
        {
            var hexColsCount = _hexCols.Count;
            for (var x = 0; x < _width; x++)
            {
                for (var y = 0; y < _height; y++)
                {
                    var baseIndex = (x * _height + y) * hexColsCount;
                    var color = (x < width && y < height) ? IdToColor(data[x * height + y]) : EmptyHexColor;
                    for (var c = 0; c < hexColsCount; c++)
                    {
                        geomToFill.Colors.buffer[baseIndex + c] = color;
                    }
                }
            }
        }

        public void FlushUpdatedColors(Geometry geometry)
        {
            _mesh.colors = geometry.Colors.buffer;
            _mesh.UploadMeshData(false);
        }

        public void CalculateGeometry(Geometry geomToFill, BetterList<long> data, int width, int height)
        {
            geomToFill.Clear();

            var hexVertIndexOffset = 0;
            var hexCentr = Vector3.zero;

            var hexCount = width * height;

            var vertsCount = hexCount * _hexVerts.Count;
            geomToFill.Verts.ResizeTrimmed(vertsCount);
            geomToFill.Colors.ResizeTrimmed(vertsCount);
            geomToFill.Indices.ResizeTrimmed(hexCount * _hexIndices.Count);

            var hexView = 0;
            var hexInd = 0;
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    // Odd rows sit flush and even rows shift right by half a hexagon. With hexagon
                    // width 1 and height 0.75, cell (1, 2) is in an even row, so its center is
                    // (1.5, 1.5, 0).
                    hexCentr.Set(x * _hexWidth + (y % 2 == 0 ? _hexWidth * 0.5f : 0), y * _hexHeight, 0);

                    for (var j = 0; j < _hexVerts.Count; j++)
                    {
                        var v = _hexVerts[j];
                        geomToFill.Verts.buffer[hexView + j].Set(v.x + hexCentr.x, v.y + hexCentr.y, v.z + hexCentr.z);
                    }

                    var color = IdToColor(data[x * height + y]);
                    for (var c = 0; c < _hexCols.Count; c++)
                    {
                        geomToFill.Colors.buffer[hexView + c] = color;
                    }

                    for (var i = 0; i < _hexIndices.Count; i++)
                    {
                        var idx = _hexIndices[i];
                        // Template indices point at the template's own vertices, so they are
                        // shifted past every vertex written for earlier cells; with a 7-vertex
                        // template the third cell adds 14.
                        geomToFill.Indices.buffer[hexInd + i] = idx + hexVertIndexOffset;
                    }

                    hexVertIndexOffset += _hexVerts.Count;
                    hexView += _hexVerts.Count;
                    hexInd += _hexIndices.Count;
                }
            }

            _width = width;
            _height = height;
        }

        public void FlushGeometry(Geometry geometry)
        {
            // Clearing first lets the vertex count change without Unity checking the new vertices
            // against the old triangles, and the vertices are set before the triangles that index
            // them.
            _mesh.Clear();
            _mesh.vertices = geometry.Verts.buffer;
            _mesh.colors = geometry.Colors.buffer;
            _mesh.triangles = geometry.Indices.ToArray();
            _mesh.RecalculateBounds();
            _mesh.UploadMeshData(false);
        }

        public delegate Color IdToColorDelegate(long id);
    }
}
