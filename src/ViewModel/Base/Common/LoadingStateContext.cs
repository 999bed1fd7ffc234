/*
 * Holds bindable properties for a loading screen and updates them as game-loading progress events
 * reach HandleStatus from the base loading context. Init sets only the first status line. Each
 * event then sets a localized status text, a starting progress value and an end value that bound
 * views can move toward. Each event also refreshes the user info text from the app settings.
 * Stages climb in steps from 0.1 to 1.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Common;
using Assets.Model.Base;
using Assets.ViewModel.Base.Forms.Dialogs.Loading.Contexts;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Common
{
    /// <summary>
    /// Defines context for transition state.
    /// </summary>
    public class LoadingStateContext : BaseLoadingContext
    {
        public readonly StringProperty ProgressStatus = new StringProperty();
        /// <summary>
        /// ProgressValue and EndValue mark the start and the target of the current stage's slice of
        /// the bar, both within 0 to 1.
        /// </summary>
        public readonly FloatProperty ProgressValue = new FloatProperty();
        public readonly FloatProperty EndValue = new FloatProperty();
        public readonly StringProperty ProgressText = new StringProperty();
        
        /// <summary>
        /// Last status text written; Reset clears it and the same call then overwrites it.
        /// </summary>
        string _currentText;

        public LoadingStateContext()
        {
        }

        public override void Init()
        {
            this.ProgressStatus.Set(Localizer.Instance.Localize("globalApp-gameLoadingStatus-initialize"));
        }

        protected override void HandleStatus(GlobalEventGameLoadingProgress e)
        {
            // Reset clears the stored text but does not return. It matches none of the branches
            // below, so it shows the generic loading text with both values at 0.
            if(e == GlobalEventGameLoadingProgress.Reset)
            {
                _currentText = string.Empty;
            }

            // Defaults for any event without its own branch, such as Reset: generic text, progress
            // 0, end 0.
            var progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-loading");
            float progressValue = 0f;
            float endValue = 0f;

            if (e == GlobalEventGameLoadingProgress.CheckCredentials)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-checkCredentials");
                progressValue = 0.1f;
                endValue = 0.2f;
            }
            else if (e == GlobalEventGameLoadingProgress.Authenticating)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-authentication");
                progressValue = 0.2f;
                endValue = 0.3f;
            }
            else if (e == GlobalEventGameLoadingProgress.Authenticated)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-authenticationOk");
                progressValue = 0.3f;
                endValue = 0.4f;
            }
            else if (e == GlobalEventGameLoadingProgress.BundlesLoading)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-bundlesLoading");
                progressValue = 0.4f;
                endValue = 0.5f;
            }
            else if (e == GlobalEventGameLoadingProgress.SingIn)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-signIn");
                progressValue = 0.5f;
                endValue = 0.6f;
            }
            else if (e == GlobalEventGameLoadingProgress.Redirecting)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-redirection");
                // Redirecting sits inside the SingIn span of 0.5 to 0.6, starting at 0.55. This
                // moves the bar forward past sign-in without passing 0.6.
                progressValue = 0.55f;
                endValue = 0.6f;
            }
            else if (e == GlobalEventGameLoadingProgress.ModelStarting)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-dataLoading");
                progressValue = 0.6f;
                endValue = 0.7f;
            }
            else if (e == GlobalEventGameLoadingProgress.ModelStarted)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-singInOk");
                progressValue = 0.7f;
                // This stage spans 0.7 to 0.9, a wider step than the others.
                endValue = 0.9f;
            }
            else if (e == GlobalEventGameLoadingProgress.MainSceneLoading)
            {
                progressStatus = Localizer.Instance.Localize("globalApp-gameLoadingStatus-mainSceneLoading");
                progressValue = 0.9f;
                endValue = 1f;
            }

            _currentText = progressStatus;
            this.ProgressStatus.Set(this._currentText);
            this.ProgressValue.Set(progressValue);
            this.EndValue.Set(endValue);
            
            // Refreshed on every event, whatever the stage.
            this.ProgressText.Set(AppModel.Settings.ToUserInfoString());
        }

        
    }
}
