/*
 * Turns polylines into a single mesh of textured, colored quads, one quad per segment, each as
 * wide as LineWidth. AddLine passes each consecutive pair of points through MakeQuad, and the quad
 * overload then appends four vertices, tiling UVs and two triangles while the color list grows in
 * step. Flush copies the accumulated lists into the mesh. Clear empties only the lists, so the
 * mesh keeps its last contents until the next Flush, while ClearAll empties the mesh as well.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map.Towers
{
    [RequireComponent(typeof(MeshFilter))]
    public class LinesRenderer : MonoBehaviour
    {
        private MeshFilter _meshFilter;
        protected Mesh _mesh;
        private MeshRenderer _meshRender;
        /// <summary>
        /// World size of one texture tile: the texture's pixel size divided by PixelPerMetr, or (1,
        /// 1) when the material has no main texture. It is set only in Init, as is _halfSize, so
        /// later changes to PixelPerMetr or LineWidth are not picked up.
        /// </summary>
        protected Vector2 _pixelMetrSize;
        protected float _halfSize;

        private List<BetterList<Vector3>> _linesList = new List<BetterList<Vector3>>();
        protected readonly BetterList<Vector3> _verts = new BetterList<Vector3>();
        protected readonly BetterList<Vector2> _uvs = new BetterList<Vector2>();
        protected readonly BetterList<Color> _cols = new BetterList<Color>();
        protected readonly BetterList<int> _indices = new BetterList<int>();
        public float PixelPerMetr = 1;
        public float LineWidth = 1;
        private Vector3 _n;
        private Vector3 _l;
        private readonly Vector3[] _q = new Vector3[4];

        protected virtual void Awake()
        {
            Init();
        }

        protected void Init()
        {
            _meshFilter = GetComponent<MeshFilter>();
            _meshRender = GetComponent<MeshRenderer>();
            _mesh = new Mesh();
            _mesh.MarkDynamic();
            _meshFilter.mesh = _mesh;

            _pixelMetrSize = (_meshRender.material.mainTexture)
                ? new Vector2(_meshRender.material.mainTexture.width, _meshRender.material.mainTexture.height)/
                  PixelPerMetr
                : Vector2.one;

            _halfSize = LineWidth*0.5f;
        }

        public void Clear()
        {
            _linesList.Clear();

            _verts.Clear();
            _uvs.Clear();
            _cols.Clear();
            _indices.Clear();
        }

        public void ClearAll()
        {
            _mesh.Clear();
            Clear();
        }

        public void AddLine(BetterList<Vector3> linePoints, Color color)
        {
            _verts.Reserve(_verts.size + (linePoints.size - 1)*4);
            _uvs.Reserve(_verts.size + (linePoints.size - 1)*4);
            _cols.Reserve(_verts.size + (linePoints.size - 1)*4);
            _indices.Reserve(_verts.size + (linePoints.size - 1)*6);

            for (var i = 0; i < linePoints.size - 1; i++)
            {
                AddLine(MakeQuad(linePoints.buffer[i], linePoints.buffer[i + 1], _halfSize));
                for (int j = 0; j < 4; j++)
                {
                    // Four colors per segment, matching the four vertices the quad overload has
                    // just added.
                    _cols.Add(color);
                }
            }
        }

        public virtual void Flush()
        {
            _mesh.Clear();
            _mesh.vertices = _verts.buffer;
            _mesh.uv = _uvs.buffer;
            _mesh.colors = _cols.buffer;
            _mesh.triangles = _indices.ToArray();
            _mesh.RecalculateBounds();
        }

        private static void CrossFast(Vector3 lhs, Vector3 rhs, ref Vector3 result)
        {
            result.Set(lhs.y*rhs.z - lhs.z*rhs.y, lhs.z*rhs.x - lhs.x*rhs.z, lhs.x*rhs.y - lhs.y*rhs.x);
        }

        private static void NormalizeFast(ref Vector3 result)
        {
            var magn = result.magnitude;

            if (magn > 0.00001f)
            {
                result.Set(result.x/magn, result.y/magn, result.z/magn);
            }
            else
            {
                result.Set(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Offsets both endpoints by w along the normalized double cross product (s × e) × (e − s),
        /// which is perpendicular to the segment. For s = (0, 1, 0), e = (1, 1, 0) and w = 0.5 the
        /// offset is (0, 0.5, 0), which gives corners (0, 0.5), (0, 1.5), (1, 0.5) and (1, 1.5). If
        /// s and e are parallel as vectors from the origin, the cross product is zero and the quad
        /// collapses to a line. The same array is returned on every call, so use it before calling
        /// again.
        /// </summary>
        protected Vector3[] MakeQuad(Vector3 s, Vector3 e, float w)
        {
            CrossFast(s, e, ref _n);
            CrossFast(_n, e - s, ref _l);
            NormalizeFast(ref _l);
            _l = _l*-w;
            var l2 = _l*-1;

            _q[0].Set(s.x + l2.x, s.y + l2.y, s.z + l2.z);
            _q[1].Set(s.x + _l.x, s.y + _l.y, s.z + _l.z);
            _q[2].Set(e.x + l2.x, e.y + l2.y, e.z + l2.z);
            _q[3].Set(e.x + _l.x, e.y + _l.y, e.z + _l.z);
            return _q;
        }

        protected void AddLine(Vector3[] quad)
        {
            var start = _verts.size;

            _verts.AddRange(quad);

            // U spans the quad's width and V its length, both measured in texture tiles; a 4-unit
            // segment with a 2-unit tile gives V from 0 to 2.
            var u10Length = (quad[0] - quad[1]).magnitude/_pixelMetrSize.x;
            var u23Length = (quad[3] - quad[1]).magnitude/_pixelMetrSize.y;

            _uvs.Resize(start + 4);
            _uvs.buffer[start].Set(u10Length, 0);
            _uvs.buffer[start + 1].Set(0, 0);
            _uvs.buffer[start + 2].Set(u10Length, u23Length);
            _uvs.buffer[start + 3].Set(0, u23Length);

            var indexStart = _indices.size;
            _indices.Resize(_indices.size + 6);
            // Two triangles, (0, 1, 2) and (1, 3, 2), counted from the quad's first vertex.
            _indices.buffer[indexStart] = start;
            _indices.buffer[indexStart + 1] = start + 1;
            _indices.buffer[indexStart + 2] = start + 2;
            _indices.buffer[indexStart + 3] = start + 1;
            _indices.buffer[indexStart + 4] = start + 3;
            _indices.buffer[indexStart + 5] = start + 2;
        }
    }
}
