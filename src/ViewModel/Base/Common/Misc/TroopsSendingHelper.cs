/*
 * Gates troop-sending actions behind a novice-protection warning and filters support troops out of
 * troop dictionaries. CheckAndWarnNewbie either runs the given action at once or defers it to the
 * Yes answer of a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common.Misc
{
    public static class TroopsSendingHelper
    {
        public enum TroopsDirectionType
        {
            Forvard,
            Back
        }

        public static void CheckAndWarnNewbie(UserNote note, TroopsOrderId orderId, Action action)
        {
            // This flag is false for intelligence, robbery, occupation and MissileStrike1 orders,
            // and only those orders can lead to the warning.
            bool canBeUnderNoviceProtection = orderId != TroopsOrderId.Intelligence 
                                              && orderId != TroopsOrderId.Robbery 
                                              && orderId != TroopsOrderId.Occupation 
                                              && orderId != TroopsOrderId.MissileStrike1;
            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                bool isYouUnderNoviceProtection = user.Experience.IsUserUnderNoviceProtection();
                bool isTargetUserUnderNoviceProtection = AppModel.UserNotes.IsUserUnderNoviceProtection(note);

                // The warning appears only when the sender is under novice protection, the target
                // is not, and the target is not a known enemy. Example: a protected user sending a
                // robbery to an unprotected non-enemy must confirm first.
                if (isYouUnderNoviceProtection && !isTargetUserUnderNoviceProtection && !canBeUnderNoviceProtection && !user.KnownUsers.IsEnemy(note.Id))
                {
                    AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("form-formCommandCenter_tabSendTroops_attack_warning"),
                                                        DialogResult.Yes | DialogResult.No, true,
                                                        result =>
                                                        {
                                                            if (result == DialogResult.Yes)
                                                            {
                                                                // Here the action runs later from the dialog
                                                                // callback, after the read scope has ended, while
                                                                // the else branch runs it inside that scope.
                                                                action();
                                                            }
                                                        });
                }
                else
                {
                    action();
                }
            }
            
        }

        /// <summary>
        /// Returns a new dictionary holding only the troop types with no support parameters. Null
        /// input gives null, and empty input gives an empty dictionary.
        /// </summary>
        public static Dictionary<SceneObjectType, TroopsCount> GetRegularTroops(Dictionary<SceneObjectType, TroopsCount> troops)
        {
            if (troops == null)
            {
                return null;
            }

            var regularTroops = new Dictionary<SceneObjectType, TroopsCount>();

            foreach (var kvp in troops)
            {
                if (kvp.Key.TroopsInfo.SupportParameters == null)
                {
                    regularTroops.Add(kvp.Key, kvp.Value);
                }
            }

            return regularTroops;
        }
    }
}
