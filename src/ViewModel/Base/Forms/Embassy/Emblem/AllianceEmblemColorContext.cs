/*
 * One selectable color option in an emblem picker. The swatch color is looked up by id, the id is
 * kept in Index, and Index is queued when the option is clicked.
 */
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Embassy.Emblem
{
    public class AllianceEmblemColorContext : SimpleContext
    {
        public readonly Property<Color> Color = new Property<Color>();
        public int Index ;

        public EventNoExcept<int> OnClick = new EventNoExcept<int>();

        public readonly BoolProperty IsSelected = new BoolProperty();

        public AllianceEmblemColorContext Set(int colorId)
        {
            // Out-of-range ids show black, because GetColorById returns black for them.
            Color.Set(AllianceEmblemData.GetColorById(colorId));
            Index = colorId;
            return this;
        }

        public int ColorId
        {
            set
            {
                // Changes only the swatch, not Index, so a later click still reports the id given
                // to Set.
                Color.Set(AllianceEmblemData.GetColorById(value));
            }
        }

        public void OnClickSelect()
        {
            if (OnClick != null)
            {
                OnClick.Enqueue(Index);
            }
        }
    }
}
