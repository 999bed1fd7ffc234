/*
 * Each test opens the settings, notification or help form for the signed-in user and checks that
 * it shows the stored values and writes changes back. Each test undoes its change: the music flag
 * is set back, the notification mask is rewritten and the help data is restored in finally. User
 * data is read and edited in using scopes inside SignedInSession.Run.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Help;
using Assets.ViewModel.Base.Forms.Settings;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The settings form, its notification settings and the help forms it opens.
    /// </summary>
    public class SettingsFormsTests : FormJobs
    {
        [Fact]
        public void TheSettingsFormShowsTheUsersSettingsAndAToggleWritesThemBack()
        {
            // The current music setting is read first, so the test can flip it and later set it
            // back.
            var music = SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.GameSettings.MusicEnabled; });

            var settings = OpenForm<SettingsContext>(FormType.SettingsForm);

            Assert.Equal(music, settings.MusicEnabled.Value);
            // Setting the bound value is expected to write through to the user's settings, which
            // is checked by reading the user again.
            SignedInSession.Run(() => settings.MusicEnabled.Set(!music));
            Assert.Equal(!music, SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.GameSettings.MusicEnabled; }));
            // This puts the flag back to the value read at the start.
            SignedInSession.Run(() => settings.MusicEnabled.Set(music));
        }

        [Fact]
        public void TheNotificationSettingsShowTheUsersGroupsAndSaveTheTogglesAsTheNewMask()
        {
            var before = SignedInSession.Run(() =>
            {
                using (var user = AppModel.EditUser())
                {
                    var groups = user.GameSettings.NotificationGroups;
                    // A known mask is set, whatever the user had, and the old one is returned so
                    // it can be restored at the end.
                    user.GameSettings.NotificationGroups = NotificationGroupId.Mail | NotificationGroupId.Alliance;
                    return groups;
                }
            });

            var notifications = OpenForm<NotificationSettingsContext>(FormType.NotificationsSettingsForm);

            Assert.True(notifications.Mail.Value);
            Assert.True(notifications.Alliance.Value);
            Assert.False(notifications.BattleActions.Value);
            // Select-all is off because only two groups are on.
            Assert.False(notifications.SelectAll.Value);

            SignedInSession.Run(() =>
            {
                notifications.Mail.Set(false);
                notifications.Building.Set(true);
                // Saving is expected to turn the toggles into the user's new mask.
                notifications.OnSaveButtonClicked();
            });
            var saved = SignedInSession.Run(() => { using (var user = AppModel.ReadUser()) return user.GameSettings.NotificationGroups; });
            // Mail | Alliance, with Mail turned off and Building turned on, gives Building |
            // Alliance.
            Assert.Equal(NotificationGroupId.Building | NotificationGroupId.Alliance, saved);

            SignedInSession.Run(() => { using (var user = AppModel.EditUser()) user.GameSettings.NotificationGroups = before; });
        }

        [Fact]
        public void TheHelpFormListsTheCategoriesAndTheFirstCategorysItemsWhoseInfoOpensTheItemForm()
        {
            var helpData = SignedInSession.Run(() => StaticData.Current.StaticHelpData);
            // Text is added only for the map item's keys, the one item whose title and text are
            // checked below.
            SignedInSession.Run(() => ((NguiLocalizerWrapper)Localizer.Instance).AppendStrings(new Dictionary<string, string>
            {
                { "help-map-move", "Moving the base" },
                { "help-map-move-text", "Pick a free sector on the map." }
            }));
            // This is two categories: units with two items and map with one.
            SignedInSession.Run(() => StaticData.Current.StaticHelpData =
                "[{\"t\":\"help-units\",\"s\":[{\"t\":\"help-units-trooper\",\"d\":\"help-units-trooper-text\"},{\"t\":\"help-units-tank\",\"d\":\"help-units-tank-text\"}]},{\"t\":\"help-map\",\"s\":[{\"t\":\"help-map-move\",\"d\":\"help-map-move-text\"}]}]"
                    .FromJsonStr<List<StaticHelpCategory>>());
            try
            {
                var help = OpenForm<HelpContext>(FormType.HelpForm);

                Assert.Equal(2, help.ItemHeaders.Count);
                // The first category is selected when the form opens, and its two items are
                // listed.
                Assert.True(help.ItemHeaders.First().IsClicked.Value);
                Assert.Equal(2, help.Items.Count);

                // Clicking the second category deselects the first and lists its single item.
                SignedInSession.Run(() => help.ItemHeaders.Last().OnClick());
                Assert.False(help.ItemHeaders.First().IsClicked.Value);
                var item = help.Items.Single();

                SignedInSession.Run(() => item.OnInfoClicked());
                // The test waits until the help item form is the current form and fully opened
                // before reading it.
                SignedInSession.StepUntil(() => AppViewModel.Forms.CurrentForm.Type == FormType.HelpItemForm && AppViewModel.Forms.CurrentForm.VisualCondition == FormVisualCondition.Opened, "the help item form to open");
                // The current form is a view, and its context holds the bound title and
                // description.
                var info = ((Assets.Views.Base.Common.BaseView<HelpInfoContext>)AppViewModel.Forms.CurrentForm).Context;
                Assert.Equal("Moving the base", info.Title.Value);
                Assert.Equal("Pick a free sector on the map.", info.Description.Value);
            }
            finally
            {
                // The saved help data is restored even if an assertion failed.
                SignedInSession.Run(() => StaticData.Current.StaticHelpData = helpData);
            }
        }
    }
}
