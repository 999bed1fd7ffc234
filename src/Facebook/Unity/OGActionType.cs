/*
 * Lists the Open Graph action kinds a request can carry: SEND, ASKFOR or TURN.
 */
using Facebook.Unity;

namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
