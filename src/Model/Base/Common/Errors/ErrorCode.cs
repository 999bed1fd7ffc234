using JetBrains.Annotations;

namespace Assets.Model.Base.Common.Errors
{
    /// <summary>
    /// Negative values are client-side or connection-level outcomes and positive values are server
    /// action errors grouped by hundreds. An int from the server is cast straight to this enum, so
    /// never renumber an existing member.
    /// </summary>
    [UsedImplicitly]
    public enum ErrorCode
    {
        /// <summary>
        /// Store purchase outcomes sit in their own block from -1000 to -1009, away from the server
        /// ranges.
        /// </summary>
        InAppPurchaseError = -1000,
        InAppUserCanceled = -1001,
        InAppItemAlreadyOwned = -1002,
        InAppHasNotMyPayments = -1003,
        InAppInitFailed = -1004,
        InAppBillingUnavailable = -1005,
        InAppInventoryLoadFailed = -1006,
        InAppConsumeFailed = -1007,
        InAppEmptyProducts = -1008,
        InAppValidationFailed = -1009,

        FacebookValidationFailed = -252,
        
        #region connection errors

        // v.i.p
        AutoRefreshDuplicateKeyErrorCode = -101,

        // Already logged in with another device
        AnotherUserSessionIsActive = -100,

        /// <summary>
        /// The restriction codes are not contiguous: -7, -5, -4, with -6 used for the IP ban and
        /// -16 for the agreement.
        /// </summary>
        IpAddressIsBanned = -6,

        // we can decide by ourselves about these restrictions, if there is no such error from the server
        AccountRestriction_CanNotBeAttacked = -7,
        AccountRestriction_MessagesSendingForbidden = -5,
        AccountRestriction_TradingUnitsForbidden = -4,

        // some error with user
        UserIsBanned = -3,

        // User has to accept agreement
        UserAgreementIsNotAccepted = -16,

        // -2 There is no response from server. Service is deployed, but database is offline or Tygr is restarting.
        ServerUnavailable = -2,

        // There is no response from server. Service is not deployed or something really bad happened
        ServerUnknown = -1,

        // unknown error means that specific error has not been defined yet in ErrorCode
        Unknown = 0,

        // any time when GetValue method is being invoked in ObjectIdUtils with non-existing object guid passed
        // empty tower can be attacked (Osiris.AttackServiceNamespace.ErrorCode.Attack_ObjectNotFound)
        Generic_ObjectNotFound = 1,

        // if ObjectId extracted from the guid mismatch action type
        Generic_ObjectTypeMismatch = 2,

        // can't find in DB or object¬ can't be customized in design data
        Generic_ObjectsDataMismatch = 3,

        // errors with finding and validating existing object by id from action party
        // 1. Can't find in DB
        // 2. Invalid level
        Generic_InvalidObjectLevel = 4,

        // Not Enough Resources
        Generic_NotEnoughResources = 5,

        // Wrong count passed
        Generic_TroopsWrongCount = 6,

        // Object level can't be greater than user level
        Generic_UserLevelsMismatch = 7,

        // If can't find object type in TProperties
        Generic_ObjectTypeNotFound = 8,
        // incorrect exctraction from value.ObjectIdType
        Generic_InvalidObjectType = 9,

        // If user don't have enough friends
        Generic_NotEnoughFriends = 10,

        // error causes by number (friends count, troops count, level) in BaseAction.ActionValidationData
        Generic_UserIsNotFriend = 11,
        /// <summary>
        /// These take 12, 13 and 14 explicitly, continuing the numbering after
        /// Generic_UserIsNotFriend = 11.
        /// </summary>
        Generic_InsufficientUserLevel = 12,
        Generic_WrongResources = 13,
        Generic_WrongTroops = 14,

        // IncrementIfPossible[ResourceName/TroopsUnitsIds] in TsSql/Sql{Troopsify}Fleet/DropFleet SP
        Generic_UserIsNotPlacedOnMap = 15,

        Generic_FunctionalityIsDisabledForUser = 16,
        Generic_FunctionalityIsDisabled = 17,

        /// <summary>
        /// The value 18 is left unused in this block.
        /// </summary>
        Generic_InvalidObjectGrade = 19,
        #endregion connection errors

        // report that client version does not match backend
        InvalidClientVersion = 98,

