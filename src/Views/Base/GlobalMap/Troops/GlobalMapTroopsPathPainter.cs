/*
 * Draws a troop's path on the global map as a stretched quad line plus two end-point quads, all
 * cloned from templates under LinesContainer and placed from a GlobalMapTroopsTrajectory. Set
 * creates the clones once, builds or recolors the quad meshes and assigns materials. The
 * trajectory's OnChange, hooked in OnEnable, restarts the DrawLine coroutine. DrawLine waits until
 * the clones exist, so nothing is drawn until Set has run. It then centres, rotates and stretches
 * the line between Start and Finish and moves the point quads to the ends.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Views.Base.GlobalMap.Troops
{
    public class GlobalMapTroopsPathPainter : MonoBehaviour
    {
        public GameObject LinesContainer;
        public GameObject LineTemplate;
        public GameObject LinePointTemplate;

        public Material Material;

        [HideInInspector]
        public bool IsMyUnit;

        public GlobalMapTroopsTrajectory Trajectory;

        public float LineWidth = 0.1f;
        public float OthersLineWidth = 0.05f;
        public float AngleStep = 0.2f;

        private MeshRenderer _trajectoryRenderer;
        private MeshRenderer[] _pointsRenderers;

        private GameObject _instantiated;

        private GameObject _instantiatedStartPoint;
        private GameObject _instantiatedEndPoint;

        private Material _pointsMaterial;

        /// <summary>
        /// False until the first DrawLine pass; only that pass pushes Material onto the line
        /// renderer.
        /// </summary>
        private bool _drawed;

        private Mesh _lineMesh;
        private Mesh _pointMesh;

        public void Set(Color color, Material mat, Material pointMat)
        {
            // The line and both point clones are created together on the first Set only.
            if (_trajectoryRenderer == null)
            {
                _trajectoryRenderer = CreateRenderer();
            }

            Material = mat;
            _pointsMaterial = pointMat;

            if (_lineMesh == null)
            {
                // Half-extents of 0.5 give a unit quad centred on the origin, which DrawLine
                // relies on when it scales X by the path length.
                _lineMesh = CreateMesh(color, 0.5f, 0.5f);
            }
            else
            {
                SetMeshColor(color, _lineMesh);
            }

            // Needs _instantiated, which the first branch above guarantees by this point.
            SetMeshScaledUV(_lineMesh);

            if (_trajectoryRenderer != null)
            {
                _trajectoryRenderer.sharedMaterial = mat;
                _trajectoryRenderer.GetComponent<MeshFilter>().sharedMesh = _lineMesh;
            }

            if (_pointsRenderers != null)
            {
                // Each Set builds a fresh point mesh, shared by both point renderers.
                _pointMesh = CreateMesh(color, 0.5f, 0.5f);
                for (var i = 0; i < _pointsRenderers.Length; i++)
                {
                    var pointsRenderer = _pointsRenderers[i];
                    pointsRenderer.sharedMaterial = _pointsMaterial;
                    pointsRenderer.GetComponent<MeshFilter>().sharedMesh = _pointMesh;
                }
            }
            else
            {
                SetMeshColor(color, _pointMesh);
            }
        }

        public void Awake()
        {
            if (Trajectory == null)
            {
                Trajectory = GetComponent<GlobalMapTroopsTrajectory>();
            }

        }

        public void OnEnable()
        {
            if (Trajectory != null)
            {
                TrajectoryChanged();
                Trajectory.OnChange += TrajectoryChanged;
            }
        }

        public void OnDisable()
        {
            if (Trajectory != null)
            {
                Trajectory.OnChange -= TrajectoryChanged;
            }
        }

        private void TrajectoryChanged()
        {
            this.StopCoroutine(DrawLine());
            // Redraw on every trajectory change; the coroutine itself waits until the renderers
            // exist.
            this.StartCoroutine(DrawLine());
        }

        private MeshRenderer CreateRenderer()
        {
            _instantiated = Instantiate(LineTemplate);
            _instantiated.transform.parent = LinesContainer.transform;
            // Clones take this object's layer so the same cameras render them.
            _instantiated.layer = this.gameObject.layer;

            _trajectoryRenderer = _instantiated.GetComponent<MeshRenderer>();


            _pointsRenderers = new MeshRenderer[2];

            _instantiatedStartPoint = Instantiate(LinePointTemplate);
            _instantiatedStartPoint.transform.parent = LinesContainer.transform;
            _instantiatedStartPoint.layer = gameObject.layer;
            _pointsRenderers[0] = _instantiatedStartPoint.GetComponent<MeshRenderer>();

            _instantiatedEndPoint = Instantiate(LinePointTemplate);
            _instantiatedEndPoint.transform.parent = LinesContainer.transform;
            _instantiatedEndPoint.layer = gameObject.layer;
            _pointsRenderers[1] = _instantiatedEndPoint.GetComponent<MeshRenderer>();

            return _trajectoryRenderer;
        }

        private IEnumerator DrawLine()
        {
            // Polls once per frame until Set has created the line clone.
            while (_trajectoryRenderer == null || _instantiated == null)
            {
                yield return null;
            }

            if (!_drawed)
            {
                _trajectoryRenderer.sharedMaterial = Material;
            }

            var from = Trajectory.Start;
            var to = Trajectory.Finish;

            var distance = Vector3.Distance(from, to);


            _instantiated.transform.eulerAngles = Trajectory.GetEulerAngles();

            // With a unit quad centred at the origin, centring at the midpoint and scaling X by
            // the distance spans the path exactly: from (0,0,0) to (6,0,0) gives position (3,0,0),
            // X scale 6, edges at 0 and 6.
            var localPos = (from + to) / 2f;

            _instantiated.transform.localPosition = localPos;

            _instantiated.transform.localScale = new Vector3(distance, _instantiated.transform.localScale.y, _instantiated.transform.localScale.z);

            _instantiatedStartPoint.transform.localPosition = Trajectory.Start;
            _instantiatedEndPoint.transform.localPosition = Trajectory.Finish;
		
            foreach (var pointsRenderer in _pointsRenderers)
            {
                pointsRenderer.sharedMaterial = _pointsMaterial;
            }

            _drawed = true;

            if (_lineMesh != null)
            {
                // UVs are recomputed after the scale change so their ratio matches the new length.
                SetMeshScaledUV(_lineMesh);
            }
        }

        private Mesh CreateMesh(Color color, float width, float height)
        {
            var mesh = new Mesh();
            mesh.name = "QuadMesh";
            // Four corners in order bottom-left, bottom-right, top-right, top-left, all at the
            // same small Z.
            mesh.vertices = new[]
         {
           new Vector3(-width, -height, 0.01f), 
           new Vector3( width, -height, 0.01f),
           new Vector3( width, height, 0.01f),
           new Vector3(-width, height, 0.01f)
        };
            mesh.uv = new[]
         {
           new Vector2(1, 0), 
           new Vector2(0, 0),
           new Vector2(0, 1),
           new Vector2(1, 1)
        };

            SetMeshColor(color, mesh);
        
            // Two triangles sharing the 0 to 2 diagonal cover the quad.
            mesh.triangles = new[]
         {
           2, 1, 0,
           3, 2, 0
        };
            mesh.RecalculateNormals();

            return mesh;
        }

        private void SetMeshColor(Color color, Mesh mesh)
        {
            // One Color32 copied to all four vertices, so the tint is uniform across the quad.
            var color32 = ((Color32) color);
            mesh.colors32 = new[]
         {
           color32,
           color32,
           color32,
           color32
        };
        }

        /// <summary>
        /// Row magnitudes of worldToLocal are the inverse of the world scale per axis, so scale
        /// ends up as the world scale. Example: localScale (4, 0.5, 1) under an unscaled parent
        /// gives rows of 0.25, 2 and 1, so scale is (4, 0.5, 1).
        /// </summary>
        private void SetMeshScaledUV(Mesh mesh)
        {
            var matrix = _instantiated.transform.worldToLocalMatrix;
            var objScale = new Vector3(((Vector3) matrix.GetRow(0)).magnitude, ((Vector3) matrix.GetRow(1)).magnitude, ((Vector3) matrix.GetRow(2)).magnitude);
            var scale = new Vector3(1f / objScale.x, 1f / objScale.y, 1f / objScale.z);
            mesh.uv = new[]
         {
           GetUvFromScale(1, 0, scale), 
           GetUvFromScale(0, 0, scale),
           GetUvFromScale(0, 1, scale),
           GetUvFromScale(1, 1, scale)
        };
        }

        private static Vector2 GetUvFromScale(float x, float y, Vector3 objScale)
        {
            // U takes the input y, and V takes x times scale.x / scale.y. With scale (4, 0.5, 1),
            // V runs 0 to 8, so the texture coordinate grows with length relative to height.
            var result = new Vector2(y, x * (1f / objScale.y * objScale.x));
            return result;
        }
    }
}
