namespace Consumer.Services
{
    public static class ConstantesPedido
    {
        /// <summary>Name given to a delivery whose customer was not informed.</summary>
        public const string NomeNaoInformado = "Não informado";
    }
}
