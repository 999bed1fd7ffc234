/*
 * One row in the alliance picker. It shows an alliance's id, its occupied-territory text, and its
 * name and emblem taken from the alliance note. The name and emblem stay empty until the note
 * request started in the constructor calls SetAllianceInfo. A click passes the alliance id to the
 * parent's OnClick, and OpenClanDetails opens that alliance's description form.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using System;


namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderAllianceSelectItemContext : SimpleContext
    {
        public readonly LongProperty AllianceId = new LongProperty();
        public readonly StringProperty AllianceName = new StringProperty();
        public readonly StringProperty Points = new StringProperty();
        public readonly AllianceEmblemContext EmblemContext = new AllianceEmblemContext();
        public readonly BoolProperty ItemSelected = new BoolProperty();

        public Action<long> OnClick;

        public WonderAllianceSelectItemContext(long allyId, long territory)
        {
            AllianceId.Set(allyId);

            // The territory value is converted to display text by AllianceInfoHelper. The raw
            // number is not stored.
            Points.Set(AllianceInfoHelper.GetAllianceOccupiedTerritoryString(territory, false));

            // The note request gets SetAllianceInfo as its callback, so the name and emblem are
            // filled in by that call.
            Model.Base.AppModel.AllianceNotes.Request(allyId, SetAllianceInfo, null);
        }

        public void SetAllianceInfo(AllianceNote note)
        {
            AllianceName.Set(note.Name);
            EmblemContext.Set(note);
        }

        public void OnClickCallback()
        {
            if (OnClick != null)
            {
                OnClick(AllianceId.Value);
            }
        }

        public void OpenClanDetails()
        {
            // The description form opens only when a note for this alliance can be read from
            // AllianceNotes.
            AllianceNote note = Model.Base.AppModel.AllianceNotes[AllianceId.Value];
            if (note == null)
            {
                return;
            }
                
            AppViewModel.Forms.Open(FormType.ClanDescriptionForm, new ClanDescriptionFormContext.State()
            {
                AllianceId = AllianceId.Value
            });
        }
    }
}
