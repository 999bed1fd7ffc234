// Stand-in for the NGUI interface kit: UIRect, the base of widgets and panels, a rectangle that
// can be anchored to the sides of other objects.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side's anchor: the side sits at the given fraction of the target's span plus a pixel
    /// offset.
    /// </summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;

        /// <summary>
        /// 0 is the target's left or bottom, 0.5 its centre, 1 its right or top.
        /// </summary>
        public float relative;

        public int absolute;

        [NonSerialized]
        public UIRect rect;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        /// <summary>
        /// Anchors to the left (or bottom), centre or right (or top) of the target, whichever
        /// offset is smallest.
        /// </summary>
        public void SetToNearest(float abs0, float abs1, float abs2)
        {
            SetToNearest(abs0, abs1, abs2, 0f, 0.5f, 1f);
        }

        /// <summary>
        /// Takes the candidate with the smallest offset (the first one on a tie): its fraction
        /// becomes relative and its offset absolute.
        /// </summary>
        public void SetToNearest(float abs0, float abs1, float abs2, float rel0, float rel1, float rel2)
        {
            float a0 = Mathf.Abs(abs0);
            float a1 = Mathf.Abs(abs1);
            float a2 = Mathf.Abs(abs2);

            if (a0 <= a1 && a0 <= a2)
            {
                relative = rel0;
                absolute = Mathf.RoundToInt(abs0);
            }
            else if (a1 <= a2)
            {
                relative = rel1;
                absolute = Mathf.RoundToInt(abs1);
            }
            else
            {
                relative = rel2;
                absolute = Mathf.RoundToInt(abs2);
            }
        }
    }

    /// <summary>
    /// When the anchors are applied: once when enabled, once at start, or every frame.
    /// </summary>
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);

    public AnchorPoint rightAnchor = new AnchorPoint(1f);

    public AnchorPoint bottomAnchor = new AnchorPoint(0f);

    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    /// <summary>
    /// Raised in the frame loop when the rectangle has moved in the world.
    /// </summary>
    public event Action OnPositionChanged;

    /// <summary>
    /// Raised when the rectangle's size changes.
    /// </summary>
    public event Action OnSizeChanged;

    private Transform mTrans;

    private Vector3 mLastPosition;

    private bool mPositionKnown;

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null)
            {
                mTrans = transform;
            }
            return mTrans;
        }
    }

    public abstract float alpha { get; set; }

    /// <summary>
    /// Bottom left, top left, top right and bottom right corners in the object's own space.
    /// </summary>
    public abstract Vector3[] localCorners { get; }

    /// <summary>
    /// The same corners in world space.
    /// </summary>
    public virtual Vector3[] worldCorners
    {
        get
        {
            Vector3[] corners = localCorners;
            Transform t = cachedTransform;
            for (int i = 0; i < corners.Length; i++)
            {
                corners[i] = t.TransformPoint(corners[i]);
            }
            return corners;
        }
    }

    /// <summary>
    /// The interface root above this rectangle.
    /// </summary>
    public UIRoot root
    {
        get { return NGUITools.FindInParents<UIRoot>(gameObject); }
    }

    public bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
    }

    /// <summary>
    /// The space in which the sides are placed: the parent's for a widget.
    /// </summary>
    protected virtual Transform anchorSpace
    {
        get { return cachedTransform.parent; }
    }

    /// <summary>
    /// Anchors every side to the object where the rectangle now is.
    /// </summary>
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        float left, bottom, right, top;
        GetEdges(out left, out bottom, out right, out top);

        SetSide(leftAnchor, t, 0f, 0);
        SetSide(rightAnchor, t, 1f, 0);
        SetSide(bottomAnchor, t, 0f, 0);
        SetSide(topAnchor, t, 1f, 0);

        if (t != null)
        {
            leftAnchor.absolute = Mathf.RoundToInt(left - AnchorEdge(leftAnchor, true, left));
            rightAnchor.absolute = Mathf.RoundToInt(right - AnchorEdge(rightAnchor, true, right));
            bottomAnchor.absolute = Mathf.RoundToInt(bottom - AnchorEdge(bottomAnchor, false, bottom));
            topAnchor.absolute = Mathf.RoundToInt(top - AnchorEdge(topAnchor, false, top));
        }
    }

    /// <summary>
    /// Anchors the sides to the matching sides of the object with the given pixel offsets.
    /// </summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        SetSide(leftAnchor, t, 0f, left);
        SetSide(bottomAnchor, t, 0f, bottom);
        SetSide(rightAnchor, t, 1f, right);
        SetSide(topAnchor, t, 1f, top);
        UpdateAnchors();
    }

    private static void SetSide(AnchorPoint anchor, Transform target, float relative, int absolute)
    {
        anchor.target = target;
        anchor.rect = null;
        anchor.relative = relative;
        anchor.absolute = absolute;
    }

    /// <summary>
    /// Places the rectangle by its lower left corner and size, in the anchor space.
    /// </summary>
    public virtual void SetRect(float x, float y, float width, float height)
    {
    }

    /// <summary>
    /// Brings the rectangle up to date now instead of in the next frame.
    /// </summary>
    public virtual void SelfUpdate()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// Looks up again which rectangle each anchor target carries.
    /// </summary>
    public void ResetAnchors()
    {
        ResetAnchor(leftAnchor);
        ResetAnchor(rightAnchor);
        ResetAnchor(bottomAnchor);
        ResetAnchor(topAnchor);
    }

    private static void ResetAnchor(AnchorPoint anchor)
    {
        anchor.rect = anchor.target != null ? anchor.target.GetComponent<UIRect>() : null;
    }

    /// <summary>
    /// Moves the anchored sides to their targets now.
    /// </summary>
    public void UpdateAnchors()
    {
        if (isAnchored)
        {
            OnAnchor();
        }
    }

    /// <summary>
    /// Places the rectangle from its anchors.
    /// </summary>
    protected virtual void OnAnchor()
    {
    }

    /// <summary>
    /// The rectangle's sides in the anchor space.
    /// </summary>
    protected void GetEdges(out float left, out float bottom, out float right, out float top)
    {
        Vector3[] corners = worldCorners;
        Vector3 bl = ToAnchorSpace(corners[0]);
        Vector3 tr = ToAnchorSpace(corners[2]);
        left = bl.x;
        bottom = bl.y;
        right = tr.x;
        top = tr.y;
    }

    /// <summary>
    /// Where the anchor puts its side in the anchor space; current when it has no target.
    /// </summary>
    protected float AnchorEdge(AnchorPoint anchor, bool horizontal, float current)
    {
        if (anchor.target == null)
        {
            return current;
        }

        float min, max;
        UIRect rect = anchor.rect != null && anchor.rect.cachedTransform == anchor.target
            ? anchor.rect
            : anchor.target.GetComponent<UIRect>();
        if (rect != null)
        {
            Vector3[] corners = rect.worldCorners;
            Vector3 bl = ToAnchorSpace(corners[0]);
            Vector3 tr = ToAnchorSpace(corners[2]);
            min = horizontal ? bl.x : bl.y;
            max = horizontal ? tr.x : tr.y;
        }
        else
        {
            // A target without a rectangle is a point.
            Vector3 p = ToAnchorSpace(anchor.target.position);
            min = max = horizontal ? p.x : p.y;
        }
        return Mathf.LerpUnclamped(min, max, anchor.relative) + anchor.absolute;
    }

    private Vector3 ToAnchorSpace(Vector3 world)
    {
        Transform space = anchorSpace;
        return space != null ? space.InverseTransformPoint(world) : world;
    }

    protected void RaiseSizeChanged()
    {
        if (OnSizeChanged != null)
        {
            OnSizeChanged();
        }
    }

    protected virtual void OnEnable()
    {
        ResetAnchors();
        if (updateAnchors == AnchorUpdate.OnEnable)
        {
            UpdateAnchors();
        }
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void Start()
    {
        if (updateAnchors == AnchorUpdate.OnStart)
        {
            UpdateAnchors();
        }
        OnStart();
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate)
        {
            UpdateAnchors();
        }
        OnUpdate();

        Vector3 position = cachedTransform.position;
        if (mPositionKnown && position != mLastPosition && OnPositionChanged != null)
        {
            OnPositionChanged();
        }
        mLastPosition = position;
        mPositionKnown = true;
    }

    /// <summary>
    /// Runs once at start, for subclasses.
    /// </summary>
    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// Runs every frame, for subclasses.
    /// </summary>
    protected virtual void OnUpdate()
    {
    }
}
