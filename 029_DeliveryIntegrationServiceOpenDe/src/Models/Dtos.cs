/*
 * Shared request and response bodies for the OpenDelivery calls, with lowercase property names
 * that are written as the JSON keys. Requests use VehicleRequest, which lists several vehicle
 * types. Responses use VehicleResponse, whose single type is read through
 * VehicleTypeEnumConverter, so either a string or an array from the server maps to one value.
 */
using DeliveryIntegration.Service.OpenDelivery.Enums;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DeliveryIntegration.Service.OpenDelivery.Models
{
    // ==== Request/Response bodies (DTOs) ====

    public class Completion
    {
        /// <summary>
        /// These dates are non-nullable, so a key that is absent from a response leaves
        /// default(DateTime) rather than null.
        /// </summary>
        public DateTime estimate { get; set; }
        public DateTime rejectAfter { get; set; }
    }

    public class ETAs
    {
        public string updateMethod { get; set; }
        public int pickupEtaInMinutes { get; set; }
        public DateTime pickupEtaDatetime { get; set; }
        public int deliveryEtaInMinutes { get; set; }
        public DateTime deliveryEtaDatetime { get; set; }
        public int returnToMerchantEtaInMinutes { get; set; }
        public DateTime returnToMerchantEtaDatetime { get; set; }
        public DateTime maxDeliveryTime { get; set; }
    }

    public class Times
    {
        public DateTime deliveryEtaDate { get; set; }
        public DateTime maxDeliveryTime { get; set; }
        public bool isDeliveryFinished { get; set; }
    }

    public class Event
    {
        public string type { get; set; }
        public DateTime datetime { get; set; }
    }

    public class Item
    {
        public string name { get; set; }
        public int quantity { get; set; }
    }

    public class LimitTimes
    {
        public int pickupLimit { get; set; }
        public int deliveryLimit { get; set; }
        public DateTime orderCreatedAt { get; set; }
    }

    public class Merchant
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Payments
    {
        public PaymentMethodEnum method { get; set; }
        public bool wirelessPos { get; set; }
        public List<OfflineMethod> offlineMethod { get; set; }
        /// <summary>
        /// The change and each offline method amount use the same Price shape of a currency string
        /// and a decimal value.
        /// </summary>
        public Price change { get; set; }
    }

    public class OfflineMethod
    {
        public PaymenOfflineMethodEnum type { get; set; }
        public Price amount { get; set; }
    }

    public class Price
    {
        public string currency { get; set; }
        public decimal value { get; set; }
    }

    public class DeliveryPrice
    {
        public Price price { get; set; }
        public string pricingList { get; set; }
        public decimal additionalPricePercentual { get; set; }
    }
    public class VehicleRequest
    {
        public List<VehicleTypeEnum> type { get; set; }
        public ContainerTypeEnum container { get; set; }
        /// <summary>
        /// Nullable so that it can be left out; the logistics API serialization drops it when null.
        /// </summary>
        public ContainerSizeEnum? containerSize { get; set; }
        public string instruction { get; set; }
    }

    public class VehicleResponse
    {
        [JsonConverter(typeof(VehicleTypeEnumConverter))]
        public VehicleTypeEnum type { get; set; }
        public ContainerTypeEnum container { get; set; }
        public ContainerSizeEnum? containerSize { get; set; }
        public string instruction { get; set; }
    }
    public class VehicleTypeEnumConverter : JsonConverter<VehicleTypeEnum>
    {
        /// <summary>
        /// Accepts a string or an array of strings and parses names case-insensitively, so
        /// "motorbike_bag" reads as MOTORBIKE_BAG; Enum.TryParse also accepts numeric strings.
        /// </summary>
        public override VehicleTypeEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var value = reader.GetString();
                if (Enum.TryParse<VehicleTypeEnum>(value, true, out var result))
                    return result;
            }
            else if (reader.TokenType == JsonTokenType.StartArray)
            {
                var list = new List<string>();
                // Consumes every token up to EndArray so the reader ends on the closing bracket,
                // skipping any entries that are not strings.
                while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                {
                    if (reader.TokenType == JsonTokenType.String)
                        list.Add(reader.GetString());
                }
                // Only the first collected string is tried; if it does not parse, later entries
                // are ignored and the default below is used.
                if (list.Count > 0 && Enum.TryParse<VehicleTypeEnum>(list[0], true, out var result))
                    return result;
            }

            // Reached for an unparseable string, an empty array, or any other token such as a
            // number.
            return VehicleTypeEnum.MOTORBIKE_BAG; // default
        }

        public override void Write(Utf8JsonWriter writer, VehicleTypeEnum value, JsonSerializerOptions options)
        {
            // Writes the member name, which Read parses back case-insensitively.
            writer.WriteStringValue(value.ToString());
        }
    }

    public class Vehicles
    {
        /// <summary>
        /// Pairs a vehicle count with the vehicle description in the simulation response.
        /// </summary>
        public int availableVehicles { get; set; }
        public VehicleRequest vehiclesAvailable { get; set; }
    }
}
