// Stand-in for the NGUI interface kit: UIGeometry, the geometry of a widget; here only its
// neutral tint.
using UnityEngine;

public class UIGeometry
{
    /// <summary>
    /// The tint that changes nothing: no hue shift, full saturation and brightness.
    /// </summary>
    public static readonly Vector3 HSVzero = new Vector3(0f, 1f, 1f);
}
