using System;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookAttachData
    {
        [Json.Json("ignore_attach_popup")] public bool IgnoreAttachPopup;
        /// <summary>
        /// Stays DateTime.MinValue until a time is stored, and it is saved per cluster through
        /// SettingsManager.
        /// </summary>
        [Json.Json("last_time")] public DateTime LastTimeShowingAttachFacebook = DateTime.MinValue;
    }
}