        #region Shop Action errorr codes (BuildingShopFormController.cs, TechnologyShopFormController.cs)
        Shop_ObjectCannotBeBought = 101,
        Shop_NotEnoughResources = 102,
        Shop_RequiredObjectMissing = 103,
        Shop_ObjectOfSameGroupInProgress = 104,
        Shop_ObjectLimitReached = 105,
        Shop_MaximumLevelReached = 106,
        Shop_ExistingObjectsOfSameTypeShouldHaveMaxLevel = 107,
        Shop_LowUserLevel = 108,

        //DropTroops in sqlBarracksTrainTroops
        Shop_TroopsWrongCountToBuy = 150,

        //errors in ExecuteTransaction in sqlBarracksTrainTroops/sqlMobilizeTroops
        Shop_TooLowMoneyBalance = 151,
        Shop_ConstructionWorkersCountLimitReached = 152,
        Shop_NotEnoughConstructionBlocks = 153,
        #endregion

        // technology object from drawing has been already built or some part from drawing integrity set already constructed
        Drawing_AlreadyExists = 201,

        // drawing can't be activated if not all requeired parts are set
        Drawing_NotCollected = 202,

        // error in TsSqlDrawing_BuildRadar
        Drawing_NotFound = 203,

        // error sqlPickUpDrawingPart¬DeleteObject, drawing part exists in sector but not in userdrawingpart
        // or drawing part cannot be picked up by user because of lost of pk in userdrawingparts
        Drawing_PartNotFound = 204,

        // station already robbed by user
        Drawing_UserStationAlreadyClicked = 205,

        // errors AddStationToUser TsSqlDrawingPart_AddToSector
        Drawing_PartNotSet = 206,

        // Technology objects: error code getted from TsSqlSpecialOffer_BuyObject¬GetSpecialOfferKnowledgeState
        Technology_AlreadyExists = 300,

        // errors in sqlBuildingShop_BuildObject and sqlBuildingShop_BuySkinObject
        Sector_RegularBuildingsSquare = 401,
        Sector_DefensiveBuildingsSquare = 402,
        Sector_WallsAreLongerThenPossible = 403,
        // when trying to set new name into the sector with invalid name
        // (that contains "double space" or "trash" symbols - symbols that don’t appear on the keyboard and don’t move the cursor: “Pause”, “End” etc)
        Sector_InvalidName = 404,

        // Sector Action errorr codes (SectorController.cs)
        // wrong BuildingGuid set in ScenesData (for exammple: trying to repair not repairable building)
        Sector_ScenesDataMismatch = 405,

        // target building is not broken
        Sector_BuildingIsNotBroken = 406,

        // user has already repaired the building today
        Sector_YouAlreadyRepairedBuildingForUserToday = 407,

        // errors with bounds of a new sector (position / widht / height) in selects of sqlRemoveBT and sqlRelocateBT
        Sector_BuildingIsOutOfSector = 408,

        /// <summary>
        /// Sector_CannotHideBuilding and Sector_BuildingCouldNotBeClicked both equal 409. Casting
        /// 409 gives one value, ToString returns only one of the names, and a switch cannot have
        /// case labels for both.
        /// </summary>
        Sector_CannotHideBuilding = 409,
        Sector_BuildingCouldNotBeClicked = 409,

        // if building storage is empty
        Sector_BuildingHasNoLocalStorage = 410,

        // if user tries to collect too soon
        Sector_TooEarlyToCollectResources = 411,

        Sector_BuildingCanBeRepairedByOwnerOnly = 412,
        Sector_OnlyOneBuildingCanBePlacedOnSlot = 413,
        Sector_BuildingCannotBePlacedOnSlotOfThisType = 414,
        Sector_SlotDoesNotExist = 415,
        Sector_BuildingCountIsGreaterThanSlotCount = 416,

        /// <summary>
        /// This equals 413, the same value as Sector_OnlyOneBuildingCanBePlacedOnSlot, so the two
        /// names cannot be told apart once cast.
        /// </summary>
        Sector_TargetUnderShieldNeedForceSend = 413,

        Sector_InvalidAvatarId = 417,
        Sector_NoItemToRenameSector = 418,
        Sector_BuildingCannotBePlacedHere = 419,

        // Trade Operation errorr codes (Trading/TradingListController.cs)
        // when there is no free caravan to ship resources
        Trading_NotEnoughCaravans = 501,

        // not valid offer
        Trading_InvalidOffer = 502,

        // not valid offer
        Trading_SameResourcesOffered = 503,

