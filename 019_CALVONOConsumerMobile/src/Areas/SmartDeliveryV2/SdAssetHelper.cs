using System.IO;
using System.Web;

namespace CALVONO.Consumer.Mobile.Areas.SmartDeliveryV2
{
    public static class SdAssetHelper
    {
        /// <summary>
        /// Retorna o caminho de um asset com cache busting automático.
        /// O parâmetro ?v= é calculado com base na data de modificação do arquivo,
        /// garantindo que browsers e proxies reconheçam a alteração sem precisar
        /// atualizar manualmente a constante de versão.
        /// </summary>
        public static string SdAsset(string path)
        {
            try
            {
                var physicalPath = HttpContext.Current.Server.MapPath("~" + path);
                // A missing file does not throw here; it yields a fixed placeholder time, so the
                // version never changes.
                var lastWrite = File.GetLastWriteTimeUtc(physicalPath).Ticks;
                return $"{path}?v={lastWrite}";
            }
            catch
            {
                // No current HTTP context or an unmappable path ends up here, and the path is
                // returned with no version.
                return path;
            }
        }
    }
}
