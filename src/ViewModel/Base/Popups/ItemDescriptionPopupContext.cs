/*
 * Popup that shows a description text. Set copies State.Description into Text, and the other State
 * values are exposed unchanged as read-only properties that read through CurrentState.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Popups
{
  public class ItemDescriptionPopupContext :
    PopupContext<ItemDescriptionPopupContext.State>
  {
    public readonly StringProperty Text = new StringProperty();

    public int HorisontalOffset
    {
      get { return CurrentState.HorisontalOffset; }
    }
    public UIWidget Widget
    {
      get { return CurrentState.Widget; }
    }
    public float LifeTime
    {
      get { return CurrentState.LifeTime; }
    }
    public int Depth
    {
      get { return CurrentState.Depth; }
    }

    protected override void Set()
    {
      Text.Set(CurrentState.Description);
    }

    public void OnClose()
    {
      Close(false);
    }

    /// <summary>
    /// Filled by the caller when the popup opens; this context never writes to it.
    /// </summary>
    public class State
    {
      public string Description;
      public int HorisontalOffset;
      public UIWidget Widget;
      public float LifeTime;
      public int Depth;
    }
  }
}
