/*
 * Reports a missing permission with status 401. Its only error is always a fixed resource message.
 */
namespace ComandaApp.Exception.BaseException.System;
public class UserWithoutPermissionException : ConsumerException
{
    public UserWithoutPermissionException() : base(ResourceErrorMessages.USER_WITHOUT_PERMISSION)
    {
    }

    public override int StatusCode => 401;

    public override List<string> GetErrors() => [Message];
}
