/*
 * Generic response that carries a typed Value alongside a Message string.
 */
namespace Consumer.Abstractions.Operations
{
    public interface IResponseInfo<T>
    {
        T Value { get; set; }
        string Message { get; set; }
    }
}
