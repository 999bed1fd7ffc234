/*
 * Declares a callback that is told whether the Unity view is currently shown.
 */
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
