// Stand-in for the NGUI interface kit: UIDrawCall, the object that draws a panel's batch of
// widgets. Nothing is drawn here, so none is made; the type is there for the code that looks for
// it.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
}
