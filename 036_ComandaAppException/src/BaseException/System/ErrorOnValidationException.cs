/*
 * Reports validation failures with status 400. GetErrors returns the supplied list itself, not
 * Message.
 */
namespace ComandaApp.Exception.BaseException.System;
public class ErrorOnValidationException(List<string> messages) : ConsumerException(string.Empty)
{
    private readonly List<string> _errors = messages;

    public override int StatusCode => 400;

    public override List<string> GetErrors() => _errors;
}
