// Stand-in for the NGUI interface kit: UIScrollView, which moves the content of a clipping panel:
// dragged by touches (there are none in the stand-in engine), carried on by momentum, sprung back
// inside the panel and reset to its pivot.
using System.Collections;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    /// <summary>
    /// What to do once the view has waited some frames: nothing, reset or pull the content back
    /// inside.
    /// </summary>
    public enum ActionAfterEnabled
    {
        None,
        Reset,
        Restrict,
    }

    public Movement movement = Movement.Horizontal;

    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    /// <summary>
    /// The point of the content that ResetPosition puts on the same point of the panel.
    /// </summary>
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    protected Transform mTrans;

    protected UIPanel mPanel;

    protected bool mPressed;

    /// <summary>
    /// The move carried on each frame after release.
    /// </summary>
    protected Vector3 mMomentum = Vector3.zero;

    private Vector3 mSpring = Vector3.zero;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    private Transform cachedTransform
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

    /// <summary>
    /// The box around the content, in the view's space.
    /// </summary>
    public virtual Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, cachedTransform); }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
    }

    protected virtual void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
    }

    protected virtual void OnDisable()
    {
        mPressed = false;
        mMomentum = Vector3.zero;
    }

    /// <summary>
    /// Moves the content; the panel's clip region moves back by as much, so the visible area
    /// stays put.
    /// </summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        cachedTransform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            p.clipOffset = co;
        }
    }

    /// <summary>
    /// Moves the content by an offset given in world space.
    /// </summary>
    public void MoveAbsolute(Vector3 absolute)
    {
        Transform t = cachedTransform;
        MoveRelative(t.InverseTransformPoint(absolute) - t.InverseTransformPoint(Vector3.zero));
    }

    /// <summary>
    /// Pulls the content back inside the panel on the given axes: at once when instant or without
    /// springs, else sprung over the next frames. True when it had to move.
    /// </summary>
    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        UIPanel p = panel;
        if (p == null)
        {
            return false;
        }
        Bounds b = bounds;
        Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
        if (!horizontal) constraint.x = 0f;
        if (!vertical) constraint.y = 0f;
        constraint.z = 0f;

        if (constraint.sqrMagnitude <= 0.1f)
        {
            return false;
        }
        mMomentum = Vector3.zero;
        if (instant || dragEffect != DragEffect.MomentumAndSpring)
        {
            DisableSpring();
            MoveRelative(constraint);
        }
        else
        {
            mSpring = constraint;
        }
        return true;
    }

    /// <summary>
    /// Stops a running spring where it is.
    /// </summary>
    public void DisableSpring()
    {
        mSpring = Vector3.zero;
    }

    /// <summary>
    /// Puts the content's pivot point on the panel's pivot point along the axes it moves on.
    /// </summary>
    public virtual void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null)
        {
            return;
        }
        Bounds b = bounds;
        Vector3[] view = p.localCorners;
        Vector2 po = NGUIMath.GetPivotOffset(contentPivot);

        var contentPoint = new Vector3(Mathf.Lerp(b.min.x, b.max.x, po.x), Mathf.Lerp(b.min.y, b.max.y, po.y));
        var viewPoint = new Vector3(Mathf.Lerp(view[0].x, view[2].x, po.x), Mathf.Lerp(view[0].y, view[2].y, po.y));
        Vector3 offset = viewPoint - contentPoint;
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;

        mMomentum = Vector3.zero;
        DisableSpring();
        MoveRelative(offset);
    }

    /// <summary>
    /// A press stops the content; a release lets it spring back inside.
    /// </summary>
    public virtual void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            mMomentum = Vector3.zero;
            DisableSpring();
        }
        else if (dragEffect == DragEffect.MomentumAndSpring && mMomentum.magnitude <= 0.0001f)
        {
            RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
        }
    }

    /// <summary>
    /// Moves the content with the current touch on the axes it moves on.
    /// </summary>
    public virtual void Drag()
    {
        UICamera.MouseOrTouch touch = UICamera.currentTouch;
        if (touch == null)
        {
            return;
        }
        Vector3 offset = touch.delta * UIRoot.GetPixelSizeAdjustment(gameObject);
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        offset.z = 0f;

        MoveRelative(offset);
        if (dragEffect != DragEffect.None)
        {
            mMomentum = Vector3.Lerp(mMomentum, offset, 0.5f);
        }
    }

    /// <summary>
    /// Waits the given number of frames, then does the action.
    /// </summary>
    public void DoActionWithDelay(int frames, ActionAfterEnabled action)
    {
        StartCoroutine(ActionAfterFrames(frames, action));
    }

    private IEnumerator ActionAfterFrames(int frames, ActionAfterEnabled action)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        switch (action)
        {
            case ActionAfterEnabled.Reset:
                ResetPosition();
                break;
            case ActionAfterEnabled.Restrict:
                RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
                break;
        }
    }

    /// <summary>
    /// Carries the released content on, slowing it, then springs it back inside.
    /// </summary>
    protected virtual void LateUpdate()
    {
        float delta = Time.deltaTime;

        if (!mPressed && mMomentum.magnitude > 0.0001f)
        {
            MoveRelative(mMomentum);
            mMomentum = Vector3.Lerp(mMomentum, Vector3.zero, Mathf.Clamp01(9f * delta));
            if (mMomentum.magnitude <= 0.0001f)
            {
                mMomentum = Vector3.zero;
                if (dragEffect == DragEffect.MomentumAndSpring)
                {
                    RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
                }
            }
        }

        if (!mPressed && mSpring != Vector3.zero)
        {
            Vector3 step = Vector3.Lerp(Vector3.zero, mSpring, Mathf.Clamp01(13f * delta));
            if ((mSpring - step).sqrMagnitude < 0.01f)
            {
                step = mSpring;
            }
            mSpring -= step;
            MoveRelative(step);
        }
    }
}
