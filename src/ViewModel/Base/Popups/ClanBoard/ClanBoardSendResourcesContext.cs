/*
 * Backs a popup for requesting resources from the alliance. Three buttons set the resource kind
 * and SpriteIndex. The amount is typed into InputedAmount or filled in by a calculator popup
 * limited to 0 to 1,000,000. OnSendClick validates the text, builds a Resources value for the
 * chosen kind and sends a ResourceRequest wall message. IsCommandSent is false while the command
 * runs, and the popup closes on success or error.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.TDR.Popups;

namespace Assets.ViewModel.Base.Popups.ClanBoard
{
    public class ClanBoardSendResourcesContext : PopupContext
    {
        /// <summary>
        /// This limit is enforced only through the calculator's MaxValue; OnSendClick does not
        /// check it.
        /// </summary>
        private const int MaxWantedResourcesAmount = 1000000;

        private enum ResourceKind
        {
            Uranium,
            Titanite,
            Credits
        }

        /// <summary>
        /// Defaults to Uranium, the first enum member, until a button is clicked.
        /// </summary>
        private ResourceKind _selectedKind;

        public readonly StringProperty InputedAmount =
            new StringProperty();

        /// <summary>
        /// Holds the enum's integer value: Uranium 0, Titanite 1, Credits 2.
        /// </summary>
        public readonly IntProperty SpriteIndex =
            new IntProperty();

        public readonly StringProperty Warning =
            new StringProperty();

        public readonly BoolProperty IsCommandSent =
            new BoolProperty(true);

        public ClanBoardSendResourcesContext()
        {
            StaticAllianceData.AllianceWallTypeSettings settings =
                StaticData.Current.AllianceData.AllianceWallSettings[WallMessageGroupId.Resources];
            // MessageLiveTime in hours divided by 24 with integer division, e.g. 48 gives 2.
            Warning.Set(Localizer.Instance.Localize("popups-clanBoard_createEvent_activeTime", settings.MessageLiveTime / 24));
        }

        public void OnMoneyClick()
        {
            _selectedKind = ResourceKind.Credits;
            SpriteIndex.Set((int)_selectedKind);
        }

        public void OnTitaniteClick()
        {
            _selectedKind = ResourceKind.Titanite;
            SpriteIndex.Set((int)_selectedKind);
        }

        public void OnUraniumClick()
        {
            _selectedKind = ResourceKind.Uranium;
            SpriteIndex.Set((int)_selectedKind);
        }

        public void OnSendClick()
        {
            // Rejects null, empty, and any text that parses to zero, such as "0" or "000", with a
            // fill-all-fields notice.
            if (InputedAmount.Value == null ||
                string.IsNullOrEmpty(InputedAmount.Value) ||
                int.Parse(InputedAmount.Value) == 0)
            {
                AppModel.Notifications.Push("popups-clanBoard_alert_fillAllFields");
                return;
            }

            int amount = int.Parse(InputedAmount.Value);

            Resources resources = null;
            switch (_selectedKind)
            {
                case ResourceKind.Credits:
                    resources = Resources.FromMoney(amount);
                    break;
                case ResourceKind.Uranium:
                    resources = Resources.FromUranium(amount);
                    break;
                case ResourceKind.Titanite:
                    resources = Resources.FromTitanite(amount);
                    break;
            }

            // resources stays null only when _selectedKind is none of the three kinds.
            if (resources == null)
            {
                return;
            }

            // Stays false while the command runs; IsFinished restores true after success or error.
            IsCommandSent.Set(false);

            var wallMessage = new AllianceWallMessage
            {
                TypeId = WallMessageTypeId.ResourceRequest,
                GroupId = WallMessageGroupId.Resources,
                Icon =  WallMessageIconTypeId.Resources,
                RequestedResources = resources,
                CreatorId = AppModel.UserId
            };

            (new AllianceWallAddCmd(wallMessage))
                .IfOk(m => OnCloseClick())
                .IfError(m => OnCloseClick())
                .IfFinished(m => IsCommandSent.Set(true))
                .Execute();
        }

        public void OnCloseClick()
        {
            Close(false);
        }

        public void OpenCalculator()
        {
            // Calculator runs with unsigned values from 0 to MaxWantedResourcesAmount, and its OK
            // result goes to OnCalculatorValueSet.
            var state = new CalculatorPopupContext.State
            {
                NeedToUseSignedValues = false,
                SimpleValue = true,
                OnOkClickAction = OnCalculatorValueSet,
                StickToLeft = true,
                MinValue = 0,
                MaxValue = MaxWantedResourcesAmount
            };

            AppViewModel.Popups.Open(PopupType.CalculatorPopup, state);
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // The calculator's first field is stored as text and parsed only when Send is clicked.
            InputedAmount.Set(data.FirstField);
        }
    }
}
