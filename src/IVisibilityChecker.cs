/*
 * Contract for testing whether a position counts as visible within a rectangle.
 */
using UnityEngine;

public interface IVisibilityChecker
{
    bool IsVisible(Vector3 position, Rect rect);
}
