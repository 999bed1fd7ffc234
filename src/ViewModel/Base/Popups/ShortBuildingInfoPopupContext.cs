/*
 * Fills name, description, type id and level for a short building info popup from a scene object
 * type and a level. When the level is non-zero, the level is appended to the name in brackets
 * after a localized label.
 */
namespace Assets.ViewModel.Base.Popups
{
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Common.Localization;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;

    public class ShortBuildingInfoPopupContext : PopupContext<ShortBuildingInfoPopupContext.State>
    {
        public readonly IntProperty BuildingTypeId = new IntProperty();
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly IntProperty Level = new IntProperty();

        public ShortBuildingInfoPopupContext()
        { }

        protected sealed override void Set()
        {
            // With no type, every property keeps its previous value.
            if (CurrentState.Type == null)
                return;

            var type = CurrentState.Type;
            int level = CurrentState.BuildingLevel;

            BuildingTypeId.Set(type.Id);

            // Level 3 gives "Name (<localized level label> 3)"; level 0 shows the bare name.
            if (level != 0)
            {
                Name.Set(string.Format(
                    "{0} ({1} {2})",
                    type.Name,
                    Localizer.Instance.Localize("form-formTechnologyInfo_level"),
                    level));
            }
            else
            {
                Name.Set(type.Name);
            }

            Description.Set(type.Description);
            Level.Set(level);
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public class State
        {
            public SceneObjectType Type;
            public int BuildingLevel;
        }
    }
}
