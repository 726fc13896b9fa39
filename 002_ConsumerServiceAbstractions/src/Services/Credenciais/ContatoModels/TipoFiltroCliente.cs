namespace Consumer.ServiceAbstractions.Services.Credenciais.ContatoModels
{
    /// <summary>
    /// Field used to filter the customer list. BuscaPadrao is the default search.
    /// </summary>
    public enum TipoFiltroCliente
    {
        BuscaPadrao,
        Nome,
        Endereco,
        Telefone,
        CnpjOuCpf,
        Email,

        // Other names the callers use for the same filters.
        TodosOsCampos = BuscaPadrao,
        EnderecoBairro = Endereco,
        CpfCnpj = CnpjOuCpf
    }
}
