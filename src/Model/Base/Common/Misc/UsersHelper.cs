/*
 * Maps the player's own state to what the UI should do: it checks whether granting resources or
 * troops would lose anything, warns with a Yes/No dialog when it would, and opens the form that
 * shows where the hero is. The check methods read the user inside a using block and answer true
 * when no warning is needed. The ShowAlertAdd methods either run the caller's action at once or
 * defer it to the dialog. ShowOurHeroLocation picks a form and tab from the hero's state and, when
 * the hero is away, from the unit carrying it.
 */
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bunker;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Wizard2;

namespace Assets.Model.Base.Common.Misc
{
    public static class UsersHelper
    {
        /// <summary>
        /// Converts a favorite type to a fixed icon index, for example Revenge gives 3; any value
        /// not listed falls through to -1.
        /// </summary>
        public static int GetFavoriteUserIconTypeId(FavoriteUserTypeId type)
        {
            switch (type)
            {
                case FavoriteUserTypeId.Robbery:
                    return 0;
                case FavoriteUserTypeId.Cooperation:
                    return 1;
                case FavoriteUserTypeId.Intelligence:
                    return 2;
                case FavoriteUserTypeId.Revenge:
                    return 3;
                case FavoriteUserTypeId.Info:
                    return 4;
            }

            return -1;
        }

        /// <summary>
        /// Returns true, meaning no warning is needed, when resources are null or empty, when the
        /// level is not above MinLevelToShowBankOverflow, or while a wizard is active; a user whose
        /// level equals that threshold also gets true because the test is strict. Otherwise the
        /// answer comes from CanAddWithoutLost on the user's current resources.
        /// </summary>
        public static bool CheckResourcesAddSave(Resources resources)
        {
            using (var user = AppModel.ReadUser())
            {
                if (resources != null && !resources.IsEmpty() && user.Experience.Level >
                    StaticData.Current.MinLevelToShowBankOverflow && !WizardManager.HasActiveWizard())
                {
                    return user.Resources.CanAddWithoutLost(resources);
                }

                return true;
            }
        }

        /// <summary>
        /// Null troops count as safe; otherwise CheckOperationIsSafe decides from the per-type
        /// counts against the user's troops.
        /// </summary>
        public static bool CheckTroopsAddSafe(Troops troops)
        {
            using (var user = AppModel.ReadUser())
            {
                if (troops != null)
                {
                    return user.Troops.CheckOperationIsSafe(troops.CountByType);
                }

                return true;
            }
        }

        /// <summary>
        /// Both callbacks may be null; Yes runs okAction, No runs cancelAction, and any other
        /// result runs neither.
        /// </summary>
        public static void ShowAlert(string messageKey, System.Action okAction, System.Action cancelAction)
        {
            AppViewModel.Dialogs.OpenMessageBox(
                global::Localization.Get(messageKey), DialogResult.Yes | DialogResult.No, true, (result) =>
                {
                    if (result == DialogResult.Yes && okAction != null)
                    {
                        okAction();
                    }

                    if (result == DialogResult.No && cancelAction != null)
                    {
                        cancelAction();
                    }
                }, null, true);
        }

        /// <summary>
        /// When the grant is safe, okAction runs at once with no dialog; otherwise the player is
        /// warned and okAction runs only if they answer Yes.
        /// </summary>
        public static void ShowAlertAddResourcesNotSave(Resources resources, System.Action okAction,
            System.Action cancelAction)
        {
            if (CheckResourcesAddSave(resources))
            {
                if (okAction != null)
                {
                    okAction();
                }
            }
            else
            {
                ShowAlert("quests_claimReward_resources_warning_message", okAction, cancelAction);
            }
        }

        /// <summary>
        /// Same flow as the resources variant but for troops, with its own warning text.
        /// </summary>
        public static void ShowAlertAddTroopsNotSave(Troops troops, System.Action okAction, System.Action cancelAction)
        {
            if (CheckTroopsAddSafe(troops))
            {
                if (okAction != null)
                {
                    okAction();
                }
            }
            else
            {
                ShowAlert("quests_claimReward_troops_warning_message", okAction, cancelAction);
            }
        }

        /// <summary>
        /// States that match no case open nothing.
        /// </summary>
        public static void ShowOurHeroLocation(HeroState heroState)
        {
            switch (heroState)
            {
                case HeroState.InBunker:

                    var stateBunker = new BunkerContext.State();
                    stateBunker.TabToOpen = BunkerContext.Tab.TroopsInfo;

                    AppViewModel.Forms.Open(FormType.BunkerForm, stateBunker);
                    return;

                case HeroState.InSector:
                case HeroState.Dead:

                    AppViewModel.Forms.Open(FormType.HeroForm, null);
                    return;

                case HeroState.OutOfSector:

                    // The unit is looked up while the user is read and is then used after that
                    // block has closed.
                    Assets.Model.Base.Gameplay.Units.Unit unit;
                    using (var user = AppModel.ReadUser())
                    {
                        unit =
                            user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Any,
                                UnitFilterOwnerId.ThisUser, TroopsOrderId.All)
                                .FirstOrDefault(x => x.ContainsHero);
                    }

                    if (unit == null)
                    {
                        return;
                    }

                    // Movement is checked first, so a unit still on its way or returning opens
                    // MovingUnits whatever its order.
                    if (unit.StateMovingForward != null || unit.StateMovingBack != null)
                    {
                        var stateCommandCenter = new CommandCenterContext.State();
                        stateCommandCenter.TabToOpen = CommandCenterContext.Tab.MovingUnits;
                        AppViewModel.Forms.Open(FormType.CommandCenterForm, stateCommandCenter);
                        return;
                    }

                    // Reinforcement or occupation aimed at a target that is not a location goes to
                    // the matching garrison subtab.
                    if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement && !unit.TargetIsLocation)
                    {
                        OpenCommandCenterFrontAtSubtab(CommandCenterContext.SubTab.GarrisonReinforce);
                        return;
                    }

                    if (unit.TroopsPayload.Order == TroopsOrderId.Occupation && !unit.TargetIsLocation)
                    {
                        OpenCommandCenterFrontAtSubtab(CommandCenterContext.SubTab.GarrisonInvasion);
                        return;
                    }

                    // The note is looked up by the absolute value of the target user id.
                    var note = AppModel.LocationNotes[System.Math.Abs(unit.TargetUserId)];

                    // A note with neither tower nor wonder info goes to Deposits and one with
                    // either goes to Emitters; a null note opens nothing.
                    if (note != null && note.TowerInfo == null && note.WonderInfo == null)
                    {
                        OpenCommandCenterFrontAtSubtab(CommandCenterContext.SubTab.GarrisonDeposits);
                        return;
                    }
                    else if (note != null && (note.TowerInfo != null || note.WonderInfo != null))
                    {
                        OpenCommandCenterFrontAtSubtab(CommandCenterContext.SubTab.GarrisonEmitters);
                        return;
                    }

                    return;
            }
        }

        /// <summary>
        /// Opens the command center on the UnitsAtFront tab with the given subtab selected.
        /// </summary>
        private static void OpenCommandCenterFrontAtSubtab(CommandCenterContext.SubTab subTab)
        {
            var state = new CommandCenterContext.State();
            state.TabToOpen = CommandCenterContext.Tab.UnitsAtFront;
            state.SubTabIdx = subTab;

            AppViewModel.Forms.Open(FormType.CommandCenterForm, state);
        }
    }
}
