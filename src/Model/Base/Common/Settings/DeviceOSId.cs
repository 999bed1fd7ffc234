/*
 * Device platform ids, each tagged with a StringValue name; the values skip 4, so Amazon is 5.
 */
using Assets.Code.Utils;

namespace Assets.Model.Base.Common.Settings
{
    public enum DeviceOSId
    {
        [StringValue("None")]
        None = 0,
        [StringValue("iOS")]
        iOs = 1,
        [StringValue("Android")]
        Android = 2,
        [StringValue("Web")]
        Web = 3,
        [StringValue("Amazon")]
        Amazon = 5
    }
}
