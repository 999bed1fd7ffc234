// Stand-in for the NGUI interface kit: UIToggle, a checkbox.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
    /// <summary>
    /// Called after the state changes.
    /// </summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive;

    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value)
            {
                return;
            }
            mIsActive = value;
            EventDelegate.Execute(onChange);
        }
    }
}