        // not valid offer
        Trading_SameDrawingsOffered = 504,

        // not valid offer
        Trading_InvalidExchangeRate = 505,

        // offer cannot be accepted because it has been already accepted by another user or removed by offer owner
        Trading_OfferAlreadyAcceptedOrRemovedByOwner = 506,

        // users can't do too many trades with another user
        Trading_OfferDailyLimitReached = 507,

        // user can't send resources to another user more often then (UserDailyCapacityLimitReached / CapacityDailyLimitReached in BaseProperties)
        Trading_CapacityDailyLimitReached = 508,

        // errors in sqlSectorExtension_Buy
        SectorExtension_ExtensionNotFound = 601,
        SectorExtension_SmallerExtensionShouldBeBought = 602,
        SectorExtension_SectorIsGreaterOrEqualsToExtension = 603,

        CitySkin_NotFound = 611,
        CitySkin_AlreadyPurchased = 612,
        CitySkin_Expired = 613,

        // Boost Action errorr codes (BuildingListController.cs, MechLabFormController.cs, MiningLocation.cs)
        Boost_ObjectIdNotSet = 701,

        // element - UserBoostPrototypeGuid belongs to UserWellGuid or無電池RtBoost table not found
        // example: client wants to provide boost with war point hospital by providing hospital guid
        Boost_BoostNotFound = 702,

        // user is trying to boost building that is not exists or it is not constructing
        Boost_ObjectNotFoundOrNotConstructing = 703,

        // attempt to boost resource mining when another mining boost is already active
        Boost_ResourceMiningBoostAlreadyActive = 704,
        Boost_CannotBoostBrokenBuilding = 705,
        Boost_CannotBoostBuilding = 706,
        Boost_ResourceConsumptionBonusBoostAlreadyActive = 707,

        // evolution form / HospitalFormController.cs
        Points_ObjectHasZeroLevel = 801,
        Points_ObjectIsConstructing = 802,
        Points_NegativeAmountToAdd = 803,

        #region UserResourceFlow errors codes (BaseUserActionUnityService.cs)
        // daily limits for all resources caravans for today
        UserResourceFlow_LimitReached = 901,
        /// <summary>
        /// Implicit values continue from 901, so this block runs from 902 to 906. Inserting a
        /// member shifts every member after it.
        /// </summary>
        UserResourceFlow_ResourceCaravansTotalDailyLimitReached,
        // limits for resource caravans that are sent from the current user earlier today
        UserResourceFlow_ResourceCaravansUserDailyLimitReached,
        // limits for drawing caravans that are sent from the current user earlier today
        UserResourceFlow_DrawingCaravansTotalDailyLimitReached,
        // cannot send resource caravans to the recipient that has already received today the limit of resource caravans
        UserResourceFlow_ReceipientIncommingLimitReached,
        // cannot send drawing caravans to the recipient that has already received today the limit of drawing caravans
        UserResourceFlow_ReceipientIncommingDrawigsLimitReached,
        #endregion

        // Treasure transport
        Treasure_InvalidBoxRequest = 1001,
        /// <summary>
        /// Implicit numbering gives 1002 here and 1003 for the next member.
        /// </summary>
        Treasure_OpenedBoxesLimitReached,
        Treasure_OpenedFriendsBoxesLimitReached,

        // user can't do too many attacks on one target
        Troops_RobberyLimitReached = 1101,
        /// <summary>
        /// Implicit values give 1102 through 1109, ending with
        /// Troops_MissileStrikeSizeLimitReached.
        /// </summary>
        Troops_CannotPerformHostileActionsAgainstAllies,
        Troops_CountNotSet,
        Troops_UnitSizeLimitReached,
        Troops_OccupatedSectorRobbery,
        Troops_OccupatedSectorIntelligance,
        Troops_OccupatedSectorInvade,
        Troops_MissileStrikesLimitReached,
        Troops_MissileStrikeSizeLimitReached,

        // strange votes have been already added or another user.
        // The value can't be added if the sum of all user's votes is bigger than value.
        // This situation can happen when user adds the same value several times
        FailedToAddCreaditStrangeVotesValue = 1201,

        // error code getted from BuyKit function if user has already bought Kit today
        Kit_AlreadyBoughtToday = 1301,
        Kit_WrongUserLevel = 1302,
        Kit_CommandCenterRequired = 1303,

