/*
 * Adds a callback ID to IResult so that a result can be matched to its request.
 */
namespace Facebook.Unity
{
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
