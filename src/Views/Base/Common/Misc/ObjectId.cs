/*
 * Click notifier that also carries a string Id per instance.
 */
namespace Assets.Views.Base.Common.Misc
{
    public class ObjectId : OnClickNotifier
    {
        public string Id;
    }
}
