/*
 * Reports a client error with status 400 and its message as the only error.
 */
namespace ComandaApp.Exception.BaseException;
public class BadRequestException(string message) : ConsumerException(message)
{
    public override int StatusCode => 400;

    public override List<string> GetErrors() => [Message];
}
