/*
 * Names the order items whose consumption forms are to be reprinted, with optional admin
 * credentials for authorization.
 */
namespace ComandaApp.Contracts.Requests.Print;

public class ReprintConsumptionFormsRequest
{
    public List<int> OrderItemIds { get; set; } = new();
    public int PrintWidth { get; set; } = 48;
    public string? AdminUsername { get; set; }
    public string? AdminPassword { get; set; }
}
