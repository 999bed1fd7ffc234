// Stand-in for the NGUI interface kit: UITooltip, the one tooltip of the interface, showing a text
// in its label.
using UnityEngine;

public class UITooltip : MonoBehaviour
{
    private static UITooltip mInstance;

    public UILabel text;

    protected void Awake()
    {
        mInstance = this;
    }

    protected void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    /// <summary>
    /// Shows the text in the tooltip; null or empty hides it.
    /// </summary>
    public static void Show(string tooltipText)
    {
        if (mInstance == null || mInstance.text == null)
        {
            return;
        }
        mInstance.text.text = tooltipText;
        mInstance.text.enabled = !string.IsNullOrEmpty(tooltipText);
    }
}