        // errors in sqlCancel (BuildingListController.cs) 
        Cancel_ObjectNotFoundOrNotConstructing = 1401,
        /// <summary>
        /// Implicit values give 1402 through 1407 for the cancel errors that follow.
        /// </summary>
        Cancel_CancellationPeriodIsOver,
        Cancel_CouldNotCancelTradingOfferUnit,
        Cancel_CouldCancelMovingForwardUnitOnly,
		Cancel_CancelAlreadyInProgress,
        Cancel_CancelIsNotAllowed,
        Cancel_CouldNotCancelMissileLaunch,

        // errors in sqlHideTroops¬sqlShowTroops¬sqlUnit_PackOut (BuildingListControler & ConfirmationFormController.cs)
        Unit_UnitNotFound = 1501,
        /// <summary>
        /// Implicit values continue from 1501, so Unit_UnableToSendDefOccupation is 1507.
        /// </summary>
        Unit_UserIsNotUnitOwner,

        // for sqlHideTroops action
        Unit_UnitCanBeHiddenInOwnerBunkerOnly,

        // unit can not attack specific target
        Unit_TargetIsNotSupportedByChosenMissiles,
        Unit_TargetSectorIsOccupiedByUnitOwner,
        Unit_WrongUnitState,
        Unit_UnableToSendDefOccupation,

        // Mine Action errorr codes
        Mine_MineNotFound = 1601,
        /// <summary>
        /// Implicit values give 1602 through 1608.
        /// </summary>
        Mine_UserIsNotMineOwner,
        Mine_MineIsClosed,
        Mine_TooEarlyToCollect,
        Mine_CountLimitReached,
        Mine_CouldNotSendTradingUnit,
        Mine_LevelIsTooLow,
        Mine_LevelIsTooHigh,

        // Special Offer Action errorr codes (SpecialOfferListControler.cs)
        SpecialOffer_OfferIndexOutOfRange = 1701,
        /// <summary>
        /// Implicit values give 1702 through 1705.
        /// </summary>
        SpecialOffer_BoughtOffersLimitReached,
        SpecialOffer_OfferAlreadyBought,
        SpecialOffer_BoughtObjectsLimitReached,
        SpecialOffer_CoordinatesNotSetForBuilding,

        // Message Action errorr codes (MailboxFormController.cs)
        Message_MessageLimitPerDayReached = 1801,
        /// <summary>
        /// Implicit values give 1802 through 1804.
        /// </summary>
        Message_AllianceLeaderMessagesDailyLimitReached,
        Message_AllianceDeputiesMessagesDailyLimitReached,
        Message_ExtendedHistoryUsersLimitReached,

        //Cyborg Create_____Cyborg errorr codes
        Cyborg_UserIsNotFriend = 1901,
        /// <summary>
        /// Implicit values give 1902 through 1908.
        /// </summary>
        Cyborg_CyborgLaboratoryRequired,
        Cyborg_CyborgIsAlreadyCreatedFromUser,
        Cyborg_CyborgIsAlreadyCreatedForGivenUser,
        Cyborg_CyborgsCreatedDailyLimitReached,
        Cyborg_CyborgsCreatedForOtherUserDailyLimitReached,
        Cyborg_TotalCyborgsLimitReached,
        Cyborg_NeedMoreFriendsToCreateCyborg,

        // Artifacts Action errorr codes (ArtifactItemController.cs)
        Artifact_ArtifactNotFound = 2001,
        /// <summary>
        /// Implicit values give 2002 through 2013, ending with Artifact_CouldNotUseLockedSlot.
        /// </summary>
        Artifact_CouldNotMoveExpiringArtifact,
        Artifact_CouldNotMoveArtifactToTemporaryStorage,
        Artifact_InvalidStorageIdsLength,
        Artifact_InvalidActiveSlot,
        Artifact_InvalidActiveSlotSet,
        Artifact_StorageSlotsLimitReached,
        Artifact_InsufficientUserLevel,
        Artifact_CouldNotFindFreeStorageSlot,
        Artifact_ArsenalBuildingNeeded,
        Artifact_CouldNotBuyActiveSlot,
        Artifact_SlotIndexIsOutOfRange,
        Artifact_CouldNotUseLockedSlot,

