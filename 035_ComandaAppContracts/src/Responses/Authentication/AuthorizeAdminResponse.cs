/*
 * Carries a single flag saying whether admin authorization succeeded.
 */
namespace ComandaApp.Contracts.Responses.Authentication;

public class AuthorizeAdminResponse
{
    public bool Authorized { get; set; }
}
