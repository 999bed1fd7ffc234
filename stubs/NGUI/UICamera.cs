// Stand-in for the NGUI interface kit: UICamera, which turns touches and clicks into interface
// events. The stand-in engine has no input, so there is never a touch, a hovered or a selected
// object; the events are there for listeners and stay silent.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller,
    }

    /// <summary>
    /// One touch or mouse button: where it is and which objects it is over and pressing.
    /// </summary>
    public class MouseOrTouch
    {
        public Vector2 pos;

        public Vector2 delta;

        public GameObject current;

        public GameObject pressed;
    }

    public delegate void VoidDelegate(GameObject go);

    public delegate void BoolDelegate(GameObject go, bool state);

    /// <summary>
    /// Every enabled interface camera.
    /// </summary>
    public static BetterList<UICamera> list = new BetterList<UICamera>();

    public static ControlScheme currentScheme = ControlScheme.Touch;

    /// <summary>
    /// The touch being handled; null, as there are none.
    /// </summary>
    public static MouseOrTouch currentTouch;

    public static GameObject hoveredObject;

    public static GameObject selectedObject;

    public static Vector2 lastTouchPosition = Vector2.zero;

    public static Vector3 lastWorldPosition = Vector3.zero;

    /// <summary>
    /// The camera of the event being handled.
    /// </summary>
    public static Camera currentCamera;

    public static VoidDelegate onClick;

    public static BoolDelegate onPress;

    /// <summary>
    /// Set while the interface should not handle input.
    /// </summary>
    public static bool UpdateDisabled;

    /// <summary>
    /// The layers whose objects receive the camera's events.
    /// </summary>
    public int eventReceiverMask = -1;

    private Camera mCam;

    /// <summary>
    /// The camera of the first interface camera.
    /// </summary>
    public static Camera mainCamera
    {
        get { return list.size > 0 ? list.buffer[0].cachedCamera : null; }
    }

    public Camera cachedCamera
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

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }
}
