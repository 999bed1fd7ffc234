// Stand-in for the NGUI interface kit: UIButton, a clickable control.
public class UIButton : UIWidgetContainer
{
}
