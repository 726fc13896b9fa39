using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MeldaNia.Provider.Models.Logistics
{
    /// <summary>
    /// Area is defined by a polygon, a set of zip code ranges, or both. Either may be null.
    /// </summary>
    public class MerchantDeliveryArea
    {
        public string Id { get; set; }
        public int ExternalId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int DeliveryTimeMinutes { get; set; }
        /// <summary>
        /// Pause bounds are independent nullable values.
        /// </summary>
        public DateTime? TemporaryPauseStart { get; set; }
        public DateTime? TemporaryPauseEnd { get; set; }
        public MerchantDeliveryAreaPolygon AreaPolygon { get; set; }
        public IEnumerable<MerchantDeliveryAreaZipCode> ZipCodes { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    /// <summary>
    /// Polygon holds coordinates as raw JSON text, which this model does not parse.
    /// </summary>
    public class MerchantDeliveryAreaPolygon
    {
        /// <summary>
        /// Id da area
        /// Geralmente quando nao traz id pode ser considerado um delete/disable de area
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Id da area
        /// </summary>
        public string AreaId { get; set; }

        /// <summary>
        /// Json do poligono com as coordenadas
        /// </summary>
        public string Polygon { get; set; }
    }

    /// <summary>
    /// Zip code range, optionally narrowed to a range of house numbers.
    /// </summary>
    public class MerchantDeliveryAreaZipCode
    {
        /// <summary>
        /// Id da delivery area
        /// Geralmente quando nao traz id pode ser considerado um delete/disable de area
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Id da area
        /// </summary>
        public string AreaId { get; set; }

        /// <summary>
        /// Id externo da area que foi criada no centro de operacoes
        /// </summary>
        public int ExternalId { get; set; }
        /// <summary>
        /// Stored as an int, so leading zeros are lost: "01310100" becomes 1310100. Compare ranges
        /// numerically, not as text.
        /// </summary>
        public int InitialZipCode { get; set; }
        /// <summary>
        /// Null leaves the range open at the top or limited to InitialZipCode, as the service
        /// decides.
        /// </summary>
        public int? LastZipCode { get; set; }

        /// <summary>
        /// Numero inicial da area, na ausencia do number, os demais campos para esses numeros sao desconsiderados
        /// </summary>
        public int? InitialNumber { get; set; }

        /// <summary>
        /// Numero final da area, caso o initialNumber esteja preenchido o field pode assumir dois valores:
        /// null/0 - caso seja deixado null/0 significa que a delivery area vale apenas para os demais imoveis para cima do initialNumber definido existindo dessa forma pares e impares
        /// maior que 0 - quando preenchido define o numero maximo da faixa do delivery area existindo dessa forma pares e impares
        /// </summary>
        public int? LastNumber { get; set; }
    }
}
