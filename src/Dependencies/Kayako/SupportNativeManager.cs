using System;
using System.IO;
using KayakoRestApi.Core.Tickets;
using UnityEngine;

namespace Assets.Dependencies.Kayako
{
    /// <summary>
    /// The device side of the help desk: picking an image to attach, showing an attachment, and the
    /// storage permission both need. Off a phone there is no picker and no permission to ask for.
    /// </summary>
    public static class SupportNativeManager
    {
        public static void Init()
        {
        }

        /// <summary>
        /// Opens the device's image picker; the chosen file comes back to
        /// KayakoSupportManager.SetAttachment. Nothing to open off a phone.
        /// </summary>
        public static void ChooseImage()
        {
        }

        /// <summary>
        /// Saves the attachment under the temporary cache and opens it with the system viewer.
        /// </summary>
        public static void ShowImage(TicketAttachment attachment)
        {
            var path = Path.Combine(Application.temporaryCachePath, Path.GetFileName(attachment.FileName));
            File.WriteAllBytes(path, attachment.Contents);
            Application.OpenURL(new Uri(Path.GetFullPath(path)).AbsoluteUri);
        }

        public static bool HasPermissions()
        {
            return true;
        }

        public static void RequestPermissions(Action<bool> onResult)
        {
            onResult(true);
        }
    }
}
