// Stand-in for the NGUI interface kit: UIWidgetContainer, the base of the controls that sit on a
// widget (buttons, toggles, bars).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
