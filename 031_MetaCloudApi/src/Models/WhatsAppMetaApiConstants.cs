/*
 * String values the Graph API expects in template fields. Button, category, component,
 * header-format and parameter-format values are upper-case and suit definitions such as
 * CreateTemplateRequest. TemplateLanguage holds a language code. TemplateStatus values are what
 * the filters in WhatsAppTemplatesResponse match against, ignoring case.
 */
namespace MetaCloud.Api.Models
{
    public static class TemplateButtonType
    {
        public const string QuickReply = "QUICK_REPLY";
        public const string Url = "URL";
        public const string PhoneNumber = "PHONE_NUMBER";
        public const string CopyCode = "COPY_CODE";
        public const string Catalog = "CATALOG";
        public const string MultiProduct = "MPM";
        public const string Flow = "FLOW";
        public const string Otp = "OTP";
    }

    public static class TemplateCategory
    {
        public const string Marketing = "MARKETING";
        public const string Utility = "UTILITY";
        public const string Authentication = "AUTHENTICATION";
    }

    public static class TemplateComponentType
    {
        public const string Header = "HEADER";
        public const string Body = "BODY";
        public const string Footer = "FOOTER";
        public const string Buttons = "BUTTONS";
        public const string Carousel = "CAROUSEL";
        public const string LimitedTimeOffer = "LIMITED_TIME_OFFER";
    }

    public static class TemplateHeaderFormat
    {
        public const string Text = "TEXT";
        public const string Image = "IMAGE";
        public const string Video = "VIDEO";
        public const string Document = "DOCUMENT";
        public const string Location = "LOCATION";
        public const string Gif = "GIF";
    }

    public static class TemplateLanguage
    {
        public const string BrazilianPortuguese = "pt_BR";
    }

    public static class TemplateParameterFormat
    {
        public const string Named = "NAMED";
        public const string Positional = "POSITIONAL";
    }

    /// <summary>
    /// Only Approved, Pending and Rejected have filter methods in WhatsAppTemplatesResponse. The
    /// other states can be compared against WhatsAppTemplate.Status directly, ignoring case as
    /// those filters do.
    /// </summary>
    public static class TemplateStatus
    {
        public const string Approved = "APPROVED";
        public const string Pending = "PENDING";
        public const string Rejected = "REJECTED";
        public const string Paused = "PAUSED";
        public const string Disabled = "DISABLED";
        public const string InAppeal = "IN_APPEAL";
    }
}
