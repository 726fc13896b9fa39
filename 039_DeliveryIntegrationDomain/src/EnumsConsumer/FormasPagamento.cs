namespace DeliveryIntegration.Domain.EnumsConsumer
{
    /// <summary>
    /// Formas de pagamento do Consumer (código da tabela FORMASPAGAMENTO) como o hub as conhece.
    /// </summary>
    public enum FormasPagamento : short
    {
        Dinheiro = 1,
        Credito = 3,
        Debito = 4,
        VoucherPaoAlimentacao = 10,
        TicketRefeicao = 11,
        Online = 14,
        Pix = 18,
        CreditoViaPOS = 30,
        DebitoViaPOS = 31,
        CreditoNaEntrega = 32,
        DebitoNaEntrega = 33,
        ReceberNoSistemaDoRestaurante = 34,
        Credito99food = 35,
        Pago = 36,
        VoucherPeloRestaurante = 37,
        PontosPeloRestaureante = 38,
        Voucher = 39,
        Ticket = 40,
        VouchervrTradicional = 41,
        VRCaju = 42,
        Desconhecido = 98,
        Outros = 99,
    }

    /// <summary>
    /// Do que se trata um código externo (ExternalCode) enviado ao cardápio das plataformas.
    /// </summary>
    public enum ExternalCodeTipoEnum
    {
        ProdutoDetalhe = 0,
        Produto = 1,
        ProdutoAgrupador = 2,
        Wizard = 3,
        WizardOpcao = 4,
    }
}
