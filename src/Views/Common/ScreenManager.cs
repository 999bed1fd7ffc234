/*
 * Sets the first NGUI UIRoot to a fixed 1440 x 1080 point design and, in the same call, decides
 * whether HD mode is supported, switchable and enabled. Support requires the screen height divided
 * by 1.4 pixels per point to exceed 1080 points. Switchability further requires the device's
 * pixels per point to differ from 1.4 by at least 3 percent. The stored setting is reconciled with
 * these results and logged with device and root metrics. The three properties stay false until
 * SetUIRootSize finds a root.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Users;
using UnityEngine;

namespace Assets.Views.Common
{
    public class ScreenManager
    {
        private const int DefaultWidthPt = 1440;
        private const int DefaultHeightPt = 1080;
        private const int UIRootMaximumHeightOverride = 1600;
        private const float DefaultAspect = (float)DefaultWidthPt / DefaultHeightPt;
        private const float ImagePxPerPt = 1.4f;
        private const double MinKPxPerPtDiffForHdModeSwitchable = 0.03;
        
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsHdModeSupported { get; private set; }
        public bool IsHdModeSwitchable { get; private set; }
        public bool IsHdModeEnabled { get; private set; }

        public void SetUIRootSize()
        {
            var root = FindUiRoot();
            if (root == null)
            {
                return;
            }

            // The manual size is set before logging because GetActiveSizePt reads manualWidth and
            // manualHeight from the root.
            root.maximumHeight = UIRootMaximumHeightOverride;
            root.manualWidth = DefaultWidthPt;
            root.manualHeight = DefaultHeightPt;

            LogDeviceCapabilities(root);
        }

        public static UIRoot FindUiRoot()
        {
            // With no registered UIRoot this returns null, and SetUIRootSize then leaves every HD
            // property unchanged.
            return UIRoot.list != null && UIRoot.list.Count > 0 ? UIRoot.list[0] : null;
        }

        private static void GetActiveSizePt(UIRoot root, out int width, out int height)
        {
            var screenSize = NGUITools.screenSize;
            var screenAspect = screenSize.x / screenSize.y;
            var uiAspect = (float)root.manualWidth / root.manualHeight;

            // The side where the screen is relatively wider is extended. For example, manual 1440
            // x 1080 on a 16:9 screen makes uiAspect smaller, so width is round(1080 * 1.78) =
            // 1920 and height stays 1080.
            width = uiAspect > screenAspect ? root.manualWidth : Mathf.RoundToInt(root.manualHeight * screenAspect);
            height = uiAspect > screenAspect ? Mathf.RoundToInt(root.manualWidth / screenAspect) : root.manualHeight;
        }

        private void LogDeviceCapabilities(UIRoot root)
        {
            var w = Screen.width;
            var h = Screen.height;
            var dpi = Screen.dpi;
            // This is the diagonal in inches; a dpi of zero or less gives 0 instead of dividing by
            // it.
            var diagonal = dpi <= 0 ? 0 : Mathf.Sqrt(w*w + h*h) / dpi;
            var aspect = (float) w / h;
            // Screens wider than 4:3 widen the point width past 1440. For example, 2560 x 1600 has
            // aspect 1.6, giving 1728 points and kPxPerPt 2560 / 1728 = 1.48.
            var calculatedWidth = Mathf.RoundToInt(aspect > DefaultAspect ? DefaultHeightPt * aspect : DefaultWidthPt);
            var kPxPerPt = (float) w / calculatedWidth;
            // For example, 1600 / 1.4 rounds to 1143, above 1080, so HD is supported, whereas 1440
            // / 1.4 rounds to 1029, so it is not.
            var calculatedHeight = Mathf.RoundToInt(h / ImagePxPerPt);
            var isScreenSupported = calculatedHeight > DefaultHeightPt;

            IsHdModeSupported = isScreenSupported;

            // In the 2560 x 1600 case, the difference is |1 - 1.48 / 1.4| = 0.058, above the 0.03
            // limit, so HD is switchable.
            var kPxPerPtDiff = Mathf.Abs(1f - kPxPerPt / ImagePxPerPt);
            IsHdModeSwitchable = isScreenSupported && kPxPerPtDiff >= MinKPxPerPtDiffForHdModeSwitchable;

            if (isScreenSupported)
            {
                Log.InfoFormat("HD Mode is supported for the device ({0}switchable, px/pt diff {1:0.00}%, limit {2}%)",
                    IsHdModeSwitchable ? string.Empty : "not ",
                    kPxPerPtDiff * 100,
                    MinKPxPerPtDiffForHdModeSwitchable * 100);
            }
            else
            {
                Log.InfoFormat(
                    "HD Mode is not supported for the device (calculated height is less than default height: {0} < {1})",
                    calculatedHeight, DefaultHeightPt);
            }

            var hdModeSetting = AppModel.Settings.HdModeEnabled;
            // An Undefined setting follows screen support. Otherwise the stored choice applies before
            // the corrections below.
            var isHdModeEnabled = hdModeSetting == SettingState.Undefined ? isScreenSupported : hdModeSetting == SettingState.Enabled;

            // An unsupported screen forces HD off. A supported but non-switchable screen forces it
            // on, so a stored Disabled only takes effect on switchable devices.
            if (isHdModeEnabled && !isScreenSupported)
            {
                Log.WarnFormat("HD Mode settings is {0} but HD Mode is not supported on this device", hdModeSetting);
                isHdModeEnabled = false;
            }
            else if (!isHdModeEnabled && isScreenSupported && !IsHdModeSwitchable)
            {
                Log.InfoFormat("HD Mode settings is {0} but HD Mode will be enabled because it's supported and not switchable", hdModeSetting);
                isHdModeEnabled = true;
            }
            else
            {
                Log.InfoFormat("HD Mode settings is {0}", hdModeSetting);
            }

            IsHdModeEnabled = isHdModeEnabled;

            int width, height;
            GetActiveSizePt(root, out width, out height);
            // A value of 1 means the active width maps exactly 1.4 device pixels to each point.
            var imageScale = (double)w / width / ImagePxPerPt;

            Debug.Log(
                string.Format("[Screen Mode: {0}]", isHdModeEnabled ? "HD" : "Normal") +
                string.Format("  [Device: {0} x {1} px, aspect {2:0.00}, diagonal {3:0.#}\", {4} dpi]", 
                    w, h, (float)w / h, diagonal, dpi) +
                string.Format("  [UIRoot: manual {0} x {1} pt (aspect {2:0.00}) => active {3} x {4} pt (aspect {5:0.00})]",
                    root.manualWidth, root.manualHeight, (float)root.manualWidth / root.manualHeight, 
                    width, height, (float)width / height) + 
                string.Format("  [Image Scale: {0:0.000}]", imageScale));
        }
    }
}
