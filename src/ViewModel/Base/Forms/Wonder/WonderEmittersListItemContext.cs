/*
 * Set copies a location note into the row's properties and keeps its id, which OnClick later hands
 * to the wonder form.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    /// <summary>
    /// The wonder row of a clan's emitter list: its name, position, distance from the user and
    /// avatar. A click opens the wonder form.
    /// </summary>
    public class WonderEmittersListItemContext : SimpleContext
    {
        public readonly StringProperty WonderName = new StringProperty();
        public readonly StringProperty Distance = new StringProperty();
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly TowerAvatarContext TowerAvatar = new TowerAvatarContext();

        private long _wonderId;

        public void Set(LocationNote wonderNote)
        {
            _wonderId = wonderNote.Id;
            WonderName.Set(wonderNote.Name);
            TowerAvatar.Set(wonderNote);
            // Without a map position, Coordinates and Distance are left as they were, so a reused
            // row keeps its previous values for them.
            if (wonderNote.MapPos == null)
                return;

            Coordinates.Set(wonderNote.MapPos);
            // The user read context is disposed as soon as the distance is worked out.
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // The distance between the user's and the wonder's map positions is rounded to two
                // decimals before it is localized: 12.3456 shows as 12.35.
                Distance.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance",
                    System.Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, wonderNote.MapPos), 2)));
            }
        }

        public void OnClick()
        {
            AppViewModel.Forms.Open(FormType.WonderInfoForm, new WonderInfoContext.State
            {
                TabToOpen = WonderInfoContext.Tab.Info,
                WonderId = _wonderId
            });
        }
    }
}
