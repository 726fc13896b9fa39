namespace ComandaApp.Contracts.Responses.Users;

/// <summary>
/// A user's long id and username.
/// </summary>
public class UsersResponse
{
    public long Id { get; set; }
    public string Username { get; set; } = string.Empty;
}
