/*
 * One selectable background option in an emblem picker. It holds the background id, the sprite and
 * mask names built by AllianceEmblemData, and a selection flag, and it queues its id on click.
 */
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Embassy.Emblem
{
    public class AllianceEmblemBackgroundContext : SimpleContext
    {
        public readonly StringProperty BackgroundImageName = new StringProperty();
        public readonly StringProperty BackgroundImageMaskName = new StringProperty();
        public int Id;

        public EventNoExcept<int> OnClick = new EventNoExcept<int>();

        public readonly BoolProperty IsSelected = new BoolProperty();

        public AllianceEmblemBackgroundContext Set(int backgroundId)
        {
            BackgroundId = backgroundId;
            return this;
        }

        public int BackgroundId
        {
            set
            {
                // Keeps Id and both sprite names in step. The names are built without the range
                // check that AllianceEmblemData.BackgroundId applies.
                Id = value;
                BackgroundImageName.Set(AllianceEmblemData.GenerateBackgroundImageName(value));
                BackgroundImageMaskName.Set(AllianceEmblemData.GenerateBackgroundImageMaskName(value));   
            }
        }

        public void OnClickSelect()
        {
            if (OnClick != null)
            {
                // The id is queued so a single listener shared by many options can tell which one
                // was clicked.
                OnClick.Enqueue(Id);
            }
        }
    }
}
