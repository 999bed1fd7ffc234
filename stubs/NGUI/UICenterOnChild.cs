// Stand-in for the NGUI interface kit: UICenterOnChild, which moves the scroll view above it so
// that one of its children sits in the middle of the panel.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    /// <summary>
    /// Called with the child that has been centred.
    /// </summary>
    public OnCenterCallback onCenter;

    /// <summary>
    /// Centres the index-th active child. The move is made at once, animated or not.
    /// </summary>
    public void RecenterOnIndex(int index, bool animated)
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (scrollView == null || scrollView.panel == null)
        {
            return;
        }

        Transform trans = transform;
        Transform target = null;
        int found = 0;
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform child = trans.GetChild(i);
            if (!child.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (found++ == index)
            {
                target = child;
                break;
            }
        }
        if (target == null)
        {
            return;
        }

        UIPanel panel = scrollView.panel;
        Transform panelTrans = panel.cachedTransform;
        Vector3[] corners = panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(center);
        if (!scrollView.canMoveHorizontally) offset.x = 0f;
        if (!scrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;

        scrollView.MoveRelative(-offset);

        if (onCenter != null)
        {
            onCenter(target.gameObject);
        }
    }
}
