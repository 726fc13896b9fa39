/*
 * Carries the app secret that keys every request signature in KeetaOrdersApi.
 */
using System.Xml.Serialization;
namespace DeliveryIntegration.Service.Keeta.Utils;

public class KeetaOnlineServiceSettings
{
    public string AppSecret { get; set; }
}
