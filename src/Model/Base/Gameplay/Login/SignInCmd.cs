/*
 * Runs the game sign-in as a queue action: Start builds the "SignIn2" request from social
 * settings, device data and cached static-data hashes, then executes it. A successful response is
 * processed on the main thread. There it either redirects to another address, or wipes settings
 * and asks for a restart, or fills settings, static data, the user model and many managers before
 * starting AppModel and reporting Finish. Server faults and exceptions raised while processing
 * both go through OnSignInFailed, which records the failure in LoginConnectionStatus and
 * dispatches an error event whose handler restarts the app. The finish callback and the static
 * data cache carry over to a redirected command.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Dependencies.Helpers;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Login
{
    public class SignInCmd : GameCmd<SignInDto, SignInResultDto2>, IQueueAction
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Callback given to Start, and reported ShouldRestart or Finish from OnOkImpl.
        /// </summary>
        private Action<QueueActionStatus> _onFinished;
        /// <summary>
        /// Created in Init and passed on to redirected commands; OnOkImpl loads from it or saves to
        /// it under the response's static data hash.
        /// </summary>
        protected StaticDataCache StaticDataCache;

        /// <summary>
        /// Leaves the request unset, so Init or Start must run before Execute.
        /// </summary>
        public SignInCmd() { }

        /// <summary>
        /// Redirect copy that reuses the original request DTO, static data cache and finish
        /// callback, so the second attempt reports to the same caller. Without the copied cache,
        /// OnOkImpl would read a null StaticDataCache.
        /// </summary>
        public SignInCmd(SignInCmd cmd, string address)
        {
            this.StaticDataCache = cmd.StaticDataCache;
            _onFinished = cmd._onFinished;
            this.Init("SignIn2", cmd.Request.Dto).SetAddress(address);
        }

        /// <summary>
        /// Stores the callback before Init and Execute so that any later completion can report to
        /// it.
        /// </summary>
        public void Start(Action<QueueActionStatus> onFinished)
        {
            _onFinished = onFinished;
            Init();
            Execute();
        }

        public void Init()
        {
            // A fresh cache is made for each sign-in, and its known hashes are sent in the
            // request.
            StaticDataCache = new StaticDataCache();
            var dto = new SignInDto
            {
                UserSocialData = AppModel.Settings.SocialUser.Data,
                FriendSocialIds = AppModel.Settings.SocialUser.FriendIds,
                KnownStaticDataHashes = StaticDataCache.GetKnownHashes(),
                BundleName = AppModel.Settings.AppBundleName,
                FakeUserId = AppModel.Settings.FakeUserId,
                TimeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalMinutes,
                UnityDeviceIdentifier = DeviceManager.GetDeviceUniqueIdentifier()
            };
            var googleAdvertisingId = DeviceManager.RequestGoogleAdvertisingId();
            // The advertising id is attached only when one is returned; hyphens are dropped and
            // letters are uppercased, so "ab-12" becomes "AID=AB12". Without an id UrlParams stays
            // null, which later decides whether DeviceManager.TrackUserSingIn runs.
            if (!string.IsNullOrEmpty(googleAdvertisingId))
            {
                dto.UrlParams = "AID=" + googleAdvertisingId.Replace("-", null).ToUpper();
            }
            // Built after UrlParams is set, so ClientInfo receives either the tracking string or
            // null.
            dto.ClientInfo = new ClientInfo(AppModel.Settings.Device, dto.UrlParams);
            Log.InfoFormat("Tracking string {0}", dto.UrlParams ?? "null");
            AllowHttpRetry = false;
            this.Init("SignIn2", dto);
        }

        protected override bool OnStarting()
        {
            Log.InfoFormat("SignIn to {0}", Request.Url);
            StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.SingIn);
            return false;
        }

        protected override void OnOk(SignInResultDto2 result)
        {
            // Processing is handed to the main-thread dispatcher under a fixed tag. Any exception
            // from OnOkImpl is logged and turned into a sign-in failure instead of escaping the
            // dispatched action.
            AppModel.MainThread.DispatchOrEnqueue("AuthenticateCmd.OnOk", () =>
            {
                try
                {
                    OnOkImpl(result);
                }
                catch (Exception ex)
                {
                    Log.Error("Error on SignIn result processing: " + ex, ex);
                    OnSignInFailed(this, ex);
                }
            });
        }

        protected void OnOkImpl(SignInResultDto2 result)
        {
            // Compared with a nullable bool below, so a null ResetDeviceStorage counts as false
            // and only an explicit true triggers the reset.
            const bool needRestart = true;

            var response = Response.Dto.SignInResult;
            var clientStaticData = Response.Dto.StaticData;

            var redirectAddress = response.RedirectionSegmentAddress;
            // A non-null redirect address stops processing here. A new command with the same
            // request goes to that address and calls _onFinished itself, so this one returns
            // without reporting.
            if (redirectAddress != null)
            {
                new SignInCmd(this, redirectAddress).Execute();
                return;
            }

            if (response.ResetDeviceStorage == needRestart)
            {
                // Settings are wiped before ShouldRestart is reported, and nothing else in the
                // response is applied.
                AppModel.Settings.ResetAllSettings();
                Log.Warn("Restart on SignIn cmd");
                _onFinished.NullSafeInvoke(QueueActionStatus.ShouldRestart);
                return;
            }

            // Settings are updated first because the steps below read AppModel.Settings for
            // feature flags, the support flag and per-user settings.
            AppModel.Settings.Update(response);
            AppModel.ServerTime.UtcNow = response.ServerTime;
            TryResetGuestCredentialsIfItsEqualToAuth();

            AppViewModel.KayakoSupport.CanUse = AppModel.Settings.KayakoEnabled;

            AppModel.Errors.SocialData = null;
            AppModel.Errors.UserData = AppModel.Settings.ToUserInfoString();

            StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.ModelStarting);

            if (!AppModel.Settings.Features.HelpshiftDisabled)
            {
                AppViewModel.Support.Init();
            }
            AppViewModel.Support.NeedToAppRate = response.AppRateRecomendation;
            AppModel.DailyEvents.UpdateDailyEventData(response.DailyEventData);

            // A null StaticData means only the hash came back, so the data is loaded from the
            // local cache whose hashes were sent in the request. Otherwise the new data becomes
            // current and is saved under that hash.
            if (clientStaticData == null)
            {
                StaticData.Current = StaticDataCache.Load(response.StaticDataHash);
            }
            else
            {
                StaticData.Current = clientStaticData;
                StaticDataCache.Save(response.StaticDataHash, clientStaticData);
            }

            AppModel.InitUser(response.User, response.UserFriendIds);
            AppModel.Advertising.ReportGameSessionStart();

            // A note for the signed-in user, tagged with the segment id, is appended to the
            // server's list before the update. UserNotes must therefore be non-null; otherwise Add
            // throws and OnOk reports the exception as a sign-in failure.
            var userNote = new UserNote(response.User, response.SegmentId);
            response.UserNotes.Add(userNote);
            AppModel.UserNotes.Update(response.UserNotes);
            AppModel.LocationNotes.Update(response.LocationNotes);
            AppModel.AllianceNotes.Update(response.AllianceNotes);
            AppModel.GlobalMissions.UpdateUiDataCache(response.GlobalMissionsClientData);
            AppModel.Chat.Init(response.ChatMaxMessagesPerRoom, response.User);
            AppModel.LoyaltyManager.Init(response.LoyaltyBonus, response.LoyaltyBonusIndex);
            AppModel.IapManager.Init(result.SignInResult.ShowBankDiscount);

            using (var user = AppModel.EditUser())
            {
                // The alliance is refreshed only for a member: the user needs an alliance id and a
                // rank other than Invited.
                if (user.Alliance.UserAllianceId != null
                    && user.Alliance.UserRankId != AllianceMemberRankId.Invited)
                {
                    user.Alliance.RefreshAlliance();
                }
                user.Shop.SetRessurectionPrices(response.ResurrectionPrices);
                user.Quests.Update(response.Quests);
                var settings = AppModel.Settings.GetUserSettings(user.Id);
                // With no stored settings for this user id, new per-user settings are created;
                // otherwise the read quest ids are updated. CacheStates runs in both cases.
                if (settings == null)
                {
                    AppModel.Settings.UserSettings = new UserSettingsByServer(user.Id);
                }
                else
                {
                    user.Quests.UpdateReadQuestIds();
                }
                user.Quests.CacheStates();
                user.Messages.UpdateGlobalMessages(response.LastGlobalMessages);
                user.GameSettings.ApplySettings();
            }

            AppModel.Payments.LoadStore(response.MobilePrices);

            // AppModel.Start runs only after static data, the user and the managers are set up.
            // Then LoginConnectionStatus.OnOk clears the failure history, so the next error event
            // gets a zero timeout.
            AppModel.Start();
            StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.ModelStarted);
            LoginConnectionStatus.OnOk();
            // Sign-in tracking is sent only when Init attached no advertising id.
            if (Request.Dto.UrlParams == null)
                DeviceManager.TrackUserSingIn(Request.Dto);
            if (response.IsNewUser)
                AppModel.Advertising.ReportNewRegisteredUser();

            _onFinished.NullSafeInvoke(QueueActionStatus.Finish);
        }

        /// <summary>
        /// Acts only when the DuplicatedCredentialsRemoving feature is on, Facebook is logged in,
        /// and both the social id and the guest social id are set. Equal values, for example 42 and
        /// 42, save null as the guest credentials; 42 and 43 leave them unchanged.
        /// </summary>
        private static void TryResetGuestCredentialsIfItsEqualToAuth()
        {
            AuthServerUserCredentials credentials = AppModel.Settings.AuthServer.Credentials;
            if (AppModel.Settings.Features.DuplicatedCredentialsRemoving)
            {
                if (AppModel.Social.Facebook.IsLoggedIn && credentials.SocialId.HasValue && credentials.GuestSocialId.HasValue)
                {
                    long? socialId = credentials.SocialId;
                    long? guestSoscialId = AppModel.Settings.AuthServer.Credentials.GuestSocialId;
                    bool sameSocialId = socialId.GetValueOrDefault() == guestSoscialId.GetValueOrDefault();
                    bool bothHasSocialId = socialId.HasValue == guestSoscialId.HasValue;
                    if (sameSocialId && bothHasSocialId)
                    {
                        Log.ErrorFormat("Reseting guest id! fb:{0},sid:{1}", credentials.FacebookId, credentials.SocialId);
                        AuthenticateUtils.SaveCredentials(AuthenticateUtils.AccountType.Guest, null);
                    }
                }
            }
        }

        /// <summary>
        /// The fault is always logged, but only a command that was not explicitly aborted goes on
        /// to the failure handling.
        /// </summary>
        protected override void OnError(FaultDto faultDto)
        {
            Log.WarnFormat("{0}: ERROR, FaultDto - {1}\n{2}/{3}", new object[] {
                Request.Tag,
                Response.FaultDto.ToString(),
                GameConnectionStatus.ErrorsInRaw,
                3});
            if (!ExplicitlyAborted)
                OnSignInFailed(this, null);
        }

        private void OnSignInFailed(IGameCmd cmd, Exception ex)
        {
            try
            {
                // Recorded first so that the GetTimeout call below already counts this failure;
                // for example, the fourth failure within five minutes gets a 30000 ms timeout.
                LoginConnectionStatus.OnError();

                // An exception from processing is wrapped in a new FaultDto; otherwise the
                // response's fault is used. The message, buttons and native-popup choice all come
                // from AppModel.Errors for the SignIn source.
                var responseErrorDto = ex != null ? new FaultDto(ex) : cmd.Response.FaultDto;
                StaticEvent.DispatchEnqueue(new GlobalEventGameCmdError
                {
                    Command = cmd,
                    Message = AppModel.Errors.GetMessage(responseErrorDto, ErrorSource.SignIn),
                    Buttons = AppModel.Errors.GetButtons(responseErrorDto, ErrorSource.SignIn, false),
                    NativePopup = AppModel.Errors.NeedNativePopup(responseErrorDto, ErrorSource.SignIn),
                    ResultProcessingAction = result =>
                    {
                        // The Support choice opens the support form first, and every choice then
                        // restarts the app.
                        switch (result)
                        {
                            case DialogResult.Support:
                                AppViewModel.KayakoSupport.OpenSupportForm();
                                break;
                        }
                        AppViewModel.Restart();
                    },
                    TimeoutMs = LoginConnectionStatus.GetTimeout()
                });
            }
            catch (Exception exception)
            {
                // If building or dispatching the error event throws, a native message box shows
                // this exception's message and, when present, the original processing exception's
                // message.
                Log.Error("Critical error on SignIn error handling: " + exception, exception);
                AppViewModel.Dialogs.OpenNativeMessageBox("Login", "Critical error on SignIn:\r\n" 
                    + exception.Message
                    + (ex == null ? string.Empty : "\r\n" + ex.Message), DialogResult.None);
            }
        }
    }
}
