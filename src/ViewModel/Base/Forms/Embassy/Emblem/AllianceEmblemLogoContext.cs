/*
 * One selectable logo option in an emblem picker. The sprite name comes from
 * AllianceEmblemData.GenerateLogoImageName, and the stored Id is queued on click for the shared
 * listener.
 */
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Embassy.Emblem
{
    public class AllianceEmblemLogoContext : SimpleContext
    {
        public readonly StringProperty LogoImageName = new StringProperty();
        public int Id;

        public EventNoExcept<int> OnClick = new EventNoExcept<int>();

        public readonly BoolProperty IsSelected = new BoolProperty();

        public AllianceEmblemLogoContext Set(int logoId)
        {
            // No range check is applied, so an id of 100 gives "clan_100".
            LogoImageName.Set(AllianceEmblemData.GenerateLogoImageName(logoId));
            Id = logoId;
            return this;
        }

        public int LogoId
        {
            // Changes only the sprite name, not Id, so a later click still reports the id given to
            // Set.
            set { LogoImageName.Set(AllianceEmblemData.GenerateLogoImageName(value)); }
        }

        public void OnClickSelect()
        {
            if (OnClick != null)
            {
                OnClick.Enqueue(Id);
            }
        }
    }
}