        // errors in sqlAliancePin_UpdateTower
        Location_LocationIsNotMine = 2101,
        /// <summary>
        /// Implicit values continue from 2101 through Location_IsNotActive, which is 2113. The
        /// members between depend on this exact order.
        /// </summary>
        Location_UserIsNotInAlliance,
        Location_CouldNotSendReinforcementToEnemyOrEmptyTower,
        Location_MaximumTowerLevelReached,
        Location_TowerIsNotOccupied,
        Location_NotEnoughAntigenForMutation,
        Location_TowerIsTooFarToSendAntigen,
        Location_TooLowTowerLevel,
        Location_UserIsNotAllowedToUseAntigen,

        // Location order (action code AlliancePinnedLocations_order) error code
        // - only 0-4 order numbers are allowed
        // - only 5 mines can be at any moment
        Location_InvalidOrder,

        // TsSqlAlliancePin_UseAntigen (sqlAlliancePin_UseAntigen)
        Location_NotEnoughTimeInAllianceToContributeResources,

        // Tower updates by deputies
        Location_ExceedDailyLimitForTowerUpdates,

        // Tower support (action code AlliancePinnedLocations_tower_support) error code
        Location_TooLowUserRankToSendAntigen,

        // If a tower has not been updated for a long time (and marked as inactive),
        // then this tower no longer receives antigen (all saving modifiers for support will be lost)
        // and no further changes to its state are allowed
        Location_IsNotActive,

        // sqlBuildingTech_Buy
        #region Black Market errors
        BlackMarket_DrawingPurchaseDailyLimitReached = 2200,
        BlackMarket_TroopsPurchaseDailyLimitReached = 2201,
        BlackMarket_StrategyTroopsPurchaseDailyLimitReached = 2202,
        /// <summary>
        /// Implicit numbering makes this 2203. The value 2204 is not used, and the next member is
        /// pinned to 2205.
        /// </summary>
        BlackMarket_BuildingPositionShouldBeSet,
        BlackMarket_BoughtBuildingTypeLimitReached = 2205,

        // it is allowed to buy only: current learning / nearest / existing technologies
        BlackMarket_TechnologyShouldBeLearnedOrBeNearestToLearn = 2210,
        /// <summary>
        /// Implicit values give 2211 through 2214. The next member is pinned to 2216, which leaves
        /// 2215 unused.
        /// </summary>
        BlackMarket_TechnologyShouldBeNearestToLearn,
        BlackMarket_InvalidCaravansCapacityBoostId,
        BlackMarket_CaravansCapacityBoostLimitReached,
        BlackMarket_BlackCrystalShopDisabled,
        BlackMarket_InvalidExtraFavoriteUsersBoostId = 2216,
        /// <summary>
        /// Implicit values run from 2217 to 2227, which leads exactly into the explicit 2228 below.
        /// Adding a member in this run would collide with 2228.
        /// </summary>
        BlackMarket_DrawingPartAlreadyPurchased,
        BlackMarket_BlackCrystalsTechnologiesShouldBeLearnedFirst,
        BlackMarket_CannotFindItem,
        BlackMarket_ItemCannotBeBought,
        BlackMarket_CannotFindBoughtItem,
        BlackMarket_CannotActivateBoughtItem,
        BlackMarket_InvalidItemActivationContext,

        BlackMarket_CannotActivateShieldDuringAttack,
        BlackMarket_CannotActivateShieldWhileOccupied,
        BlackMarket_CannotActivateShieldWhileUnderNoviceProt,
        BlackMarket_ItemIsAlreadyActivated,
        BlackMarket_MaximumExtraFavoriteUsersReached = 2228,
        BlackMarket_ItemsPurchaseDailyLimitReached = 2229,
        BlackMarket_ItemsUsageDailyLimitReached = 2230,

        #endregion Black Market errors


        // errors in sqlMissions (PartyForm.cs)
        Raid_RaidLocationNotFound = 2300,
        /// <summary>
        /// Implicit values give 2301 and 2302, which line up with the explicit 2303 that follows.
        /// </summary>
        Raid_RaidLocationClosed,
        Raid_WrongTroopsOrder,
        Raid_BonusRefreshesDailyLimitReached = 2303,
        /// <summary>
        /// Implicit values give 2304 through 2306.
        /// </summary>
        Raid_RaidLocationsLimitReached,
        Raid_RadarIsNotBuilt,
        Raid_UnableToFindLocationsToConvert,

        // Resurrection Action error codes (BarrackBuildingController.cs)
        Resurrection_WrongTroopsPassed = 2401,

