// Stand-in for the NGUI interface kit: UIInput, a text field. Its value is set by code; there is
// no keyboard, so it is never typed into or submitted by the user.
using System.Collections.Generic;

public class UIInput : UIWidgetContainer
{
    /// <summary>
    /// Called after the value changes.
    /// </summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>
    /// Called when the text is submitted.
    /// </summary>
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null)
            {
                value = "";
            }
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}
