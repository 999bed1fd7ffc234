// Stand-in for the NGUI interface kit: UIDragScrollView, which passes presses and drags on its
// object to the scroll view above it.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    protected void Start()
    {
        if (scrollView == null)
        {
            scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        }
    }

    public void OnPress(bool pressed)
    {
        if (scrollView != null)
        {
            scrollView.Press(pressed);
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (scrollView != null)
        {
            scrollView.Drag();
        }
    }
}
