/*
 * Awake copies the public color field onto the Background widget and its PopupBackButton and
 * PopupCloseButton children, and copies title into the Title label; it does this once, so later
 * changes to either field are not reapplied.
 */
using UnityEngine;

namespace Assets.Views.TDR
{
  public class Popup : MonoBehaviour
  {
    #region [Properties - Public]

    public Color color;

    public string title;

    #endregion

    #region [Methods - Unity]

    protected void Awake()
    {
      transform.Find("Background").GetComponent<UIWidget> ().color = color;
      transform.Find("Background").Find("PopupBackButton").GetComponent<UIWidget>().color = color;
      transform.Find("Background").Find("PopupCloseButton").GetComponent<UIWidget>().color = color;
      transform.Find("Background").Find("Title").GetComponent<UILabel>().text = title;
    }

    #endregion
  }
}
