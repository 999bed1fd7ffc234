/*
 * Displays an alliance emblem and opens that alliance's info when clicked. Set fills the sprite
 * names and color from an AllianceEmblemData parsed from the logo string, or, for a custom logo, a
 * "_small" image name alone. OnOpenAllianceInfo raises AllianceInfoOpening, opens the clan form on
 * its My Clan tab for the user's own alliance or the description form for any other, then closes
 * all popups. Clear blanks the visuals and drops the data.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Embassy.Emblem
{
    public class AllianceEmblemContext : SimpleContext
    {
        public event Action AllianceInfoOpening;
        public readonly StringProperty LogoImageName = new StringProperty();
        public readonly StringProperty BackgroundImageName = new StringProperty();
        public readonly StringProperty BackgroundImageMaskName = new StringProperty();
        public readonly Property<Color> Color = new Property<Color>();
        public readonly BoolProperty IsCustomLogo = new BoolProperty(false);

        private AllianceEmblemData _emblemData;

        /// <summary>
        /// Valid only after a Set call and before Clear, because it reads _emblemData directly.
        /// </summary>
        public long AllianceId { get { return _emblemData.AllianceId; }}

        public AllianceEmblemContext Set(AllianceNote note)
        {
            // The custom path also parses note.Logo as an emblem string, so an empty logo throws
            // there. Background, mask and color keep their previous values; only the logo name
            // changes, e.g. "abc" becomes "abc_small".
            if (note.IsCustomLogo)
            {
                _emblemData = new AllianceEmblemData().Set(note.Logo, note.Id);
                IsCustomLogo.Set(true);
                LogoImageName.Set(string.Format("{0}{1}", note.Logo, "_small"));
                return this;
            }

            return Set(note.Logo, note.Id, note.Name);
        }
        /// <summary>
        /// A standard logo is an emblem string such as "bg:3,img:15,col:7", which yields clan_15,
        /// clan_bg_03, clan_mask_03 and color 7.
        /// </summary>
        public AllianceEmblemContext Set(string logo, long allianceId, string allianceName, bool isCustom = false)
        {
            IsCustomLogo.Set(isCustom);
            if (isCustom)
            {
                _emblemData = new AllianceEmblemData().Set(logo, allianceId);
                LogoImageName.Set(string.Format("{0}{1}", logo, "_small"));
                return this;   
            }

            _emblemData = new AllianceEmblemData().Set(logo, allianceId);
            LogoImageName.Set(_emblemData.LogoImageName);
            BackgroundImageName.Set(_emblemData.BackgroundImageName);
            BackgroundImageMaskName.Set(_emblemData.BackgroundImageMaskName);
            Color.Set(_emblemData.Color);
            return this;
        }

        public void OnOpenAllianceInfo()
        {
            // Emblems without data or with alliance id 0 do nothing when clicked.
            if ( _emblemData == null || _emblemData.AllianceId == 0)
            {
                return;
            }

            bool myAlliance = false;

            // The user read is disposed right after the alliance check, before any form is opened.
            using (var user = AppModel.ReadUser())
            {
                if (user.Alliance.HasAlliance)
                {
                    myAlliance = _emblemData.AllianceId == user.Alliance.Id;
                }
            }

            if (AllianceInfoOpening != null)
            {
                // Subscribers are notified before the new form opens.
                AllianceInfoOpening();
            }

            if (myAlliance)
            {
                AppViewModel.Forms.Open(FormType.ClanForm,
                                        new ClanContext.State
                                            {
                                                TabToOpen = ClanContext.Tab.MyClan,
                                                NeedToGoBack = true
                                            });
            }
            else
            {
                AppViewModel.Forms.Open(FormType.ClanDescriptionForm,
                                        new ClanDescriptionFormContext.State
                                            {
                                                AllianceId = AllianceId,
                                            });
            }

            // Popups are closed only after the target form has been opened.
            AppViewModel.CloseAllPopups();
        }

        public void Clear()
        {
            LogoImageName.Set(string.Empty);
            BackgroundImageName.Set(string.Empty);
            BackgroundImageMaskName.Set(string.Empty);
            Color.Set(default(Color));
            _emblemData = null;
        }
    }
}
