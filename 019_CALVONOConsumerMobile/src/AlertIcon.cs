/// <summary>
/// Font Awesome icon class strings, one for each alert level: success, information, warning and
/// danger.
/// </summary>
public static class AlertIcon
{
    public const string Success = "fa fa-check-circle";
    public const string Information = "fa fa-info-circle";
    public const string Warning = "fa fa-exclamation-triangle";
    public const string Danger = "fa fa-times-circle";
}