        #region Skill Action errorr codes (SkillListFormController.cs)
        Skill_SkillImprovementInProgress = 2501,
        /// <summary>
        /// Implicit values continue from 2501, and the run holds even across the comment, reaching
        /// Skill_Disabled = 2511.
        /// </summary>
        Skill_RequiredSkillMissing,
        Skill_MaximumLevelReached,
        Skill_SkillNotFound,

        // errors in sqlSkills_Discard
        Skill_WrongPointsAmountToDiscard,
        Skill_DiscardWillBreakSkillDependencies,
        Skill_CouldNotDiscardPointsFromImprovingSkill,
        Skill_WrongPointsCount,
        Skill_NoDiscardItemFound,
        Skill_Disabled,
        #endregion Skill Action errorr codes

        #region Resource Conversion (ResourceConversionController.cs) errorr codes
        // Resource type can't be found
        ResourcesConversion_TypeNotFound = 2601,

        // user has tried to launch resources conversion from the second time when there was already existing job
        ResourcesConversion_JobAlreadyInProgress,
        ResourcesConversion_InvalidScaleFactor,

        // if during the end of conversion the new resource amount will exceed/be equal to the storage limit
        ResourcesConversion_StorageLimitWillBeExceeded,
        #endregion Resource Conversion errorr codes

        // errors in TsSql_GetMoneyOccupationState (MoneyTowerForm.cs)
        Occupation_UserHasNoOccupantUnit = 2700,
        /// <summary>
        /// Implicit values give 2701 through 2705.
        /// </summary>
        Occupation_UserIsAlreadyOccupied,
        Occupation_UserIsNotOccupied,
        Occupation_OccupiedUsersLimitReached,
        Occupation_WrongResourceTypeIdToCollect,
        Occupation_TooEarlyToCollectResources,

        // CooperativeAttack error codes
        CooperativeAttack_UserIsNotInAlliance = 2800,
        /// <summary>
        /// Implicit values give 2801 through 2807.
        /// </summary>
        CooperativeAttack_ToLowRankToAttack,

        // thrown when user selects more support users then it is currently allowed
        CooperativeAttack_TooManySupportUsersSelected,

        // thrown when selecting support users from different alliance
        CooperativeAttack_WrongSupportUserSelected,
        CooperativeAttack_SupportUserReinforcementNotFound,
        CooperativeAttack_SupportUserNotEnoughReinforcementsFound,
        CooperativeAttack_SectorArracksAreDisabled,
        CooperativeAttack_CantBoostSupportAttack,

        // daily quest error codes
        Quest_GlobalEventBonusesMismatch = 2900,
        /// <summary>
        /// Implicit values give 2901 through 2903.
        /// </summary>
        Quest_GlobalEventBonusNotFound,
        Quest_MaximumClosedDailyQuestsReached,
        Quest_AllDailyQuestsAlreadyCompleted,

        #region Alliance related error codes
        Alliance_UserAlreadyInAlliance = 3001,

        // in database leader is not found
        Alliance_LeaderNotFound,

        // new alliance name can't be accepted because some another alliance has the same name, or is being created
        Alliance_NameAlreadyTaken,

        // in database alliance is not found
        Alliance_NotFound,

        // alliance hasn't been deleted yet or it is being being under status like “super protected”
        Alliance_Deleted,

        Alliance_UserIsNotAllianceMember,
        Alliance_LeaderShouldDelegateRank,
        Alliance_LowMemberRank,

        // users can't join alliance when current alliance members limit is reached
        Alliance_MembersLimitReached,

        // users can't send more that few invitations within one week
        Alliance_InvitationsLimitReached,

        // alliance member can't change rank of another member (very first check when other ranks are not validated)
        Alliance_UserIsNotAllowedToChangeHisRank,

