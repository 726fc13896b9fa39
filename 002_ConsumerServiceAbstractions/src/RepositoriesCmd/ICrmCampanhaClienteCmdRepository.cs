namespace Consumer.ServiceAbstractions.RepositoriesCmd
{
    /// <summary>
    /// Links customers to CRM campaigns without creating duplicates.
    /// </summary>
    public interface ICrmCampanhaClienteCmdRepository
    {
        /// <summary>
        /// Salvar os dados de um novo cliente, caso já exista o cadastro não será realizada a ação
        /// </summary>
        /// <param name="codCampanha">Código da campanha</param>
        /// <param name="codCliente">Código do cliente cadastrado no CRM</param>
        /// <returns>Retorna nulo em caso de sucesso ou o código do cliente que tem o cadastro repetido</returns>
        int? SalvarCliente(int codCampanha, int codCliente);
    }
}
