// Stand-in for the NGUI interface kit: UIDraggableCamera, a camera moved by dragging, carried on
// by momentum after release and kept inside the bounds of the widgets under rootForBounds.
using System;
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
    /// <summary>
    /// The widgets under this object make the area the camera's view is kept in.
    /// </summary>
    public Transform rootForBounds;

    /// <summary>
    /// How far the camera moves per dragged pixel, on each axis.
    /// </summary>
    public Vector2 scale = Vector2.one;

    /// <summary>
    /// Raised when the camera has stopped after a drag or momentum.
    /// </summary>
    public event Action onMoveFinished;

    /// <summary>
    /// Raised when the drag ends (the press is released).
    /// </summary>
    public event Action onDragFinished;

    /// <summary>
    /// Raised when the camera starts moving on by momentum.
    /// </summary>
    public event Action onMovedWithMomentum;

    private Camera mCam;

    private bool mPressed;

    private bool mMoving;

    private Vector3 mMomentum = Vector3.zero;

    private Camera cachedCamera
    {
        get
        {
            if (mCam == null)
            {
                mCam = GetComponent<Camera>();
            }
            return mCam;
        }
    }

    protected virtual void Start()
    {
        mCam = GetComponent<Camera>();
    }

    /// <summary>
    /// Moves the camera so that its view lies within the bounds (or covers them when larger).
    /// The move is made at once. True when it had to move.
    /// </summary>
    public bool ConstrainToBounds(bool immediate)
    {
        Camera cam = cachedCamera;
        if (rootForBounds == null || cam == null)
        {
            return false;
        }
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(null, rootForBounds);
        Vector3 viewMin = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 viewMax = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        Vector2 offset = NGUIMath.ConstrainRect(viewMin, viewMax, b.min, b.max);
        if (offset.sqrMagnitude <= 0f)
        {
            return false;
        }
        transform.position += new Vector3(offset.x, offset.y, 0f);
        return true;
    }

    /// <summary>
    /// Ends the momentum of a drag that has run into the bounds.
    /// </summary>
    public void StopDragByConstrain()
    {
        mMomentum = Vector3.zero;
    }

    public void Press(bool isPressed)
    {
        mPressed = isPressed;
        if (isPressed)
        {
            mMomentum = Vector3.zero;
            mMoving = false;
            return;
        }
        ConstrainToBounds(false);
        if (onDragFinished != null)
        {
            onDragFinished();
        }
        if (mMomentum.sqrMagnitude <= 0.0001f)
        {
            mMomentum = Vector3.zero;
            RaiseMoveFinished();
        }
    }

    /// <summary>
    /// Moves the camera against the drag, in world units per screen pixel of its view.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        float unitsPerPixel = 1f;
        Camera cam = cachedCamera;
        if (cam != null && Screen.height > 0)
        {
            Vector3 bottom = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
            Vector3 top = cam.ViewportToWorldPoint(new Vector3(0f, 1f, 0f));
            unitsPerPixel = (top.y - bottom.y) / Screen.height;
        }
        var offset = new Vector3(-delta.x * scale.x * unitsPerPixel, -delta.y * scale.y * unitsPerPixel, 0f);
        transform.position += offset;
        mMomentum = Vector3.Lerp(mMomentum, offset, 0.5f);
    }

    protected void Update()
    {
        if (mPressed || mMomentum.sqrMagnitude <= 0.0001f)
        {
            return;
        }
        if (!mMoving)
        {
            mMoving = true;
            if (onMovedWithMomentum != null)
            {
                onMovedWithMomentum();
            }
        }
        transform.position += mMomentum;
        mMomentum = Vector3.Lerp(mMomentum, Vector3.zero, Mathf.Clamp01(9f * Time.deltaTime));
        if (ConstrainToBounds(true) || mMomentum.sqrMagnitude <= 0.0001f)
        {
            mMomentum = Vector3.zero;
            RaiseMoveFinished();
        }
    }

    private void RaiseMoveFinished()
    {
        mMoving = false;
        if (onMoveFinished != null)
        {
            onMoveFinished();
        }
    }
}