        // members can't change right of equal (or higher) alliance member
        Alliance_CannotChangeRankOfEqualMember,
        Alliances_GlobalStatusesLimitReached,
        Alliance_InvalidName,
        Alliance_InvalidFlag,
        Alliance_UserAlreadyInvited,
        Alliance_UserAlreadyRequested,
        Alliance_InvitationNotFound,
        Alliance_UserIsNotInvited,
        Alliance_UserRequestLimitReached,
        Alliance_RequestNotFound,
        Alliance_UserCannotRemoveHimself,
        Alliance_CannotSetRankHigherOrEqualThanCurrentUserRank,
        Alliance_CannotRemoveEqualOrHigherRankUser,
        Alliance_TooLongText,
        Alliance_RequestsLimitReached,
        Alliance_InvalidId,
        Alliance_DiplomacyStatusesLimitReached,
        Alliance_ExtensionsNotSupported = 3029,
        /// <summary>
        /// Implicit values give 3030 through 3040. The values 3041 to 3044 are skipped before the
        /// 3045 below.
        /// </summary>
        Alliance_ExtensionNotFound,
        Alliance_AllianceIsGreaterOrEqualsToExtension,
        Alliance_ExtensionAlreadyBought,
        Alliance_SmallerExtensionShouldBeBoughtFirst,
        Alliance_NoMobilizers,
        Alliance_UserIsNotAllowedToFiveAntigenUsagePermission,
        Alliance_CannotAllowAntigenUsageToEqualMember,
        Alliance_CannotRestoreAllianceNotUnderDeletion,

        // alliance achievement related error codes
        Alliance_CannotTakeAchievementBonus,
        Alliance_CannotDoActionWhenTrialPeriodIsNotFinished,
        Alliance_ExtraMembersLimitReached,
        Alliance_UserShouldPassTrialPeriod = 3045,

        // academy action error codes
        Alliance_AcademySettingsAreIncorrect = 3046,
        /// <summary>
        /// Implicit values give 3047 and 3048. The values 3049 and 3051 are unused.
        /// </summary>
        Alliance_ApproptiateAllianceIsNotFound,
        Alliance_AcademyLimitReached,
        Alliance_AcademyDisabled = 3050,
        Alliance_CurrentUserIsAlreadyInAlliance = 3052,
        /// <summary>
        /// Implicit values continue from 3052 to 3055, then from 3058 to 3063 after the explicit
        /// value.
        /// </summary>
        Alliance_NewMembersDisabled,
        Alliance_NotEnoughResources,
        Alliance_CannotUseArmyUsersInTrialPeriod,
        Alliance_WrongEventSearchParams = 3058,
        Alliance_InvalidUserId,
        Alliance_InvalidRankId,
        Alliance_CannotReturnTowerTroops,
        Alliance_KnownAllianceProposalAlreadyExists,
        Alliance_MilitaryDataIsNotFound,

        // wall error codes
        Alliance_WallActionIsBlocked = 3065,
        /// <summary>
        /// This is 3066 by implicit numbering, and the last member in the block becomes 3074.
        /// </summary>
        Alliance_WallMessageDoesNotExist,
        Alliance_WallInvalidMessage = 3068,
        Alliance_WallMessagesLimitReached = 3070,
        Alliance_WallInvalidMessageTime = 3072,
        Alliance_WallInvalidRevision = 3073,
        Alliance_WallInvalidTroopsSharingData,
        #endregion

        #region Global Rating feature error codes
        StoryRaid_InsufficientRaidLocationMaxWonLevel = 3101,

        Rating_GlobalMissionIsNotStarted = 3201,
        Rating_NotAvailable = 3202,
        Rating_UserDoesntHavePvP = 3203,
        #endregion Global Rating feature error codes

        #region Wonder error codes
        /// <summary>
        /// Wonder codes 3301 to 3305 share their values with Gem codes 3301 to 3305 below. Casting
        /// one of those ints cannot show which feature the error came from.
        /// </summary>
        Wonder_InvalidBonusConfiguration = 3301,
        Wonder_BonusesChangingDisabled = 3302,
        Wonder_AllianceHasNoTowers = 3303,
        Wonder_BonusNotFound = 3304,
        Wonder_SiegeIsNotActive = 3305,
        #endregion Wonder error codes

        #region Gem error codes
        /// <summary>
        /// Same numbers as the Wonder block above. Only 3306 to 3314 are unique to gems.
        /// </summary>
        Gem_GemsDisabled = 3301,
        Gem_NoFreeGemSlots = 3302,
        Gem_CannotSetGemIntoSlot = 3303,
        Gem_GemNotFound = 3304,
        Gem_IncorrectGemsCountForUpgrade = 3305,
        Gem_UserDoesntHaveGems = 3306,
        Gem_IncostintentGemsTypeOrLevel = 3307,
        Gem_ItemIsNotFound = 3308,
        Gem_InappropriateItemForSuchGem = 3309,
        Gem_NoSuchActiveGem = 3310,
        Gem_GemIsAlreadyOfMaxLevel = 3311,
        Gem_AllSlotsAreAlreadyActive = 3312,
        Gem_UserDoesNotHaveItemForGemSlotActivation = 3313,
        Gem_GemLabIsNotAppropriateLevel = 3314,
        #endregion

