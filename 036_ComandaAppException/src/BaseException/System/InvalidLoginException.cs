/*
 * Reports failed login credentials with status 401. Its only error is always a fixed resource
 * message.
 */
namespace ComandaApp.Exception.BaseException.System;
public class InvalidLoginException : ConsumerException
{
    public InvalidLoginException() : base(ResourceErrorMessages.USERNAME_OR_PASSWORD_INVALID)
    {
    }

    public override int StatusCode => 401;

    public override List<string> GetErrors() => [Message];
}
