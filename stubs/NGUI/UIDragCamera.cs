// Stand-in for the NGUI interface kit: UIDragCamera, which passes presses and drags on its object
// to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;

    protected void Awake()
    {
        if (draggableCamera == null)
        {
            draggableCamera = NGUITools.FindInParents<UIDraggableCamera>(gameObject);
        }
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && draggableCamera != null)
        {
            draggableCamera.Press(isPressed);
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (enabled && draggableCamera != null)
        {
            draggableCamera.Drag(delta);
        }
    }
}
