/*
 * Static crafting-material definitions read from JSON under short keys. Each material type carries
 * its id, per-grade info, an image url, a localized name and a weight, and each grade's info holds
 * that grade's sell price.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public class CraftMaterialType : IGradableTypeInfo<MaterialGradeInfo>
  {
    [Json(IsTransient = false, Name = "i")]
    public int TypeId;

    [Json(IsTransient = false, Name = "g")]
    public MaterialGradeInfo[] GradeInfos { get; set; }

    [Json(IsTransient = false, Name = "u")]
    public string Url;

    [Json(IsTransient = false, Name = "n")]
    public LocalizedText Name;

    [Json(IsTransient = false, Name = "w")]
    public int Weight;
  }
  
  public class MaterialGradeInfo
  {
    [Json(IsTransient = false, Name = "p")]
    public Resources SellPrice;
  }
}
