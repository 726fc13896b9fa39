namespace MelvoLix.Commom
{
    /// <summary>
    /// Intermediary of the sale (group YB): the platform's CNPJ and the seller's id on it.
    /// </summary>
    public class NFeBlocoYBIntermediador
    {
        public string YB02_CNPJ { get; set; }
        public string YB03_idCadIntTran { get; set; }
    }
}
