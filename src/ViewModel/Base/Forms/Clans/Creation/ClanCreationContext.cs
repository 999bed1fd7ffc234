/*
 * Lets the player design an emblem and found a new alliance. Initialize fills the three pickers
 * with background, icon and color choices and draws a preview from the current choices. Each
 * On...Selected handler updates one number and redraws the preview. Refresh runs on alliance
 * changes and on normalization, and sets the price and whether the player can pay it. CreateClan
 * checks funds, level and name in turn, then sends the creation request with the emblem encoded by
 * LogoStringFormat.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using UnityEngine;
using Resources = Assets.Model.Base.Gameplay.Common.Resources;

namespace Assets.ViewModel.Base.Forms.Clans.Creation
{
    public class ClanCreationContext : RefreshableContext
    {
        #region Fields and Properties

        public readonly Collection<ClanEmblemPartContext> EmblemBackgrounds = new Collection<ClanEmblemPartContext>();
        public readonly Collection<ClanEmblemPartContext> EmblemColors = new Collection<ClanEmblemPartContext>();
        public readonly Collection<ClanEmblemPartContext> EmblemIcons = new Collection<ClanEmblemPartContext>();

        public readonly IntProperty EmblemBackgroundSelectedIndex = new IntProperty();

        public readonly IntProperty ItemIndex = new IntProperty();
        public readonly BoolProperty EnoughCrystals = new BoolProperty();

        public readonly AllianceEmblemContext ClanEmblem = new AllianceEmblemContext();

        public readonly StringProperty NewClanName = new StringProperty();
        public readonly StringProperty Price = new StringProperty();

        /// <summary>
        /// Backgrounds and icons are numbered from 1 up to these limits; colors come from
        /// AllianceEmblemData.Colors instead.
        /// </summary>
        private const int MaxBackgroundsNum = 6;
        private const int MaxIconsNum = 67;

        /// <summary>
        /// Encodes the emblem as its three 1-based numbers. For example, background 2, icon 5 and
        /// color 3 give "bg:2,img:5,col:3". The same encoding serves the preview and the creation
        /// request.
        /// </summary>
        private const string LogoStringFormat = "bg:{0},img:{1},col:{2}";

        /// <summary>
        /// Current 1-based choices. Each starts at the first entry, so the preview and the request
        /// have valid numbers before the player picks anything.
        /// </summary>
        private int _backgroundNumber = 1;
        private int _colorNumber = 1;
        private int _iconNumber = 1;

        #endregion

        #region Methods

        protected override void Initialize(UserReadContext user)
        {
            // Numbering starts at 1 to match the image names ClanEmblemPartContext builds; for
            // example, 1 becomes clan_bg_01.
            for (int i = 1; i <= MaxBackgroundsNum; i++)
            {
                var context = new ClanEmblemPartContext();
                context.Set(ClanEmblemPartContext.EmblemPart.Background, i);
                EmblemBackgrounds.Add(context);
            }

            for (int i = 1; i <= MaxIconsNum; i++)
            {
                var context = new ClanEmblemPartContext();
                context.Set(ClanEmblemPartContext.EmblemPart.Icon, i);
                EmblemIcons.Add(context);
            }

            // Color entries hold the color value itself, one per entry of
            // AllianceEmblemData.Colors, unlike the numbered backgrounds and icons.
            foreach (Color color in AllianceEmblemData.Colors)
            {
                var context = new ClanEmblemPartContext();
                context.Set(ClanEmblemPartContext.EmblemPart.Color, color);
                EmblemColors.Add(context);
            }
            // Draws the default emblem from the initial numbers before any selection.
            UpdateClanEmblem();
            ItemIndex.Set(0);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.EnableOnNormalized(user);
        }

        protected override void Refresh(UserReadContext user)
        {
            long price = StaticData.Current.AllianceData.AllianceCreationGoldMoneyPrice;
            Price.Set(price);
            // Recomputed on each alliance change and each normalization so the create button
            // follows the player's current balance.
            EnoughCrystals.Set(user.Resources.Raw.CanSubstract(Resources.FromGoldMoney(price)));
        }

        protected override void RefreshFake()
        {

        }

        private void UpdateClanEmblem()
        {
            // The preview uses the same encoding as the request, so the emblem shown matches the
            // one sent.
            ClanEmblem.Set(string.Format(LogoStringFormat, _backgroundNumber, _iconNumber, _colorNumber), -1L, string.Empty, false);
        }

        public void CreateClan()
        {
            // With too few crystals the method returns without any notification.
            if (EnoughCrystals)
            {
                using (UserEditContext userEdit = AppModel.EditUser())
                {
                    // The checks run in order: level, empty name, then name length. The first
                    // failure pushes its message and returns, so no request is sent.
                    if(userEdit.Experience.Level < StaticData.Current.AllianceData.MinimumOwnerLevel)
                    {
                        AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_levelOwner01", StaticData.Current.AllianceData.MinimumOwnerLevel), NotificationGroupId.Alliance);
                        return;
                    }

                    if(string.IsNullOrEmpty(NewClanName.Value))
                    {
                        AppModel.Notifications.Push("forms-formConculate_groupCreateAlliance_enterAllianceName02", NotificationGroupId.None);
                        return;
                    }
                    // Names of up to 14 characters pass; a 15-character name is rejected.
                    if(NewClanName.Value.Length > 14)
                    {
                        AppModel.Notifications.Push("forms-formConculate_groupCreateAlliance_enterAllianceName03", NotificationGroupId.None);
                        return;
                    }
                    
                    // The emblem string is rebuilt from the current numbers at the moment of the
                    // request.
                    new CreateAllianceCmd(NewClanName, string.Empty, string.Format(LogoStringFormat, _backgroundNumber, _iconNumber, _colorNumber))
                        .IfOk(
                        cmd => 
                        {
                            // NewClanName is read when the response arrives, so the message shows
                            // the field's value at that time.
                            AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupAlliance_AllianceCreatedSuccess", NewClanName.Value), NotificationGroupId.Alliance);
                        })
                        .Execute();
                }
            }
        }

        /// <summary>
        /// The picker index is zero-based while emblem numbers start at 1, so index 0 selects
        /// background 1. The argument must be a boxed int, or the cast throws InvalidCastException.
        /// </summary>
        public void OnBackgroundSelected(object index)
        {
            _backgroundNumber = (int)index + 1;
            UpdateClanEmblem();
        }

        /// <summary>
        /// Same conversion as for backgrounds: index 2 selects color 3.
        /// </summary>
        public void OnColorSelected(object index)
        {
            _colorNumber = (int)index + 1;
            UpdateClanEmblem();
        }

        /// <summary>
        /// Same conversion: index 66 selects the last icon, 67.
        /// </summary>
        public void OnIconSelected(object index)
        {
            _iconNumber = (int)index + 1;
            UpdateClanEmblem();
        }

        #endregion
    }
}
