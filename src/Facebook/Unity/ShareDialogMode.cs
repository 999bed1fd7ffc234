/*
 * Lists the modes a share dialog can be opened in, with AUTOMATIC as default.
 */
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
