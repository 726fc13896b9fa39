/*
 * The template part of a send-message body, plus the parameters that fill it. A
 * WhatsAppTemplateRequest names a template and a language and lists WhatsAppTemplateComponent
 * items, each holding parameters built by the factories here. SendMessageAsync serializes the
 * whole tree with nulls dropped, so each factory-built parameter sends only its type and the one
 * value its factory set.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MetaCloud.Api.Models
{
    public class WhatsAppTemplateRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("language")]
        public WhatsAppTemplateLanguage Language { get; set; }

        [JsonProperty("components")]
        public List<WhatsAppTemplateComponent> Components { get; set; }
    }

    public class WhatsAppTemplateLanguage
    {
        [JsonProperty("code")]
        public string Code { get; set; }
    }

    public class WhatsAppTemplateParameter
    {
        public const string TypeText = "text";
        private const string TypeImage = "image";
        private const string TypeCouponCode = "coupon_code";

        [JsonProperty("type")]
        public string Type { get; set; } = TypeText;

        /// <summary>
        /// Sent as "parameter_name". CreateNamedText sets it, while the image and coupon factories
        /// leave it null, so it is omitted for them.
        /// </summary>
        [JsonProperty("parameter_name")]
        public string Name { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("image")]
        public WhatsAppMediaParameter Image { get; set; }

        [JsonProperty("coupon_code")]
        public string CouponCode { get; set; }

        /// <summary>
        /// Currency and DateTimeParam have no factories. Callers fill them by hand, and Type stays
        /// text unless they set it too.
        /// </summary>
        [JsonProperty("currency")]
        public WhatsAppCurrencyParameter Currency { get; set; }

        [JsonProperty("date_time")]
        public WhatsAppDateTimeParameter DateTimeParam { get; set; }

        public static WhatsAppTemplateParameter CreateNamedText(string name, string text)
        {
            return new WhatsAppTemplateParameter { Name = name, Type = TypeText, Text = text };
        }

        public static WhatsAppTemplateParameter CreateImage(string mediaId)
        {
            return new WhatsAppTemplateParameter
            {
                Type = TypeImage,
                Image = new WhatsAppMediaParameter { Id = mediaId }
            };
        }

        public static WhatsAppTemplateParameter CreateCouponCode(string couponCode)
        {
            return new WhatsAppTemplateParameter
            {
                Type = TypeCouponCode,
                CouponCode = couponCode
            };
        }
    }

    public class WhatsAppCurrencyParameter
    {
        [JsonProperty("fallback_value")]
        public string FallbackValue { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// A plain int is never null, so the null-dropping settings keep it, and an unset amount
        /// goes out as 0.
        /// </summary>
        [JsonProperty("amount_1000")]
        public int Amount1000 { get; set; }
    }

    public class WhatsAppDateTimeParameter
    {
        [JsonProperty("fallback_value")]
        public string FallbackValue { get; set; }

        /// <summary>
        /// Like Amount1000, these ints are always serialized, and any left unset is sent as 0.
        /// </summary>
        [JsonProperty("day_of_week")]
        public int DayOfWeek { get; set; }

        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("month")]
        public int Month { get; set; }

        [JsonProperty("day_of_month")]
        public int DayOfMonth { get; set; }

        [JsonProperty("hour")]
        public int Hour { get; set; }

        [JsonProperty("minute")]
        public int Minute { get; set; }

        [JsonProperty("calendar")]
        public string Calendar { get; set; }
    }
}
