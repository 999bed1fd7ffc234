// Stand-in for the NGUI interface kit: NGUITools, helpers for the object tree of the interface.
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    /// <summary>
    /// A new empty object under parent, at its origin, on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>
    /// A copy of prefab under parent, at its origin, on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab) as GameObject;
        if (go != null)
        {
            Attach(parent, go);
        }
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>
    /// The first T on the object or its parents, active or not.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// True when child is parent or lies under it.
    /// </summary>
    public static bool IsChild(Transform parent, Transform child)
    {
        if (parent == null || child == null)
        {
            return false;
        }
        for (Transform t = child; t != null; t = t.parent)
        {
            if (t == parent)
            {
                return true;
            }
        }
        return false;
    }

    public static void SetActiveSelf(GameObject go, bool state)
    {
        if (go.activeSelf != state)
        {
            go.SetActive(state);
        }
    }

    /// <summary>
    /// Marks an object as changed for the editor to save; the stand-in engine has no editor, so
    /// there is nothing to mark.
    /// </summary>
    public static void SetDirty(Object obj)
    {
    }
}
