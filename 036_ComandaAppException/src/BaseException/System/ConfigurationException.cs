/*
 * Reports a configuration failure with status 500 and its message as the only error.
 */
namespace ComandaApp.Exception.BaseException.System;
public class ConfigurationException(string message) : ConsumerException(message)
{
    public override int StatusCode => 500;

    public override List<string> GetErrors() => [Message];
}
