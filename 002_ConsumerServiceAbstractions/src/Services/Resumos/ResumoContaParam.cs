namespace Consumer.ServiceAbstractions.Services.Resumos
{
    /// <summary>
    /// Options of the bill receipt of one order.
    /// </summary>
    public class ResumoContaParam
    {
        /// <summary>
        /// Prints the column titles (description, unit value, total) above the items.
        /// </summary>
        public bool IncluirCabecalho { get; set; }
    }
}
