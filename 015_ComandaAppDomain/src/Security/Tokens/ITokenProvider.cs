/*
 * Supplies the current request's token as a string.
 */
namespace ComandaApp.Domain.Security.Tokens;

public interface ITokenProvider
{
    string TokenOnRequest();
}
