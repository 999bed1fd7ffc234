/*
 * Wraps the Facebook Unity SDK: it initialises the SDK, logs in with read permissions, asks for
 * extra permissions, sends app invites, and loads the player's profile, friends and business ids
 * into public properties. Init must run first. PerformAfterInit holds actions until the SDK's init
 * callback fires, and most calls return silently while FB is not initialised or not logged in.
 * UpdateAccount runs a chain of Graph calls (/me, then /me/friends, then /me with
 * ids_for_business), each started from the previous one's callback, and reports completion through
 * a QueueActionStatus callback. Every Graph reply goes through ProcessResponce, which logs it and
 * parses the raw JSON into a typed model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Dependencies.Build;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Misc;
using Facebook.Unity;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Graph fields requested by UpdateAccount. The reply is parsed into FacebookAccountInfo,
        /// so the permissions and apprequests it carries feed HasPermission and Notes.Update.
        /// </summary>
        private const string UserFiedsGraph = "id,name,first_name,last_name,locale,link,timezone,gender,apprequests,permissions,email";
        private const string FriendsFieldsGraph = "id,name";

        /// <summary>
        /// Holds the player and known Facebook users. UpdateAccount and RequestFriends fill it, and
        /// Clear empties it.
        /// </summary>
        public readonly FacebookNoteManager Notes = new FacebookNoteManager();

        /// <summary>
        /// Multicast delegate of actions added by PerformAfterInit before the SDK was ready; all of
        /// them are invoked together from the FB.Init callback.
        /// </summary>
        private Action _initCallbacks;

        #region Properties

        public bool IsLoggedIn
        {
            get
            {
                return FB.IsLoggedIn;
            }
        }

        public string UserId
        {
            get
            {
                // Empty string, not null, while the SDK holds no access token.
                return IsValidToken ? AccessToken.CurrentAccessToken.UserId : string.Empty;
            }
        }

        public FacebookAccountInfo AccountInfo { get; private set; }

        public Dictionary<string, string> BusinessIds { get; private set; }

        public List<FacebookNote> Friends { get; private set; }

        public List<string> FriendsIds
        {
            get
            {
                // Friend ids with an "fb" prefix, in the same form as the UserId in
                // CreateCredentials; for example Id 12345 gives "fb12345". With no friends loaded
                // the result is an empty list, never null.
                return Friends != null ? Friends.ConvertAll(input => "fb" + input.Id.ToString(CultureInfo.InvariantCulture)) : new List<string>();
            }
        }

        private static bool IsValidToken
        {
            get
            {
                return AccessToken.CurrentAccessToken != null;
            }
        }

        #endregion

        public FacebookCredentials CreateCredentials()
        {
            // Null unless the SDK reports a login and still holds a token, so callers must check
            // the result.
            if (!IsLoggedIn || !IsValidToken)
            {
                return null;
            }
            return new FacebookCredentials()
            {
                AccessToken = AccessToken.CurrentAccessToken.TokenString,
                UserId = "fb" + AccessToken.CurrentAccessToken.UserId
            };
        }

        public void Init()
        {
            // Once the SDK is ready a further call does nothing, and queued callbacks are not run
            // again from here.
            if (FB.IsInitialized)
            {
                return;
            }

            Log.Info("Call init");
            try
            {
                InitDelegate callback = () =>
                {
                    Log.InfoFormat("Successfully inited [LoggedIn={0}, with app ID={1}]", FB.IsLoggedIn, BuildSettings.FacebookAppId);
                    // Runs everything that was registered through PerformAfterInit before init
                    // completed.
                    if (_initCallbacks != null)
                    {
                        _initCallbacks();
                    }
                };

                FB.Init(BuildSettings.FacebookAppId, true, true, true, false, true, null, "en_US", null, callback);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Failed to init: {0}", ex.Message);
            }
        }

        public void PerformAfterInit(Action callback)
        {
            if (callback == null)
            {
                return;
            }

            // Runs the action at once when the SDK is ready; otherwise appends it to
            // _initCallbacks so the init callback in Init runs it.
            if (FB.IsInitialized)
            {
                callback();
            }
            else
            {
                _initCallbacks += callback;
            }
        }

        public void Login(Action<LoginResultEnum, string> callback)
        {
            // Without an initialised SDK the callback is never invoked; PerformAfterInit can be
            // used to wait for init first.
            if (!FB.IsInitialized)
            {
                return;
            }

            try
            {
                FB.LogInWithReadPermissions(new[] { FacebookPermissions.Info, FacebookPermissions.Friends, FacebookPermissions.Mail }, (result =>
                {
                    // The outcome is chosen in order: any SDK error gives Failed with the error
                    // text; no login afterwards gives Canceled with an empty message; anything
                    // else gives Successful.
                    var status = LoginResultEnum.Failed;
                    var message = result != null && result.Error != null  ? result.Error : string.Empty;

                    if (!string.IsNullOrEmpty(message))
                    {
                        Log.WarnFormat("Login failed: [Error={0}]", message);
                    }
                    else if (!FB.IsLoggedIn)
                    {
                        Log.Info("Login canceled by user");
                        status = LoginResultEnum.Canceled;
                    }
                    else
                    {
                        Log.InfoFormat("Login success: [UserId={0}]", IsValidToken ? AccessToken.CurrentAccessToken.UserId : "undefined");
                        status = LoginResultEnum.Successful;
                    }

                    if (callback != null)
                    {
                        callback(status, message);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Synchronous failures from the SDK call go to the same callback as Failed, with
                // the exception message.
                Log.Error("Failed to login", ex);
                if (callback != null)
                {
                    callback(LoginResultEnum.Failed, ex.Message);
                }
            }
        }

        public bool HasPermission(string key)
        {
            // False until AccountInfo and its permission list have been loaded by UpdateAccount or
            // LoadPermissions.
            return AccountInfo != null && AccountInfo.Permissions != null && AccountInfo.Permissions.HasPermission(key);
        }

        public void RequestAdditionalPermissions(string[] permissions, Action<bool, string> callback)
        {
            // Returns without calling back when the SDK is not ready or the list is empty.
            if (!FB.IsInitialized || permissions.Length == 0)
            {
                return;
            }

            try
            {
                FB.LogInWithReadPermissions(permissions, (result =>
                {
                    if (result.Error != null)
                    {
                        Log.WarnFormat("Request permission finished with error: [{0}]", result.Error);
                        if (callback != null)
                        {
                            callback(false, result.Error);
                        }
                    }
                    else
                    {
                        Log.Info("Request permission finished without errors");
                        // After a successful dialog, /me/permissions is reloaded so HasPermission
                        // sees the new grant before the callback receives that request's result.
                        LoadPermissions(callback);
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Error("Failed to request additional permission", ex);
                if (callback != null)
                {
                    callback(false, ex.Message);
                }
            }
        }

        public void TrySendInvites()
        {
            // Invites need user_friends. If it is missing, the permission dialog is shown first
            // and the reloaded permission list is checked again before sending.
            if (HasPermission(FacebookPermissions.Friends))
            {
                SendInvites();
            }
            else
            {
                RequestAdditionalPermissions(new[] { FacebookPermissions.Friends }, (succes, message) =>
                {
                    if (succes && HasPermission(FacebookPermissions.Friends))
                    {
                        SendInvites();
                    }
                    else
                    {
                        Log.Error("FacebookManager.TrySendInvites: Could not send invites without user_friends permission");
                    }
                });
            }
        }

        public void Logout()
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }
            Log.Info("Call logout");
            try
            {
                FB.LogOut();
            }
            catch (Exception ex)
            {
                Log.Error("Failed to logout", ex);
            }
            // Cached data is cleared even when the SDK logout throws.
            Clear();
        }

        public void UpdateAccount(Action<QueueActionStatus> onActionFinish)
        {
            // When not logged in, the action queue is told to restart rather than finish.
            if (!FB.IsLoggedIn)
            {
                Log.ErrorFormat("FacebookManager.UpdateAccount: UpdateAccount called while FB does not inited");
                onActionFinish.NullSafeInvoke(QueueActionStatus.ShouldRestart);
                return;
            }

            Log.Info("FacebookManager.UpdateAccount: Getting AccountInfo from FB.API");
            try
            {
                // First step of a chain: the /me reply sets AccountInfo and Notes, then
                // RequestFriends runs, and its callback starts RequestBusinessIds, which finally
                // reports Finish.
                FB.API("/me", HttpMethod.GET, delegate (IGraphResult result)
                {
                    ProcessResponce<FacebookAccountInfo>(result, "LoadAccountInfo", ((success, info, messge) =>
                    {
                        // A failed or unparsed reply ends the queued action with Finish and leaves
                        // the previous AccountInfo in place.
                        if (!success || info == null)
                        {
                            onActionFinish.NullSafeInvoke(QueueActionStatus.Finish);
                            return;
                        }
                        AccountInfo = info;

                        Notes.Update(info);

                        RequestFriends(() => 
                        {
                            RequestBusinessIds(onActionFinish);
                        });
                    }));
                }, new Dictionary<string, string>() { { "fields", UserFiedsGraph } });
            }
            catch (Exception ex)
            {
                Log.Error("FacebookManager.UpdateAccount: Failed to load FB account info", ex);
                onActionFinish.NullSafeInvoke(QueueActionStatus.Finish);
            }
        }

        public void SendInvites()
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }

            try
            {
                // Opens the SDK invite dialog with the localised text; the remaining options are
                // passed as null or empty.
                FB.AppRequest(
                    Localizer.Instance.Localize("invite_friends_des"),
                    null,
                    null,
                    null,
                    null,
                    null,
                    string.Empty,
                    result =>
                    {
                        // The reply is parsed as FacebookRequestResult, but it is used only to log
                        // a failure.
                        ProcessResponce<FacebookRequestResult>(result, RequestType.SendInvite.ToString(), (success, requestResult, message) =>
                        {
                            if (!success)
                            {
                                Log.Error("FacebookManager.SendInvites: Failed to invite friends");
                            }
                        });
                    });
            }
            catch (Exception ex)
            {
                Log.Error("FacebookManager.SendInvites: Failed to show InviteFriends window", ex);
            }
        }

        public void Clear()
        {
            AccountInfo = null;
            Friends = null;
            Notes.Clear();
        }

        private void RequestFriends(Action callback = null)
        {
            if (!FB.IsLoggedIn)
            {
                return;
            }
            // Guards against the SDK delivering the same Graph reply more than once, so Friends,
            // Notes and the callback are applied a single time.
            bool isResponseProcessed = false;

            Log.Info("Call LoadFriends");
            if (HasPermission(FacebookPermissions.Friends))
            {
                // Friends are loaded in one request capped at 500 entries, and no further pages
                // are requested.
                FB.API("/me/friends?limit=500", HttpMethod.GET, delegate(IGraphResult result)
                {
                    if (isResponseProcessed)
                    {
                        Log.Error("FB.API duplicated response");
                        return;
                    }
                    isResponseProcessed = true;
                    ProcessResponce<FacebookNotes>(result, "LoadFriends", ((success, info, message) =>
                    {
                        // A failed or unparsed reply keeps the previous Friends list, but the
                        // callback still runs so the UpdateAccount chain goes on.
                        if (info != null)
                        {
                            Friends = info.Data;

                            Notes.Update(info.Data);
                        }

                        if (callback != null)
                        {
                            callback();
                        }
                    }));
                }, new Dictionary<string, string>
                {
                    { "fields", FriendsFieldsGraph }
                });
            }
            else
            {
                // Without the permission this step is skipped, and the callback still continues
                // the chain.
                Log.Warn("Unable to load friends. No 'user_friends' permission.");
                if (callback != null)
                {
                    callback();
                }
            }
        }

        private void RequestBusinessIds(Action<QueueActionStatus> onActionFinish)
        {
            FB.API("/me", HttpMethod.GET, result =>
                {
                    ProcessResponce<FacebookBusinessIds>(result, "LoadPermissions", (success, ids, errorMessage) =>
                        {
                            // The reply nests the entries under ids_for_business.data. Without
                            // them, BusinessIds keeps its previous value.
                            if (ids != null && ids.IdsForBusiness != null && ids.IdsForBusiness.Data != null)
                            {
                                BusinessIds = new Dictionary<string, string>();

                                foreach (var item in ids.IdsForBusiness.Data)
                                {
                                    // Maps each app id to the user's id within that app, both as
                                    // invariant-culture strings. Add throws if an app id appears
                                    // twice.
                                    BusinessIds.Add(item.App.Id.ToString(CultureInfo.InvariantCulture), item.FbId.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            // Finish is reported whatever the reply held, which ends the
                            // UpdateAccount chain.
                            onActionFinish.NullSafeInvoke(QueueActionStatus.Finish);
                        });
                },
                new Dictionary<string, string>() { { "fields", "ids_for_business" } });
        }

        private void LoadPermissions(Action<bool, string> callback)
        {
            if (!FB.IsInitialized) return;

            Log.Info("Call LoadPermissions");
            try
            {
                FB.API(
                    "/me/permissions",
                    HttpMethod.GET,
                    delegate (IGraphResult result)
                    {
                        ProcessResponce<FacebookPermissions>(result, "LoadPermissions", ((success, permissions, message) =>
                        {
                            if (permissions != null)
                            {
                                // Permissions can arrive before UpdateAccount has run, so an empty
                                // AccountInfo is created to hold them.
                                if (AccountInfo == null)
                                {
                                    AccountInfo = new FacebookAccountInfo();
                                }
                                AccountInfo.Permissions = permissions;
                            }
                            if (callback != null)
                            {
                                // Passes on ProcessResponce's success flag and the SDK error text.
                                callback(success, message);
                            }
                        }));
                    });
            }
            catch (Exception ex)
            {
                Log.Error("Failed to load permissions", ex);
                if (callback != null)
                {
                    callback(false, ex.Message);
                }
            }
        }

        public enum LoginResultEnum
        {
            Successful,
            Failed,
            Canceled
        }

        private enum RequestType
	    {
		    SendInvite
	    }

        /// <summary>
        /// Success depends only on the SDK error field. A reply with no error but an empty body, or
        /// with JSON that fails to parse, still reports success with null info, so callers check
        /// info as well.
        /// </summary>
        private static void ProcessResponce<T>(IResult result, string actionName, Action<bool, T, string> callback) where T : class
        {
            T info = null;
            bool success = true;
            if (!string.IsNullOrEmpty(result.Error))
            {
                Log.WarnFormat("Action [{0}] error: [{1}]", actionName, result.Error);
                success = false;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Log.InfoFormat("Action [{0}] successful: [{1}]", actionName, result.RawResult);

                try
                {
                    // A parse failure is logged and swallowed, which leaves info null.
                    info = JsonMain.FromJsonStr<T>(result.RawResult, false);
                }
                catch (Exception ex)
                {
                    Log.Error(string.Format("Failed to parse responce [Type={0}]", typeof(T).Name), ex);
                }
            }
            else
            {
                Log.InfoFormat("Action [{0}] finished with empty response", actionName);
            }
            if(callback != null)
            {
                callback(success, info, result.Error);
            }
        }
    }
}
