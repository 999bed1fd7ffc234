using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Json;
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  /// <summary>
  /// GradeInfos is indexed by the integer value of ItemGradeId.
  /// </summary>
  public class HeroItemType : IGradableTypeInfo<HeroItemGradeInfo>
  {
    [Json(IsTransient = false, Name = "i")]
    public int Id;

    [Json(IsTransient = false, Name = "k")]
    public HeroItemKindId KindId;

    [Json(IsTransient = false, Name = "n")]
    public LocalizedText Name;

    [Json(IsTransient = false, Name = "gi")]
    public HeroItemGradeInfo[] GradeInfos { get; set; }

    [Json(IsTransient = false, Name = "l")]
    public int RequiredHeroLevel;

    /// <summary>
    /// Метод ищет url для иконки итема для текущего грейда.
    /// ---> если для текущего грейда картинка пуста - ищем картинку для ближайшего грейда снизу
    /// ---> обнаружив не пустую, возвращаем в качестве результата
    /// ---> если иконки для всех грейдов ниже пусты, возвращаем пустую строку
    /// </summary>
    public string GetImageUrlByGrade(ItemGradeId gradeId)
    {
      var imageUrl = string.Empty;
      for(int gradeIndex=(int)gradeId; gradeIndex>=0; gradeIndex--)
      {
        // The grade must be below GradeInfos.Length, or indexing throws.
        imageUrl = GradeInfos[gradeIndex].ImageUrl;

        if(imageUrl!=null)
          return imageUrl;
      }

      return imageUrl;
    }

  }

  public class HeroItemGradeInfo
  {
    [Json(IsTransient = false, Name = "e")]
    public List<EntityStatEffect> Effects;

    [Json(IsTransient = false, Name = "u")]
    public string ImageUrl;

    [Json(IsTransient = false, Name = "r")]
    public Common.Resources RepairPrice;
  }
}
