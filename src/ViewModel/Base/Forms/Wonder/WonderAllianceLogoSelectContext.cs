/*
 * Shows the alliance logos the server offers and sends the chosen one, or a skip, to the server.
 * Refresh loads the logo names with GetAvailableLogosCmd and builds one item per name, and
 * ShowOverlay is on while that command runs. Each item's click goes to LogoChanged, which
 * remembers the name and highlights only the matching item. The choose and skip buttons each send
 * an UpdateAllianceSettingsCmd and then return to the previous form.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderAllianceLogoSelectContext : FormContext<WonderAllianceLogoSelectContext>
    {
        public readonly Collection<WonderAllianceLogoSelectItemContext> Items = new Collection<WonderAllianceLogoSelectItemContext>();
        public readonly WonderTournamentTimerContext WonderTimer = new WonderTournamentTimerContext();
        public readonly BoolProperty ShowOverlay = new BoolProperty();

        /// <summary>
        /// Set only by LogoChanged. It stays null until an item is clicked, so the choose button
        /// does nothing until then.
        /// </summary>
        private string _currentLogo;

        protected sealed override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Refresh stops with an exception when the app model is inactive, before any command
            // is sent.
            if (!Model.Base.AppModel.IsActive)
            {
                throw new InvalidOperationException("Cannot init SelectLogo without StaticData");
            }

            WonderTimer.Set(Model.Base.AppModel.LocationNotes.GetWonderNote());

            new GetAvailableLogosCmd()
                .IfOk(act =>
                {
                    // The response is cast to a list of logo names. Its order sets the order of
                    // the items.
                    List<string> dtos = ((GameResponse<List<string>>)act.Response).Dto;
                    List<WonderAllianceLogoSelectItemContext> list = new List<WonderAllianceLogoSelectItemContext>();
                    for (int i = 0; i < dtos.Count; i++)
                    {
                        // Only the first item starts highlighted. For example, names A, B and C
                        // give A selected, and B and C not.
                        list.Add(new WonderAllianceLogoSelectItemContext(dtos[i], i == 0)
                        {
                            OnItemClick = LogoChanged
                        });
                    }

                    Items.Set(list);
                })
                .IfStarting(cmd => ShowOverlay.Set(true))
                .IfFinished(cmd => ShowOverlay.Set(false))
                .Execute();
        }

        private void LogoChanged(string name)
        {
            _currentLogo = name;
            foreach (WonderAllianceLogoSelectItemContext itemContext in Items)
            {
                itemContext.ItemSelected.Set(name == itemContext.LogoName.Value);
            }
        }

        public void OnChooseButtonClicked()
        {
            // A null or empty name means no logo has been clicked yet, so nothing is sent and the
            // form stays open.
            if (String.IsNullOrEmpty(_currentLogo))
            {
                return;
            }
            string name = _currentLogo;
            // The chosen name goes in the seventh argument, and the last argument is false.
            new UpdateAllianceSettingsCmd(null, null, null, true, null, null, name, false).Execute();
            AppViewModel.Forms.OpenPrevious();
        }

        public void OnSkipButtonClicked()
        {
            // The skip call passes no logo name and sets the last argument to true.
            new UpdateAllianceSettingsCmd(null, null, null, true, null, null, null , true).Execute();
            AppViewModel.Forms.OpenPrevious();
        }


    }
}
