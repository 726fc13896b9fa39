/// <summary>
/// One alert shown by the layout, kept in TempData["TempDataAlerts"] by BaseController; style and
/// icon take the strings of AlertStyles and AlertIcon.
/// </summary>
public class Alert
{
    public string AlertStyle { get; set; }
    public string AlertIcon { get; set; }
    public string Message { get; set; }
    public bool Dismissable { get; set; }
    public int Timeout { get; set; }
}
