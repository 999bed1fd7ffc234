/*
 * Declares a result type for group creation that exposes the new group's ID.
 */
namespace Facebook.Unity
{
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
