// Stand-in for the NGUI interface kit: RealTime, frame time that does not follow the time scale.
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
