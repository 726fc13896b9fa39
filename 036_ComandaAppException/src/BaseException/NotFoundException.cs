/*
 * Reports a missing resource with status 404 and its message as the only error.
 */
namespace ComandaApp.Exception.BaseException;
public class NotFoundException(string message) : ConsumerException(message)
{
    public override int StatusCode => 404;

    public override List<string> GetErrors() => [Message];
}
