/*
 * Declares a result type for sharing that exposes the ID of the post.
 */
namespace Facebook.Unity
{
    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}
