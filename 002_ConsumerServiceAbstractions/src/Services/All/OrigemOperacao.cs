/*
 * Defines operation origin codes with aliases, an internal origin-and-station pair, and an
 * operation-type enum.
 */
namespace Consumer.ServiceAbstractions.Services.All
{
    /// <summary>
    /// No member is 0, so default(OrigemOperacao) has no name.
    /// </summary>
    public enum OrigemOperacao
    {
        Desktop = 1,
        ComandaMobile = 2,
        Agent = 3,
        SmartDelivery = 4,
        Usuario = Desktop,
        // Other names the callers use for the same stored values.
        Mobile = ComandaMobile,
        ConsumerApp = ComandaMobile,
    }
    internal interface IOrigemInfo
    {
        OrigemOperacao OrigemOperacao { get; set; }
        string NomeEstacao { get; set; }
    }
}

namespace Consumer.ServiceAbstractions.Services
{
    public enum TiposOperacao
    {
        Automatica,
        Manual,
        Local = Manual,
        /// <summary>
        /// Normal follows Local, which is 1, so Normal is 2.
        /// </summary>
        Normal
    }
}
