/*
 * Declares a result type for a payment that adds a numeric error code.
 */
namespace Facebook.Unity
{
    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }
}
