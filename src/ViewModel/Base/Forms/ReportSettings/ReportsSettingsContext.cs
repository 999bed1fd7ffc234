/*
 * Edits the user's battle-report filters. Each time the form is enabled it reads the user and
 * rebuilds three setting rows from the stored thresholds and ignore flags, then shows them in
 * Items. Saving writes the dropdown and toggle values back inside an edit scope and returns to the
 * previous form.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.ViewModel.Base.Forms.ReportSettings
{
    public class ReportsSettingsContext : FormContext
    {
        public readonly Collection<ReportSettingsItemContext> Items = new Collection<ReportSettingsItemContext>();

        private readonly ReportSettingsItemContext _failedAttacksOnYourSector = new ReportSettingsItemContext();
        private readonly ReportSettingsItemContext _failedAttacksOnEmmiters = new ReportSettingsItemContext();
        private readonly ReportSettingsItemContext _failedAttacksOnReinforcments = new ReportSettingsItemContext();

        protected override void OnEnabled()
        {
            using (var user = AppModel.ReadUser())
            {
                Set(user);
            }
        }

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        private void Set(UserReadContext user)
        {
            // A missing threshold becomes -1, which matches the off entry. A missing flag becomes
            // false, so the first two rows always show a toggle.
            _failedAttacksOnYourSector.Set(new ReportSettingsItemContext.State
            {
                Header = "forms-reportsSettings_ownSectorAttacks",
                ToogleLocalization = "forms-reportsSettings_ownSectorAttacks_toogle",
                Items = GetDropdownItems(new[] { -1, 0, 1, 2, 3, 4, 5 }),
                SelectedPercent = user.Messages.BattleReportOwnSectorLossesThreshold ?? -1,
                Active = user.Messages.IgnoreSuccessIntelligenceDefense ?? false
            });

            _failedAttacksOnEmmiters.Set(new ReportSettingsItemContext.State
            {
                Header = "forms-reportsSettings_failedAttacksOnEmmiters",
                ToogleLocalization = "forms-reportsSettings_failedAttacksOnEmmiters_toogle",
                Items = GetDropdownItems(new [] { -1, 0, 1, 5, 10 }),
                SelectedPercent = user.Messages.BattleReportTowerLossesThreshold ?? -1,
                Active = user.Messages.IgnoreSuccesTowerGuardDefense ?? false
            });

            // This row sets no Active value, so it has no toggle, and its toggle state is not
            // saved.
            _failedAttacksOnReinforcments.Set(new ReportSettingsItemContext.State
            {
                Header = "forms-reportsSettings_failedAttacksOnReinforcements",
                Items = GetDropdownItems(new[] { -1, 0, 1, 5, 10 }),
                SelectedPercent = user.Messages.BattleReportReinforcementLossesThreshold ?? -1
            });

            Items.Set(new[] { _failedAttacksOnYourSector, _failedAttacksOnEmmiters, _failedAttacksOnReinforcments });
        }

        /// <summary>
        /// -1 maps to the off key and 0 to the no-losses key. Every other percent uses the losses
        /// key and is passed as the format value when the row localizes it.
        /// </summary>
        private System.Collections.Generic.List<ReportSettingsItemContext.Item> GetDropdownItems(int[] percents)
        {
            return percents.Select(p =>
            {
                var localization = "forms-reportsSettings_loses";
                if (p == -1)
                {
                    localization = "forms-reportsSettings_off";
                }

                if (p == 0)
                {
                    localization = "forms-reportsSettings_no_loses";
                }
                return new ReportSettingsItemContext.Item(localization, p);
            }).ToList();
        }

        public void OnSaveClicked()
        {
            // All five values are written inside one edit scope before the form closes.
            using (var user = AppModel.EditUser())
            {
                user.Messages.SetIgnoreSuccesTowerGuardDefense(_failedAttacksOnEmmiters.Active);
                user.Messages.SetIgnoreSuccessIntelligenceDefense(_failedAttacksOnYourSector.Active);
                user.Messages.SetReportOwnSectorLossesThreshold(_failedAttacksOnYourSector.SelectedPercent);
                user.Messages.SetReportReinforcementLossesThreshold(_failedAttacksOnReinforcments.SelectedPercent);
                user.Messages.SetReportTowerLossesThreshold(_failedAttacksOnEmmiters.SelectedPercent);
            }
            AppViewModel.Forms.OpenPrevious();
        }
    }
}
