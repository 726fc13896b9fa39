/*
 * Joins the folder PathHelper.CaminhoLogosDeliveryCustom with "{id}.jpg", so id 7 names the file
 * 7.jpg in that folder.
 */
using Consumer.Common;
using System.IO;

namespace Consumer.Services.PedidoOnline.Extensions
{
    public static class DeliveryCustomExtensions
    {
        public static string GetLogoFilePath(int id)
        {
            return Path.Combine(PathHelper.CaminhoLogosDeliveryCustom, $"{id}.jpg");
        }
    }
}
