/// <summary>
/// CSS class pairs for each alert level, a level class plus its light background class, covering
/// the same four levels as AlertIcon.
/// </summary>
public static class AlertStyles
{
    public const string Success = "success bg-success-light";
    public const string Information = "info bg-info-light";
    public const string Warning = "warning bg-warning-light";
    public const string Danger = "danger bg-danger-light";
}
