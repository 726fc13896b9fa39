namespace ComandaApp.Domain.Enums
{
    /// <summary>
    /// PointsStamps is the zero default for campaigns left unset.
    /// </summary>
    public enum LoyaltyCampaignType
    {
        /// <summary>
        /// Pontos ou Selos
        /// </summary>
        PointsStamps = 0,

        /// <summary>
        /// Cashback 
        /// </summary>
        Cashback = 1
    }
}
