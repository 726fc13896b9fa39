namespace Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels
{
    /// <summary>
    /// Receipt layout settings.
    /// </summary>
    public class CupomConfig
    {
        /// <summary>
        /// Consumer/AGRUPAR_ITENS_CUPOM
        /// </summary>
        public bool AgruparItens { get; set; }

        /// <summary>
        /// tplocal/Documento
        /// 0-3 - Codigo Pedido
        /// 4 - CPF/CNPJ na 2º linha do abaixo
        /// 5 - CPF/CNPJ na 3º linha do abaixo
        /// 99 - Código do Pedido (MD-Delivery)
        /// </summary>
        public bool ExibirCnpj { get; set; }

        public string MensagemCupom1 { get; set; }
        public string MensagemCupom2 { get; set; }
        public string MesaOuComandaDescricao { get; set; }

        public bool RemoverObservacoesCupom { get; set; }
        public bool RemoverComplementosCupom { get; set; }
        public bool ImprimirCodigoProdutoCupomCozinha { get; set; }
        public bool AtivaBuscaPersonalizadaProduto { get; set; }
        public bool ExibirEnderecoCupom { get; set; }
        public bool ExibeNaoValidoComoRecibo { get; set; }

        /// <summary>
        /// Consumer/CUPOM_NAO_PAGO
        /// </summary>
        public bool ExibeNaoComprovaPagamento { get; set; }

        /// <summary>
        /// Consumer/EXIBIR_CPF_CLIENTE
        /// </summary>
        public bool ExibirCpfCliente { get; set; }

        /// <summary>
        /// Consumer/MD_DIVULGAR
        /// </summary>
        public bool DivulgarMeldania { get; set; }

        /// <summary>
        /// Consumer/MD_LINK
        /// </summary>
        public string EnderecoMeldania { get; set; }
    }
}
