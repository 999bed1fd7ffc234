using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Controls
{
  public class UnitAnimationsGroups : MonoBehaviour
  {
    #region [Properties - Public]

    /// <summary>
    /// Static registry of live groups, keyed by the enum value of Type. A second instance with the
    /// same Type overwrites the first.
    /// </summary>
    public static readonly Dictionary<int, UnitAnimationsGroups> Groups = new Dictionary<int, UnitAnimationsGroups>();
    public AnimationTypeList Type;
    public List<int> Ids = new List<int>(1);

    #endregion

    #region [Methods - Unity]

    protected void Awake()
    {
      Groups[(int)Type] = this;
    }

    protected void OnDestroy()
    {
      // Removes the entry only while it still points at this instance, so a newer instance
      // registered under that Type stays.
      UnitAnimationsGroups registered;
      if (Groups.TryGetValue((int)Type, out registered) && ReferenceEquals(registered, this))
        Groups.Remove((int)Type);
    }

    #endregion

    #region [Public Types]
    public enum AnimationTypeList
    {
      Recon,
      Pikeman,
      Cavalry,
      Lich,
      Dragon,
      TradeCar
    }
    #endregion
  }
}
