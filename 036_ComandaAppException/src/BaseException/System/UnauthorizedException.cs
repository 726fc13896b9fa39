/*
 * Reports an authorization failure with status 401 and its given message as the only error.
 */
namespace ComandaApp.Exception.BaseException.System;
public class UnauthorizedException(string message) : ConsumerException(message)
{
    public override int StatusCode => 401;

    public override List<string> GetErrors() => [Message];
}
