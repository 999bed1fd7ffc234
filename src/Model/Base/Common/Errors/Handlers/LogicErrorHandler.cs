/*
 * Turns server faults whose numeric code is listed in a lazily built table into user-facing
 * logic-error messages, and decides how the client reacts to them. CanProcess fills the
 * code-to-text table on first use through AddCodes, which pairs each ErrorCode with text fetched
 * from Localizer.Instance, and then reports whether the fault's code is listed. GetMessage reads
 * the text back from that table, adds the error source and user info, and substitutes any key
 * parameters the fault carries. NeedNotification, Transition, GetButtons and ShouldSuspendModel
 * choose the reaction from the code, the source and the relogin flag alone, without touching the
 * table. Clear empties the table so that the next CanProcess call builds it again.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Common.Errors.Handlers;
using Assets.Model.Base.Common.Notification;
using Assets.Views.Base.Wizard2;
using Assets.Model.Base.Network.GameServer.Utils;

namespace Assets.Model.Base.Common.Errors.Handlers
{
	/// <summary>
	/// Handler for faults that break game rules. It claims only the codes registered in AddCodes,
	/// and every message it builds is tagged ErrorType.Logic, including the server-unavailable and
	/// unknown-server codes registered there.
	/// </summary>
	public class LogicErrorHandler : ErrorHandler
	{
		/// <summary>
		/// Maps the integer value of an ErrorCode to its already localized text. It starts empty
		/// and is filled by AddCodes the first time CanProcess finds it empty, so the stored
		/// strings reflect what the localizer returned at that moment, not at construction.
		/// </summary>
		private readonly Dictionary<int, string> _errorMessages = new Dictionary<int, string>();
		
		/// <summary>
		/// Does no work of its own. The table is left empty so that localization waits until the
		/// first CanProcess call.
		/// </summary>
		public LogicErrorHandler() : base()
		{

        }

        /// <summary>
        /// Gate for this handler: returns true when the fault's Code has an entry in the table. It
        /// is also the only caller of AddCodes, so on a fresh or cleared handler it must run before
        /// GetMessage.
        /// </summary>
        public override bool CanProcess(FaultDto faultDto)
        {
            // An empty table means either first use or a preceding Clear, and in both cases
            // AddCodes rebuilds the whole table. After a fill the count is above zero, so later
            // calls go straight to the lookup.
            if (_errorMessages.Count == 0)
                AddCodes();

            // The lookup uses the fault's numeric Code. A code with no Add call, for example an
            // enum value not registered below, returns false and leaves the fault to another
            // handler.
            if (_errorMessages.ContainsKey(faultDto.Code))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Decides whether the fault should raise a notification, using only the code. The listed
        /// repair and boost codes are silenced. Every other code yields true, including codes this
        /// handler does not register.
        /// </summary>
        public override bool NeedNotification(FaultDto faultDto, ErrorSource source)
        {
            // Switches on faultDto.Code, the same property CanProcess checks, so the silenced set
            // is keyed the same way as the table.
            switch (faultDto.Code)
            {
                // These seven labels fall through to one return false. The source argument plays
                // no part, so a boost failure stays silent whether it arrived during sign-in or
                // during normal play.
                case (int)ErrorCode.Sector_YouAlreadyRepairedBuildingForUserToday:
                case (int)ErrorCode.Boost_CannotBoostBrokenBuilding:
                case (int)ErrorCode.Boost_ResourceMiningBoostAlreadyActive:
                case (int)ErrorCode.Boost_ObjectNotFoundOrNotConstructing:
                case (int)ErrorCode.Boost_ObjectIdNotSet:
                case (int)ErrorCode.Boost_BoostNotFound:
                case (int)ErrorCode.Boost_CannotBoostBuilding:
                    return false;
                default:
                    // Any code not listed above, for example Generic_NotEnoughResources, reaches
                    // this branch and asks for a notification.
                    return true;
            }
		}
        
        /// <summary>
        /// Chooses a screen transition to offer with the error. Only the two hero storage-limit
        /// codes get one. The return type is nullable, and null means no transition.
        /// </summary>
        public override NotificationTransitionType? Transition(FaultDto faultDto, ErrorSource source)
        {
            switch (faultDto.Code)
            {
                // The weapons and items storage limits share the same localized text in the table,
                // so this switch is the only place that tells them apart. Each one leads to its
                // own storage view.
                case (int)ErrorCode.Hero_Inventory_WeaponsStorageLimitReached:
                    return NotificationTransitionType.HeroWeaponsStorage;
                case (int)ErrorCode.Hero_Inventory_ItemsStorageLimitReached:
                    return NotificationTransitionType.HeroItemsStorage;
                // Breaking out here, rather than returning, leaves a single null exit below for
                // every other code.
                default:
                    break;
            }
            // Null for every code other than the two hero storage limits, including codes this
            // handler would not claim in CanProcess.
            return null;
        }

        /// <summary>
        /// Builds the message for a fault this handler has accepted. The text comes straight from
        /// the table, so CanProcess must already have filled it. This method never calls AddCodes
        /// itself.
        /// </summary>
        public override CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            // A fresh message object on each call. Parameter substitution below only reassigns
            // this object's MainMessage. Strings are immutable, so the text cached in the table is
            // not changed.
            CmdErrorMessage message = new CmdErrorMessage();
            
            // The key is the integer cast of faultDto.ErrorCode. The Dictionary indexer throws
            // KeyNotFoundException when that value has no entry, for instance after Clear with no
            // CanProcess call in between.
            message.MainMessage = _errorMessages[(int)faultDto.ErrorCode];
            // Diagnostic text: the source enum formatted inside brackets with a trailing space,
            // then a line break, then ErrorHandler.GetUserInfo(). With source SignIn, the first
            // line reads "[SignIn] " and the user info follows on the next line.
            message.ExceptionMessage = string.Format("[{0}] ", source) + Environment.NewLine + ErrorHandler.GetUserInfo();
            // Every message from this handler is typed as a logic error, whichever registered code
            // produced it.
            message.ErrorMessageType = ErrorType.Logic;
            
            // Substitution runs last, after MainMessage has been set, because it rewrites that
            // field.
            FillParamsIfNeed(faultDto, message);

            return message;
        }

        /// <summary>
        /// Picks the dialog buttons. An active wizard overrides everything else. Otherwise Retry
        /// and Cancel are always offered, and Relogin is added under the same condition that
        /// ShouldSuspendModel uses.
        /// </summary>
        public override DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // While a wizard is open, Relogin is the only choice, even when the source is ordinary
            // gameplay and forceRelogin is false.
            if (WizardManager.HasActiveWizard())
                return DialogResult.Relogin;

            // DialogResult values are combined with bitwise OR, so the result is a set of buttons.
            // For example, source InitGame with forceRelogin false gives Retry, Cancel and
            // Relogin. Any other source without the flag gives only Retry and Cancel.
            return (forceRelogin || source == ErrorSource.InitGame || source == ErrorSource.SignIn)
                ? DialogResult.Retry | DialogResult.Cancel | DialogResult.Relogin
                : DialogResult.Retry | DialogResult.Cancel;
        }

        /// <summary>
        /// Tells the caller whether to suspend the model. The condition matches the three-button
        /// branch of GetButtons, so changing one without the other makes Relogin appear without a
        /// suspended model, or the reverse.
        /// </summary>
        public override bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // This method does not check for an active wizard. With a wizard open and an ordinary
            // source, the dialog offers only Relogin while this still returns false.
            return(forceRelogin || source == ErrorSource.InitGame || source == ErrorSource.SignIn);
        }

		/// <summary>
		/// Drops every cached message. The handler stays usable: the next CanProcess sees an empty
		/// table, rebuilds it and fetches the text again from Localizer.Instance.
		/// </summary>
		public override void Clear()
		{
			this._errorMessages.Clear();
		}

        /// <summary>
        /// Replaces placeholder keys in MainMessage with values sent by the server in the fault.
        /// When MessageKeyParams is null, the text stays exactly as the table gave it.
        /// </summary>
        private void FillParamsIfNeed(FaultDto faultDto, CmdErrorMessage message)
        {
			// Only null is guarded here. An empty collection simply skips the loop and leaves the
			// text unchanged.
			if (faultDto.MessageKeyParams != null)
			{
                // Pairs are applied one after another in enumeration order, so text inserted by an
                // earlier pair is searched again by the keys that come later.
                foreach (var item in faultDto.MessageKeyParams)
                {
                    // string.Replace swaps every occurrence, not just the first, and returns a new
                    // string that is assigned back. For example, a key "%n%" with value "5" turns
                    // "Wait %n% min, %n% left" into "Wait 5 min, 5 left".
                    message.MainMessage = message.MainMessage.Replace(item.Key, item.Value);
                }
			}
        }

        /// <summary>
        /// Fills the table with one entry per Add call and localizes each text straight away, so
        /// the whole list is resolved at once. The order of calls matters only when a code is
        /// registered twice, because the later call wins. Several codes share one localization key,
        /// and some keys belong to other string groups than the errorManager one.
        /// </summary>
        private void AddCodes()
        {
            // In-app purchase failures are registered like any other entry, so CanProcess claims
            // them and GetMessage gives them ErrorType.Logic.
            Add(ErrorCode.InAppPurchaseError, Loc("model-logic-errorManager-InAppPurchaseError"));
            Add(ErrorCode.InAppItemAlreadyOwned, Loc("model-logic-errorManager-InAppItemAlreadyOwned"));
            Add(ErrorCode.InAppHasNotMyPayments, Loc("model-logic-errorManager-InAppHasNotMyPayments"));
            Add(ErrorCode.InAppInitFailed, Loc("model-logic-errorManager-InAppInitFailed"));
            Add(ErrorCode.InAppBillingUnavailable, Loc("model-logic-errorManager-InAppBillingUnavailable"));
            Add(ErrorCode.InAppInventoryLoadFailed, Loc("model-logic-errorManager-InAppInventoryLoadFailed"));
            Add(ErrorCode.InAppConsumeFailed, Loc("model-logic-errorManager-InAppConsumeFailed"));
            Add(ErrorCode.InAppEmptyProducts, Loc("model-logic-errorManager-InAppEmptyProducts"));
            Add(ErrorCode.InAppValidationFailed, Loc("model-logic-errorManager-InAppValidationFailed"));
            // This payment validation code reuses the in-app validation key above, so the user
            // sees the same text for both codes.
            Add(ErrorCode.Payment_AmazonValidationError, Loc("model-logic-errorManager-InAppValidationFailed"));
            // Server availability codes are also registered here. CanProcess therefore accepts
            // them, and GetMessage labels them as logic errors too.
            Add(ErrorCode.ServerUnavailable, Loc("global-app_server-error_text"));
            Add(ErrorCode.ServerUnknown, Loc("model-logic-errorManager-unknown"));
            Add(ErrorCode.AccountRestriction_MessagesSendingForbidden, Loc("model-logic-errorManager-AccountRestriction_MessagesSendingForbidden"));
            Add(ErrorCode.AccountRestriction_TradingUnitsForbidden, Loc("model-logic-errorManager-AccountRestriction_TradingUnitsForbidden"));
            Add(ErrorCode.Generic_ObjectNotFound, Loc("model-logic-errorManager-objectNotFound"));
            Add(ErrorCode.Generic_ObjectTypeMismatch, Loc("model-logic-errorManager-objectTypeMistmatch"));
            Add(ErrorCode.Generic_ObjectsDataMismatch, Loc("model-logic-errorManager-objectDataMistmatch"));
            Add(ErrorCode.Generic_InvalidObjectLevel, Loc("model-logic-errorManager-invalidObjectLevel"));
            Add(ErrorCode.Generic_NotEnoughResources, Loc("model-logic-errorManager-notEnoughResources"));
            Add(ErrorCode.Generic_TroopsWrongCount, Loc("model-logic-errorManager-troopWrongCount"));
            Add(ErrorCode.Generic_UserLevelsMismatch, Loc("model-logic-errorManager-userLevelsMistmatch"));
            Add(ErrorCode.Generic_ObjectTypeNotFound, Loc("model-logic-errorManager-objectTypeNotFound"));
            Add(ErrorCode.Generic_InvalidObjectType, Loc("model-logic-errorManager-invalidObjectType"));
            Add(ErrorCode.Generic_NotEnoughFriends, Loc("model-logic-errorManager-notEnoughFriends"));
            Add(ErrorCode.Generic_UserIsNotFriend, Loc("model-logic-errorManager-Generic_UserIsNotFriend"));
            Add(ErrorCode.Generic_InsufficientUserLevel, Loc("model-logic-errorManager-Generic_InsufficientUserLevel"));
            // Keys without the model-logic-errorManager prefix go through the same path. Loc adds
            // no prefix and passes each key to the localizer exactly as written.
            Add(ErrorCode.Generic_WrongResources, Loc("Generic_WrongResources"));
            Add(ErrorCode.Generic_WrongTroops, Loc("Generic_WrongTroops"));
            Add(ErrorCode.Generic_UserIsNotPlacedOnMap, Loc("message_userIsNotPlacedOnMap"));
            Add(ErrorCode.Shop_ObjectCannotBeBought, Loc("model-logic-errorManager-objectCannotBeBought"));
            Add(ErrorCode.Shop_NotEnoughResources, Loc("model-logic-errorManager-shopNotEnoughResources"));
            Add(ErrorCode.Shop_RequiredObjectMissing, Loc("model-logic-errorManager-showRequiredObjectMissing"));
            Add(ErrorCode.Shop_ObjectOfSameGroupInProgress, Loc("model-logic-errorManager-shopObjectOfSameGroupInProgress"));
            Add(ErrorCode.Shop_ObjectLimitReached, Loc("model-logic-errorManager-shopObjectLimitReached"));
            Add(ErrorCode.Shop_MaximumLevelReached, Loc("model-logic-errorManager-shopMaximumLevelReached"));
            Add(ErrorCode.Shop_ExistingObjectsOfSameTypeShouldHaveMaxLevel, Loc("model-logic-errorManager-shopExistingObjectsOfSameTypeShouldHaveMaxLevel"));
            Add(ErrorCode.Shop_TroopsWrongCountToBuy, Loc("model-logic-errorManager-shopTroopsWrongCountToBuy"));
            Add(ErrorCode.Shop_TooLowMoneyBalance, Loc("model-logic-errorManager-ShopTooLowMoneyBalance"));
            Add(ErrorCode.Shop_ConstructionWorkersCountLimitReached, Loc("model-logic-errorManager-ShopConstructionWorkersCountLimitReached"));
            Add(ErrorCode.Drawing_AlreadyExists, Loc("model-logic-errorManager-drawingAlreadyExists"));
            Add(ErrorCode.Drawing_NotCollected, Loc("model-logic-errorManager-drawingNotCollected"));
            Add(ErrorCode.Drawing_NotFound, Loc("model-logic-errorManager-drawingNotFound"));
            Add(ErrorCode.Drawing_PartNotFound, Loc("model-logic-errorManager-drawingPartNotFound"));
            Add(ErrorCode.Drawing_UserStationAlreadyClicked, Loc("model-logic-errorManager-Drawing_UserStationAlreadyClicked"));
            Add(ErrorCode.Technology_AlreadyExists, Loc("model-logic-errorManager-technologyAlreadyExists"));
            Add(ErrorCode.Sector_RegularBuildingsSquare, Loc("model-logic-errorManager-sectorRegularBuildingsSquare"));
            Add(ErrorCode.Sector_DefensiveBuildingsSquare, Loc("model-logic-errorManager-sectorDefenciveBuildingsSquare"));
            Add(ErrorCode.Sector_WallsAreLongerThenPossible, Loc("model-logic-errorManager-sectorWallAreLongerThanPossible"));
            Add(ErrorCode.Sector_InvalidName, Loc("model-logic-errorManager-sectorInvalidName"));
            Add(ErrorCode.Sector_ScenesDataMismatch, Loc("model-logic-errorManager-sectorScenesDataMistmatch"));
            Add(ErrorCode.Sector_BuildingIsNotBroken, Loc("model-logic-errorManager-sectorBuildingIsNotBroken"));
            // This repair code is one of the codes NeedNotification silences. It still needs an
            // entry here so that CanProcess claims it and GetMessage can resolve its text.
            Add(ErrorCode.Sector_YouAlreadyRepairedBuildingForUserToday, Loc("model-logic-errorManager-sectorYouAlreadyRepairedBuildingForUserToday"));
            Add(ErrorCode.Sector_BuildingCannotBePlacedHere, Loc("model-logic-errorManager-sectorBuildingCannotBePlacedHere"));
            Add(ErrorCode.Trading_NotEnoughCaravans, Loc("model-logic-errorManager-tradingNotEnoughCaravans"));
            Add(ErrorCode.Trading_InvalidOffer, Loc("model-logic-errorManager-tradingInvalidOffer"));
            Add(ErrorCode.Trading_SameResourcesOffered, Loc("model-logic-errorManager-tradingSameResourcesOffered"));
            Add(ErrorCode.Trading_SameDrawingsOffered, Loc("model-logic-errorManager-tradingSameDrawingsOffered"));
            Add(ErrorCode.Trading_InvalidExchangeRate, Loc("model-logic-errorManager-tradingInvalidExchangeRate"));
            Add(ErrorCode.Trading_OfferAlreadyAcceptedOrRemovedByOwner, Loc("model-logic-errorManager-tradingOfferAleadyAcceptedOrRemovedByOwner"));
            Add(ErrorCode.Trading_OfferDailyLimitReached, Loc("model-logic-errorManager-tradingDailyCreateOfferLimitReached"));
            Add(ErrorCode.Trading_CapacityDailyLimitReached, Loc("model-logic-errorManager-tradingDailyAcceptOfferLimitReached"));
            Add(ErrorCode.SectorExtension_ExtensionNotFound, Loc("model-logic-errorManager-sectorExtensionNotFound"));
            Add(ErrorCode.SectorExtension_SmallerExtensionShouldBeBought, Loc("model-logic-errorManager-sectorExtensionSmallerExtensionShouldBeBought"));
            Add(ErrorCode.SectorExtension_SectorIsGreaterOrEqualsToExtension, Loc("model-logic-errorManager-sectorExtensionSectorIsGreaterOrEqualsToExtension"));
            // The five boost codes from here down are among those NeedNotification returns false
            // for. They must stay in the table for CanProcess to accept them, even though no
            // notification is requested.
            Add(ErrorCode.Boost_ObjectIdNotSet, Loc("model-logic-errorManager-boostObjectIdNotSet"));
            Add(ErrorCode.Boost_BoostNotFound, Loc("model-logic-errorManager-boostNotFound"));
            Add(ErrorCode.Boost_ObjectNotFoundOrNotConstructing, Loc("model-logic-errorManager-boostNotFoundOrNotCostructing"));
            Add(ErrorCode.Boost_ResourceMiningBoostAlreadyActive, Loc("model-logic-errorManager-boostResourceMiningBoostAlreadyActive"));
            Add(ErrorCode.Boost_CannotBoostBrokenBuilding, Loc("model-logic-errorManager-boostCannotBoostBrokenBuilding"));
            Add(ErrorCode.Points_ObjectHasZeroLevel, Loc("model-logic-errorManager-pointsObjectHasZeroLevel"));
            Add(ErrorCode.Points_ObjectIsConstructing, Loc("model-logic-errorManager-pointsObjectIsConstructing"));
            Add(ErrorCode.Points_NegativeAmountToAdd, Loc("model-logic-errorManager-pointsNegativeAmountToAdd"));
            Add(ErrorCode.UserResourceFlow_LimitReached, Loc("model-logic-errorManager-userResourceFlowLimitReached"));
            Add(ErrorCode.UserResourceFlow_ResourceCaravansTotalDailyLimitReached, Loc("model-logic-errorManager-userResourceFlowResourceCaravansTotalDailyLimitReached"));
            Add(ErrorCode.UserResourceFlow_ResourceCaravansUserDailyLimitReached, Loc("model-logic-errorManager-userResourceFlowResourceCaravansUserDailyLimitReached"));
            Add(ErrorCode.UserResourceFlow_DrawingCaravansTotalDailyLimitReached, Loc("model-logic-errorManager-userResourceFlowDrawingCaravansTotalDailyLimitReached"));
            Add(ErrorCode.UserResourceFlow_ReceipientIncommingLimitReached, Loc("model-logic-errorManager-UserResourceFlow_ReceipientIncommingLimitReached"));
            Add(ErrorCode.UserResourceFlow_ReceipientIncommingDrawigsLimitReached, Loc("model-logic-errorManager-UserResourceFlow_ReceipientIncommingDrawigsLimitReached"));
            Add(ErrorCode.Treasure_InvalidBoxRequest, Loc("model-logic-errorManager-treasureInvalidBoxRequest"));
            Add(ErrorCode.Treasure_OpenedBoxesLimitReached, Loc("model-logic-errorManager-treasureOpenedBoxesLimitReached"));
            Add(ErrorCode.Treasure_OpenedFriendsBoxesLimitReached, Loc("model-logic-errorManager-treasureOpenedFriendsBoxesLimitReached"));
            Add(ErrorCode.Troops_CannotPerformHostileActionsAgainstAllies, Loc("model-logic-errorManager-troopsCannotPerformHostileActionsAgainstAllies"));
            Add(ErrorCode.Troops_UnitSizeLimitReached, Loc("model-logic-errorManager-troopsUnitSizeLimitReached"));
            Add(ErrorCode.Troops_RobberyLimitReached, Loc("model-logic-errorManager-troopsRobberyLimitReached"));
            // The missile strike limit takes its key from the troop selection form's group, so the
            // wording of this error follows that key's localized text.
            Add(ErrorCode.Troops_MissileStrikesLimitReached, Loc("forms-FormChooseTroops-limit_of_missileStrikes_reached"));
            Add(ErrorCode.Troops_MissileStrikeSizeLimitReached, Loc("model-logic-errorManager-missileStrikeSizeLimitReached"));
            Add(ErrorCode.Kit_AlreadyBoughtToday, Loc("model-logic-errorManager-kitAlreadyBoughtToday"));
            Add(ErrorCode.Kit_WrongUserLevel, Loc("model-logic-errorManager-kitInsufficientLevel"));
            Add(ErrorCode.Kit_CommandCenterRequired, Loc("model-logic-errorManager-kitCommandCenterRequired"));
            Add(ErrorCode.Cancel_ObjectNotFoundOrNotConstructing, Loc("model-logic-errorManager-cancelObjectNotFoundOrNotConstructing"));
            Add(ErrorCode.Cancel_CouldNotCancelTradingOfferUnit, Loc("model-logic-errorManager-cancelCouldNotCancelTradingOfferUnit"));
            Add(ErrorCode.Cancel_CancellationPeriodIsOver, Loc("model-logic-errorManager-cancelCancellationPeriodIsOver"));
            Add(ErrorCode.Cancel_CouldCancelMovingForwardUnitOnly, Loc("model-logic-errorManager-cancelCouldCancelMovingForwardUnitOnly"));
            Add(ErrorCode.Cancel_CancelAlreadyInProgress, Loc("model-logic-errorManager-cancelAlreadyInProgress"));
            Add(ErrorCode.Cancel_CouldNotCancelMissileLaunch, Loc("Cancel_CouldNotCancelMissileLaunch"));
            Add(ErrorCode.Unit_UnitNotFound, Loc("model-logic-errorManager-unitNotFound"));
            Add(ErrorCode.Unit_UserIsNotUnitOwner, Loc("model-logic-errorManager-unitUserIsNotUnitOwner"));
            Add(ErrorCode.Unit_UnableToSendDefOccupation, Loc("model-logic-errorManager-unitUnableToSendDefOccupation"));
            Add(ErrorCode.Unit_TargetIsNotSupportedByChosenMissiles, Loc("Unit_TargetIsNotSupportedByChosenMissiles"));
            Add(ErrorCode.Mine_MineNotFound, Loc("model-logic-errorManager-mineNotFound"));
            Add(ErrorCode.Mine_UserIsNotMineOwner, Loc("model-logic-errorManager-mineUserIsNotMineOwner"));
            Add(ErrorCode.Mine_MineIsClosed, Loc("model-logic-errorManager-mineIsClosed"));
            Add(ErrorCode.Mine_TooEarlyToCollect, Loc("model-logic-errorManager-mineTooEarlyToCollect"));
            Add(ErrorCode.Mine_CountLimitReached, Loc("model-logic-errorManager-mineCountLimitReached"));
            Add(ErrorCode.SpecialOffer_OfferIndexOutOfRange, Loc("model-logic-errorManager-SpecialOffer_OfferIndexOutOfRange"));
            Add(ErrorCode.SpecialOffer_BoughtOffersLimitReached, Loc("model-logic-errorManager-SpecialOffer_BoughtOffersLimitReached"));
            Add(ErrorCode.SpecialOffer_OfferAlreadyBought, Loc("model-logic-errorManager-SpecialOffer_OfferAlreadyBought"));
            Add(ErrorCode.SpecialOffer_BoughtObjectsLimitReached, Loc("model-logic-errorManager-SpecialOffer_BoughtObjectsLimitReached"));
            Add(ErrorCode.SpecialOffer_CoordinatesNotSetForBuilding, Loc("model-logic-errorManager-SpecialOffer_CoordinatesNotSetForBuilding"));
            Add(ErrorCode.FailedToAddCreaditStrangeVotesValue, Loc("model-logic-errorManager-failedToAddCreditStrangeVotesValue"));
            Add(ErrorCode.Message_MessageLimitPerDayReached, Loc("model-logic-errorManager-messageLimitPerDayReached"));
            Add(ErrorCode.Message_AllianceLeaderMessagesDailyLimitReached, Loc("model-logic-errorManager-allianceLeaderMessagesDailyLimitReached"));
            Add(ErrorCode.Message_AllianceDeputiesMessagesDailyLimitReached, Loc("model-logic-errorManager-allianceDeputiesMessagesDailyLimitReached"));
            Add(ErrorCode.Message_ExtendedHistoryUsersLimitReached, Loc("model-logic-errorManager-extendedHistoryUsersLimitReached"));
            Add(ErrorCode.Cyborg_UserIsNotFriend, Loc("model-logic-errorManager-Cyborg_UserIsNotFriend"));
            Add(ErrorCode.Cyborg_CyborgLaboratoryRequired, Loc("model-logic-errorManager-Cyborg_CyborgLaboratoryRequired"));
            Add(ErrorCode.Cyborg_CyborgIsAlreadyCreatedFromUser, Loc("model-logic-errorManager-Cyborg_CyborgIsAlreadyCreatedFromUser"));
            Add(ErrorCode.Cyborg_CyborgIsAlreadyCreatedForGivenUser, Loc("model-logic-errorManager-Cyborg_CyborgIsAlreadyCreatedForGivenUser"));
            Add(ErrorCode.Cyborg_CyborgsCreatedDailyLimitReached, Loc("model-logic-errorManager-Cyborg_CyborgsCreatedDailyLimitReached"));
            Add(ErrorCode.Cyborg_CyborgsCreatedForOtherUserDailyLimitReached, Loc("model-logic-errorManager-Cyborg_CyborgsCreatedForOtherUserDailyLimitReached"));
            Add(ErrorCode.Cyborg_TotalCyborgsLimitReached, Loc("model-logic-errorManager-Cyborg_TotalCyborgsLimitReached"));
            Add(ErrorCode.Cyborg_NeedMoreFriendsToCreateCyborg, Loc("model-logic-errorManager-Cyborg_NeedMoreFriendsToCreateCyborg"));
            // Artifact texts use the bare enum name as their key. Since Loc adds nothing, renaming
            // a key here must match the localizer's entry exactly.
            Add(ErrorCode.Artifact_ArtifactNotFound, Loc("Artifact_ArtifactNotFound"));
            Add(ErrorCode.Artifact_CouldNotMoveExpiringArtifact, Loc("Artifact_CouldNotMoveExpiringArtifact"));
            Add(ErrorCode.Artifact_CouldNotMoveArtifactToTemporaryStorage, Loc("Artifact_CouldNotMoveArtifactToTemporaryStorage"));
            Add(ErrorCode.Artifact_InvalidStorageIdsLength, Loc("Artifact_InvalidStorageIdsLength"));
            Add(ErrorCode.Artifact_InvalidActiveSlot, Loc("Artifact_InvalidActiveSlot"));
            Add(ErrorCode.Artifact_InvalidActiveSlotSet, Loc("Artifact_InvalidActiveSlotSet"));
            Add(ErrorCode.Artifact_StorageSlotsLimitReached, Loc("Artifact_StorageSlotsLimitReached"));
            Add(ErrorCode.Artifact_InsufficientUserLevel, Loc("Artifact_InsufficientUserLevel"));
            Add(ErrorCode.Artifact_CouldNotFindFreeStorageSlot, Loc("Artifact_CouldNotFindFreeStorageSlot"));
            Add(ErrorCode.Artifact_ArsenalBuildingNeeded, Loc("Artifact_ArsenalBuildingNeeded"));
            Add(ErrorCode.Location_LocationIsNotMine, Loc("Location_LocationIsNotMine"));
            Add(ErrorCode.Location_UserIsNotInAlliance, Loc("Location_UserIsNotInAlliance"));
            Add(ErrorCode.Location_CouldNotSendReinforcementToEnemyOrEmptyTower, Loc("Location_CouldNotSendReinforcementToEnemyOrEmptyTower"));
            Add(ErrorCode.Location_MaximumTowerLevelReached, Loc("Location_MaximumTowerLevelReached"));
            Add(ErrorCode.Location_TowerIsNotOccupied, Loc("Location_TowerIsNotOccupied"));
            Add(ErrorCode.Location_NotEnoughAntigenForMutation, Loc("Location_NotEnoughAntigenForMutation"));
            Add(ErrorCode.Location_TowerIsTooFarToSendAntigen, Loc("Location_TowerIsTooFarToSendAntigen"));
            Add(ErrorCode.Location_TooLowTowerLevel, Loc("Location_TooLowTowerLevel"));
            Add(ErrorCode.Location_UserIsNotAllowedToUseAntigen, Loc("Location_UserIsNotAllowedToUseAntigen"));
            // Some location codes map to emitter form texts. If such a text contains keys the
            // server also sends in MessageKeyParams, FillParamsIfNeed replaces them when the
            // message is built.
            Add(ErrorCode.Location_NotEnoughTimeInAllianceToContributeResources, Loc("forms-EmitterForm_upgrade_not_allowed_until_text"));
            Add(ErrorCode.Location_ExceedDailyLimitForTowerUpdates, Loc("Location_CouldNotSendAntigenToEnemyOrEmptyTower"));
            Add(ErrorCode.Location_TooLowUserRankToSendAntigen, Loc("forms-EmitterForm_antigen_transmit_not_allowed_until_text"));
            Add(ErrorCode.Raid_RaidLocationNotFound, Loc("Raid_RaidLocationNotFound"));
            Add(ErrorCode.Raid_BonusRefreshesDailyLimitReached, Loc("Raid_BonusRefreshesDailyLimitReached"));
            Add(ErrorCode.Raid_RaidLocationsLimitReached, Loc("Raid_RaidLocationsLimitReached"));
            Add(ErrorCode.Raid_RadarIsNotBuilt, Loc("Raid_RadarIsNotBuilt"));
            Add(ErrorCode.Raid_UnableToFindLocationsToConvert, Loc("Raid_UnableToFindLocationsToConvert"));
            Add(ErrorCode.Resurrection_WrongTroopsPassed, Loc("Resurrection_WrongTroopsPassed"));
            Add(ErrorCode.Alliance_UserAlreadyInAlliance, Loc("Alliance_UserAlreadyInAlliance"));
            Add(ErrorCode.Alliance_LeaderNotFound, Loc("Alliance_LeaderNotFound"));
            Add(ErrorCode.Alliance_NameAlreadyTaken, Loc("Alliance_NameOrFlagAlreadyTaken"));
            Add(ErrorCode.Alliance_NotFound, Loc("Alliance_NotFound"));
            Add(ErrorCode.Alliance_Deleted, Loc("Alliance_Deleted"));
            Add(ErrorCode.Alliance_UserIsNotAllianceMember, Loc("Alliance_UserIsNotAllianceMember"));
            Add(ErrorCode.Alliance_LeaderShouldDelegateRank, Loc("Alliance_LeaderShouldDelegateRank"));
            Add(ErrorCode.Alliance_LowMemberRank, Loc("Alliance_LowMemberRank"));
            Add(ErrorCode.Alliance_MembersLimitReached, Loc("Alliance_MembersLimitReached"));
            Add(ErrorCode.Alliance_InvitationsLimitReached, Loc("Alliance_InvitationsLimitReached"));
            Add(ErrorCode.Alliance_UserIsNotAllowedToChangeHisRank, Loc("Alliance_UserIsNotAllowedToChangeHisRank"));
            Add(ErrorCode.Alliance_CannotChangeRankOfEqualMember, Loc("Alliance_CannotChangeRankOfEqualMember"));
            Add(ErrorCode.Alliances_GlobalStatusesLimitReached, Loc("Alliance_GlobalStatusesLimitReached"));
            Add(ErrorCode.Alliance_InvalidName, Loc("Alliance_InvalidName"));
            Add(ErrorCode.Alliance_InvalidFlag, Loc("Alliance_InvalidFlag"));
            Add(ErrorCode.Alliance_UserAlreadyInvited, Loc("Alliance_UserAlreadyInvited"));
            Add(ErrorCode.Alliance_UserAlreadyRequested, Loc("Alliance_UserAlreadyRequested"));
            Add(ErrorCode.Alliance_InvitationNotFound, Loc("Alliance_InvitationNotFound"));
            Add(ErrorCode.Alliance_UserIsNotInvited, Loc("Alliance_UserIsNotInvited"));
            Add(ErrorCode.Alliance_UserRequestLimitReached, Loc("Alliance_UserRequestLimitReached"));
            Add(ErrorCode.Alliance_RequestNotFound, Loc("Alliance_RequestNotFound"));
            Add(ErrorCode.Alliance_UserCannotRemoveHimself, Loc("Alliance_UserCannotRemoveHimself"));
            Add(ErrorCode.Alliance_CannotSetRankHigherOrEqualThanCurrentUserRank, Loc("Alliance_CannotSetRankHigherOrEqualThanCurrentUserRank"));
            Add(ErrorCode.Alliance_CannotRemoveEqualOrHigherRankUser, Loc("Alliance_CannotRemoveEqualOrHigherRankUser"));
            Add(ErrorCode.Alliance_TooLongText, Loc("Alliance_TooLongText"));
            Add(ErrorCode.Alliance_RequestsLimitReached, Loc("Alliance_RequestsLimitReached"));
            Add(ErrorCode.Alliance_InvalidId, Loc("Alliance_InvalidId"));
            Add(ErrorCode.Alliance_DiplomacyStatusesLimitReached, Loc("Alliance_DiplomacyStatusesLimitReached"));
            Add(ErrorCode.Alliance_ExtensionsNotSupported, Loc("Alliance_ExtensionsNotSupported"));
            Add(ErrorCode.Alliance_ExtensionNotFound, Loc("Alliance_ExtensionNotFound"));
            Add(ErrorCode.Alliance_AllianceIsGreaterOrEqualsToExtension, Loc("Alliance_AllianceIsGreaterOrEqualsToExtension"));
            Add(ErrorCode.Alliance_ExtensionAlreadyBought, Loc("Alliance_ExtensionAlreadyBought"));
            Add(ErrorCode.Alliance_SmallerExtensionShouldBeBoughtFirst, Loc("Alliance_SmallerExtensionShouldBeBoughtFirst"));
            Add(ErrorCode.BlackMarket_DrawingPurchaseDailyLimitReached, Loc("BlackMarket_DrawingPurchaseDailyLimitReached"));
            Add(ErrorCode.BlackMarket_TroopsPurchaseDailyLimitReached, Loc("BlackMarket_TroopsPurchaseDailyLimitReached"));
            Add(ErrorCode.BlackMarket_StrategyTroopsPurchaseDailyLimitReached, Loc("BlackMarket_StrategyTroopsPurchaseDailyLimitReached"));
            Add(ErrorCode.BlackMarket_BoughtBuildingTypeLimitReached, Loc("BlackMarket_BoughtBuildingTypeLimitReached"));
            Add(ErrorCode.BlackMarket_ItemsPurchaseDailyLimitReached, Loc("BlackMarket_ItemsPurchaseDailyLimitReached"));
            Add(ErrorCode.BlackMarket_TechnologyShouldBeLearnedOrBeNearestToLearn, Loc("BlackMarket_TechnologyShouldBeLearnedOrBeNearestToLearn"));
            Add(ErrorCode.BlackMarket_ItemsUsageDailyLimitReached, Loc("BlackMarket_BlackMarket_ItemsUsageDailyLimitReached"));
            Add(ErrorCode.Generic_FunctionalityIsDisabledForUser, Loc("Generic_FunctionalityIsDisabledForUser"));
            Add(ErrorCode.BlackMarket_CannotFindItem, Loc("BlackMarket_CannotFindItem"));
            Add(ErrorCode.BlackMarket_ItemCannotBeBought, Loc("BlackMarket_ItemCannotBeBought"));
            Add(ErrorCode.BlackMarket_CannotFindBoughtItem, Loc("BlackMarket_CannotFindBoughtItem"));
            Add(ErrorCode.BlackMarket_CannotActivateBoughtItem, Loc("BlackMarket_CannotActivateBoughtItem"));
            Add(ErrorCode.Generic_FunctionalityIsDisabled, Loc("Generic_FunctionalityIsDisabled"));
            Add(ErrorCode.Sector_CannotHideBuilding, Loc("model-logic-errorManager-Sector_BuildingCouldNotBeClicked"));
            Add(ErrorCode.Sector_CannotHideBuilding, Loc("model-logic-errorManager-Sector_BuildingCouldNotBeClicked"));
            Add(ErrorCode.Sector_BuildingHasNoLocalStorage, Loc("model-logic-errorManager-Sector_BuildingHasNoLocalStorage"));
            Add(ErrorCode.Sector_TooEarlyToCollectResources, Loc("model-logic-errorManager-Sector_TooEarlyToCollectResources"));
            Add(ErrorCode.Sector_BuildingCanBeRepairedByOwnerOnly, Loc("model-logic-errorManager-Sector_BuildingCanBeRepairedByOwnerOnly"));
            // Boost_CannotBoostBuilding is also silenced in NeedNotification, so its text is
            // resolved here but no notification is requested for it.
            Add(ErrorCode.Boost_CannotBoostBuilding, Loc("model-logic-errorManager-boostCannotBoostBuilding"));
            Add(ErrorCode.Cancel_CancelIsNotAllowed, Loc("model-logic-errorManager-cancelIsNotAllowed"));
            Add(ErrorCode.Mine_LevelIsTooLow, Loc("Mine_LevelIsTooLow"));
            Add(ErrorCode.Mine_LevelIsTooHigh, Loc("Mine_LevelIsTooHigh"));
            Add(ErrorCode.Skill_SkillImprovementInProgress, Loc("Skill_SkillImprovementInProgress"));
            Add(ErrorCode.Skill_SkillImprovementInProgress, Loc("Skill_SkillImprovementInProgress"));
            Add(ErrorCode.Skill_RequiredSkillMissing, Loc("Skill_RequiredSkillMissing"));
            Add(ErrorCode.Skill_MaximumLevelReached, Loc("Skill_MaximumLevelReached"));
            Add(ErrorCode.Skill_SkillNotFound, Loc("Skill_SkillNotFound"));
            Add(ErrorCode.Skill_WrongPointsAmountToDiscard, Loc("Skill_WrongPointsAmountToDiscard"));
            Add(ErrorCode.Skill_DiscardWillBreakSkillDependencies, Loc("Skill_DiscardWillBreakSkillDependencies"));
            Add(ErrorCode.Skill_CouldNotDiscardPointsFromImprovingSkill, Loc("Skill_CouldNotDiscardPointsFromImprovingSkill"));
            Add(ErrorCode.ResourcesConversion_TypeNotFound, Loc("ResourcesConversion_TypeNotFound"));
            Add(ErrorCode.ResourcesConversion_JobAlreadyInProgress, Loc("ResourcesConversion_JobAlreadyInProgress"));
            Add(ErrorCode.ResourcesConversion_InvalidScaleFactor, Loc("ResourcesConversion_InvalidScaleFactor"));
            Add(ErrorCode.ResourcesConversion_StorageLimitWillBeExceeded, Loc("forms_biochips_alert_name"));
            Add(ErrorCode.Occupation_UserHasNoOccupantUnit, Loc("model-logic-errorManager-Occupation_UserHasNoOccupantUnit"));
            Add(ErrorCode.Occupation_UserIsAlreadyOccupied, Loc("model-logic-errorManager-Occupation_UserIsAlreadyOccupied"));
            Add(ErrorCode.Occupation_UserIsNotOccupied, Loc("model-logic-errorManager-Occupation_UserIsNotOccupied"));
            Add(ErrorCode.Occupation_OccupiedUsersLimitReached, Loc("model-logic-errorManager-Occupation_OccupiedUsersLimitReached"));
            Add(ErrorCode.Occupation_WrongResourceTypeIdToCollect, Loc("model-logic-errorManager-Occupation_WrongResourceTypeIdToCollect"));
            Add(ErrorCode.Occupation_TooEarlyToCollectResources, Loc("model-logic-errorManager-Occupation_TooEarlyToCollectResources"));
            Add(ErrorCode.Payment_StatusFailed, Loc("Payment_StatusFailed"));
            Add(ErrorCode.Payment_StatusInitedProcessing, Loc("Payment_StatusInitedProcessing"));
            Add(ErrorCode.AccountRestriction_CanNotBeAttacked, Loc("model-logic-errorManager-AccountRestriction_CanNotBeAttacked"));
            // Shield activation failures use message keys from the items form, so their wording is
            // shared with that form's own messages.
            Add(ErrorCode.BlackMarket_CannotActivateShieldDuringAttack, Loc("forms-formItems_cannotActivateWhileTroopsOutgoing_message"));
            Add(ErrorCode.BlackMarket_CannotActivateShieldWhileOccupied, Loc("forms-formItems_cannotActivateWhileOccupied_message"));
            Add(ErrorCode.BlackMarket_CannotActivateShieldWhileUnderNoviceProt, Loc("forms-formItems_cannotActivateWhileUnderNoviceProtection_message"));
            Add(ErrorCode.BlackMarket_MaximumExtraFavoriteUsersReached, Loc("forms-formItems_maximumExtraFavoriteUsersReached_message"));
            Add(ErrorCode.Quest_MaximumClosedDailyQuestsReached, Loc("forms-formItems_maximumClosedDailyQuestsReached_message"));
            Add(ErrorCode.Quest_AllDailyQuestsAlreadyCompleted, Loc("forms-formItems_allDailyQuestsAlreadyCompleted_message"));
            Add(ErrorCode.Alliance_CannotDoActionWhenTrialPeriodIsNotFinished, Loc("Alliance_CannotDoActionWhenTrialPeriodIsNotFinished"));
            Add(ErrorCode.Alliance_ExtraMembersLimitReached, Loc("Alliance_ExtraMembersLimitReached"));
            Add(ErrorCode.Alliance_AcademyLimitReached, Loc("Alliance_AcademyLimitReached"));
            Add(ErrorCode.Alliance_WallActionIsBlocked, Loc("Alliance_WallActionIsBlocked"));
            Add(ErrorCode.Alliance_WallMessageDoesNotExist, Loc("Alliance_WallMessageDoesNotExist"));
            Add(ErrorCode.Alliance_WallInvalidMessage, Loc("Alliance_WallInvalidMessage"));
            Add(ErrorCode.Alliance_WallMessagesLimitReached, Loc("forms-clanForm_privateAskItemsLimitReached"));
            Add(ErrorCode.Alliance_WallInvalidMessageTime, Loc("Alliance_WallInvalidMessageTime"));
            Add(ErrorCode.Alliance_WallInvalidRevision, Loc("Alliance_WallInvalidRevision"));
            Add(ErrorCode.Alliance_WallInvalidTroopsSharingData, Loc("Alliance_WallInvalidTroopsSharingData"));
            Add(ErrorCode.Wonder_InvalidBonusConfiguration, Loc("Wonder_InvalidBonusConfiguration"));
            Add(ErrorCode.Wonder_BonusesChangingDisabled, Loc("Wonder_BonusesChangingDisabled"));
            Add(ErrorCode.Wonder_AllianceHasNoTowers, Loc("Wonder_AllianceHasNoTowers"));
            Add(ErrorCode.Wonder_BonusNotFound, Loc("Wonder_BonusNotFound"));
            Add(ErrorCode.Wonder_SiegeIsNotActive, Loc("Wonder_SiegeIsNotActive"));
            // Both hero storage codes share one text. Transition is what sends each one to its own
            // storage screen.
            Add(ErrorCode.Hero_Inventory_WeaponsStorageLimitReached, Loc("forms_hero_storageIsFull_notification"));
            Add(ErrorCode.Hero_Inventory_ItemsStorageLimitReached, Loc("forms_hero_storageIsFull_notification"));
            Add(ErrorCode.Hero_Skill_NotEnoughSkillPoints, Loc("model-logic-errorManager-Hero_Skill_NotEnoughSkillPoints"));
            Add(ErrorCode.Hero_Skill_NoActiveSkills, Loc("model-logic-errorManager-Hero_Skill_NoActiveSkills"));
            Add(ErrorCode.Hero_Skill_SkillNotFound, Loc("model-logic-errorManager-Hero_Skill_SkillNotFound"));
            Add(ErrorCode.Hero_Skin_NotFound, Loc("model-logic-errorManager-Hero_Skin_NotFound"));
            Add(ErrorCode.Hero_Skin_AlreadyApplied, Loc("model-logic-errorManager-Hero_Skin_AlreadyApplied"));
            Add(ErrorCode.Hero_Equipment_SlotIndexIsOutOfRange, Loc("model-logic-errorManager-Hero_Equipment_SlotIndexIsOutOfRange"));
            Add(ErrorCode.Hero_Equipment_InvalidKindIdForSlot, Loc("model-logic-errorManager-Hero_Equipment_InvalidKindIdForSlot"));
            Add(ErrorCode.Hero_Equipment_SlotIsDisabled, Loc("model-logic-errorManager-Hero_Equipment_SlotIsDisabled"));
            Add(ErrorCode.Hero_Equipment_DurabilityIsZero, Loc("model-logic-errorManager-Hero_Equipment_DurabilityIsZero"));
            Add(ErrorCode.Hero_Equipment_LevelIsLow, Loc("model-logic-errorManager-Hero_Equipment_LevelIsLow"));
            Add(ErrorCode.Hero_Inventory_ItemNotFound, Loc("model-logic-errorManager-Hero_Inventory_ItemNotFound"));
            Add(ErrorCode.Hero_EquipmentInventory_ItemNotFound, Loc("model-logic-errorManager-Hero_EquipmentInventory_ItemNotFound"));
            Add(ErrorCode.Hero_EquipmentInventory_ItemFoundInBothEquipmentAndInventory, Loc("model-logic-errorManager-Hero_EquipmentInventory_ItemFoundInBothEquipmentAndInventory"));
            Add(ErrorCode.Hero_Material_UnknownMaterial, Loc("model-logic-errorManager-Hero_Material_UnknownMaterial"));
            Add(ErrorCode.Hero_Material_NotEnough, Loc("model-logic-errorManager-Hero_Material_NotEnough"));
            Add(ErrorCode.Hero_Material_Upgrade_CountMustBeMultipleOfFour, Loc("model-logic-errorManager-Hero_Material_Upgrade_CountMustBeMultipleOfFour"));
            Add(ErrorCode.Hero_Material_Upgrade_CannotCraftMaximumGrade, Loc("model-logic-errorManager-Hero_Material_Upgrade_CannotCraftMaximumGrade"));
            Add(ErrorCode.Hero_Craft_AlreadyInProgress, Loc("model-logic-errorManager-Hero_Craft_AlreadyInProgress"));
            Add(ErrorCode.Hero_Craft_UnknownRecipe, Loc("model-logic-errorManager-Hero_Craft_UnknownRecipe"));
            Add(ErrorCode.Hero_Craft_RequiredAndSelectedMaterialsDoNotMatch, Loc("model-logic-errorManager-Hero_Craft_RequiredAndSelectedMaterialsDoNotMatch"));
            Add(ErrorCode.Hero_Craft_CraftOrderNotFound, Loc("model-logic-errorManager-Hero_Craft_CraftOrderNotFound"));
            Add(ErrorCode.Hero_Craft_NotFinished, Loc("model-logic-errorManager-Hero_Craft_NotFinished"));
            Add(ErrorCode.Hero_Craft_InvalidOrderData, Loc("model-logic-errorManager-Hero_Craft_InvalidOrderData"));
            Add(ErrorCode.Hero_Craft_CancellationTimeEnded, Loc("model-logic-errorManager-Hero_Craft_CancellationTimeEnded"));
            Add(ErrorCode.Hero_IsNotDead, Loc("model-logic-errorManager-Hero_IsNotDead"));
            Add(ErrorCode.Hero_Random_ExceededRetryCount, Loc("model-logic-errorManager-Hero_Random_ExceededRetryCount"));
            Add(ErrorCode.Hero_IsDead, Loc("model-logic-errorManager-Hero_IsDead"));
            Add(ErrorCode.Hero_Unit_SquadSizeExceeded, Loc("model-logic-errorManager-Hero_Unit_SquadSizeExceeded"));
            Add(ErrorCode.Hero_Unit_CommonTroopsCannotContainHero, Loc("model-logic-errorManager-Hero_Unit_CommonTroopsCannotContainHero"));
            Add(ErrorCode.Hero_Monsters_MapTooLowMapSegments, Loc("model-logic-errorManager-Hero_Monsters_MapTooLowMapSegments"));
            Add(ErrorCode.Hero_Monsters_MapSegmentRadiusIncorrect, Loc("model-logic-errorManager-Hero_Monsters_MapSegmentRadiusIncorrect"));
            Add(ErrorCode.Hero_Monsters_CannotAttackWithoutHero, Loc("model-logic-errorManager-Hero_Monsters_CannotAttackWithoutHero"));
            Add(ErrorCode.Hero_Monsters_CannotAttackWithOtherTroops, Loc("model-logic-errorManager-Hero_Monsters_CannotAttackWithOtherTroops"));
            Add(ErrorCode.Hero_Monsters_HeroShouldBeInSector, Loc("model-logic-errorManager-Hero_Monsters_HeroShouldBeInSector"));
            Add(ErrorCode.Hero_Monsters_InvalidAttacksCount, Loc("model-logic-errorManager-Hero_Monsters_InvalidAttacksCount"));
            Add(ErrorCode.Hero_Monsters_NotEnoughEnergy, Loc("model-logic-errorManager-Hero_Monsters_NotEnoughEnergy"));
            Add(ErrorCode.Hero_Monsters_MonsterNotFound, Loc("model-logic-errorManager-Hero_Monsters_MonsterNotFound"));
            Add(ErrorCode.Hero_Monsters_UnknownMonsterType, Loc("model-logic-errorManager-Hero_Monsters_UnknownMonsterType"));
            Add(ErrorCode.Hero_InvalidStateToPerformAction, Loc("model-logic-errorManager-Hero_InvalidStateToPerformAction"));
            // Last registration. Once this returns the table is non-empty, so CanProcess will not
            // call AddCodes again until Clear empties it.
            Add(ErrorCode.Hero_InsufficientLevelToMoveToWonder, Loc("model-logic-errorManager-Hero_InsufficientLevelToMoveToWonder"));
        }

        /// <summary>
        /// Stores the text under the enum's integer value, which matches the int keys that
        /// CanProcess and GetMessage look up.
        /// </summary>
        private void Add(ErrorCode code, string message)
        {
            // Uses indexer assignment rather than Dictionary.Add, so registering a code a second
            // time overwrites the earlier text instead of throwing ArgumentException.
            _errorMessages[(int)code] = message;
        }

        /// <summary>
        /// Static helper that resolves one key through the shared Localizer.Instance. The returned
        /// string is cached in the table as is, so later changes in the localizer's output only
        /// show after Clear and a refill.
        /// </summary>
        private static string Loc(string key)
        {
            return Localizer.Instance.Localize(key);
        }
	}
}