        Vip_ThereIsNoActiveState = 3401,
        Vip_CannotContinueBonusItem = 3402,

        DiscountOffer_CanNotOpenNewDiscountToday = 3501,
        DiscountOffer_NoSuchSegment = 3502,
        DiscountOffer_NoSuchType = 3503,
        DiscountOffer_CanNotResurrectMoreTroopsThanLeft = 3504,
        DiscountOffer_CanNotBuyMoreTroopsThanLeft = 3505,

        //Payment related
        Payment_Ok = 4000,
        Payment_StatusFailed = 4001,
        Payment_StatusInitedProcessing = 4002,
        Payment_AmazonValidationError = 4050,
        
        // loyalty program
        LoyalityProgram_NoPrizeForSuchDay = 4500,
        LoyalityProgram_UserHasNoPrizes = 4501,
        
        User_InvalidUserName = 5000,

        #region Hero
        Hero_Skill_NotEnoughSkillPoints = 6000,
        Hero_Skill_NoActiveSkills = 6001,
        Hero_Skill_SkillNotFound = 6002,

        Hero_Skin_NotFound = 6020,
        Hero_Skin_AlreadyApplied = 6021,
        
        Hero_Equipment_SlotIndexIsOutOfRange = 6030,
        Hero_Equipment_InvalidKindIdForSlot = 6031,
        Hero_Equipment_SlotIsDisabled = 6032,
        Hero_Equipment_DurabilityIsZero = 6033,
        Hero_Equipment_LevelIsLow = 6034,
        Hero_Equipment_ItemNotFound = 6035,

        Hero_Inventory_WeaponsStorageLimitReached = 6040,
        Hero_Inventory_ItemsStorageLimitReached = 6041,
        Hero_Inventory_ItemNotFound = 6042,

        Hero_EquipmentInventory_ItemNotFound = 6050,
        Hero_EquipmentInventory_ItemFoundInBothEquipmentAndInventory = 6051,

        Hero_Material_UnknownMaterial = 6060,
        Hero_Material_NotEnough = 6061,
        /// <summary>
        /// The material count sent for an upgrade must be divisible by four; 8 passes and 6 fails.
        /// </summary>
        Hero_Material_Upgrade_CountMustBeMultipleOfFour = 6063,
        Hero_Material_Upgrade_CannotCraftMaximumGrade = 6064,
        
        Hero_Craft_AlreadyInProgress = 6100,
        Hero_Craft_UnknownRecipe = 6101,
        Hero_Craft_RequiredAndSelectedMaterialsDoNotMatch = 6102,
        Hero_Craft_CraftOrderNotFound = 6103,
        Hero_Craft_NotFinished = 6104,
        Hero_Craft_InvalidOrderData = 6105,
        Hero_Craft_CancellationTimeEnded = 6106,

        Hero_IsNotDead = 6160,
        Hero_Random_ExceededRetryCount = 6161,
        Hero_IsDead = 6162,
        /// <summary>
        /// Implicit values give 6163 and 6164.
        /// </summary>
        Hero_ResurrectionBySilverHasNoRefresh,
        Hero_InsufficientLevelToMoveToWonder,

        Hero_Unit_SquadSizeExceeded = 6170,
        /// <summary>
        /// Only 6170 and 6173 are defined in this block; 6171 and 6172 are unused.
        /// </summary>
        Hero_Unit_CommonTroopsCannotContainHero = 6173,

        Hero_Monsters_MapSegmentsAreNotSet = 6180,
        Hero_Monsters_MapTooLowMapSegments = 6181,
        Hero_Monsters_MapSegmentRadiusIncorrect = 6182,
        Hero_Monsters_CannotAttackWithoutHero = 6183,
        Hero_Monsters_CannotAttackWithOtherTroops = 6184,
        Hero_Monsters_HeroShouldBeInSector = 6185,
        Hero_Monsters_InvalidAttacksCount = 6186,
        Hero_Monsters_NotEnoughEnergy = 6187,
        Hero_Monsters_MonsterNotFound = 6188,
        Hero_Monsters_UnknownMonsterType = 6189,

        Hero_InvalidStateToPerformAction = 6200,
        #endregion
    }
}
