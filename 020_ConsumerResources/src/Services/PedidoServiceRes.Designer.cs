namespace Consumer.Resources.Services {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PedidoServiceRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PedidoServiceRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Services.PedidoServiceRes", typeof(PedidoServiceRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AlteracaoEntregadorCanceladaDevidoNaoConfirmacaoUsuario {
            get {
                return ResourceManager.GetString("AlteracaoEntregadorCanceladaDevidoNaoConfirmacaoUsuario", resourceCulture);
            }
        }
        
        public static string DeliveryPedidoAtualizadoComIdentificador {
            get {
                return ResourceManager.GetString("DeliveryPedidoAtualizadoComIdentificador", resourceCulture);
            }
        }
        
        public static string DeliveryPedidoNaoLocalizado {
            get {
                return ResourceManager.GetString("DeliveryPedidoNaoLocalizado", resourceCulture);
            }
        }
        
        public static string DescontoAplicadoComSucesso {
            get {
                return ResourceManager.GetString("DescontoAplicadoComSucesso", resourceCulture);
            }
        }
        
        public static string DevolvidoAoEstoque {
            get {
                return ResourceManager.GetString("DevolvidoAoEstoque", resourceCulture);
            }
        }
        
        public static string EdicaoDeXDoPedido {
            get {
                return ResourceManager.GetString("EdicaoDeXDoPedido", resourceCulture);
            }
        }
        
        public static string EncontradoItemSemValorDefinido {
            get {
                return ResourceManager.GetString("EncontradoItemSemValorDefinido", resourceCulture);
            }
        }
        
        public static string ErroAoAtribuirIDPedido {
            get {
                return ResourceManager.GetString("ErroAoAtribuirIDPedido", resourceCulture);
            }
        }
        
        public static string ErroAoAtualizarPedido {
            get {
                return ResourceManager.GetString("ErroAoAtualizarPedido", resourceCulture);
            }
        }
        
        public static string ErroAoCalcularTotais {
            get {
                return ResourceManager.GetString("ErroAoCalcularTotais", resourceCulture);
            }
        }
        
        public static string ErroAoChecarItensDoPedido {
            get {
                return ResourceManager.GetString("ErroAoChecarItensDoPedido", resourceCulture);
            }
        }
        
        public static string ErroAoSelecionarPedidoIdentificador {
            get {
                return ResourceManager.GetString("ErroAoSelecionarPedidoIdentificador", resourceCulture);
            }
        }
        
        public static string ErroAoVerificarDisponibilidadePedido {
            get {
                return ResourceManager.GetString("ErroAoVerificarDisponibilidadePedido", resourceCulture);
            }
        }
        
        public static string ErroConsultarNotasPedido {
            get {
                return ResourceManager.GetString("ErroConsultarNotasPedido", resourceCulture);
            }
        }
        
        public static string ErroNaVerificacaoSituacaoPedido {
            get {
                return ResourceManager.GetString("ErroNaVerificacaoSituacaoPedido", resourceCulture);
            }
        }
        
        public static string ErroSalvarDocumentosPedido {
            get {
                return ResourceManager.GetString("ErroSalvarDocumentosPedido", resourceCulture);
            }
        }
        
        public static string EstoqueNaoControlado {
            get {
                return ResourceManager.GetString("EstoqueNaoControlado", resourceCulture);
            }
        }
        
        public static string ExclusaoPedido {
            get {
                return ResourceManager.GetString("ExclusaoPedido", resourceCulture);
            }
        }
        
        public static string ExclusaoXDoPedido {
            get {
                return ResourceManager.GetString("ExclusaoXDoPedido", resourceCulture);
            }
        }
        
        public static string ExistemItensComCalculoPendente {
            get {
                return ResourceManager.GetString("ExistemItensComCalculoPendente", resourceCulture);
            }
        }
        
        public static string ImpossivelAlterarStatusPedido {
            get {
                return ResourceManager.GetString("ImpossivelAlterarStatusPedido", resourceCulture);
            }
        }
        
        public static string ItemGorjetaDuplicado {
            get {
                return ResourceManager.GetString("ItemGorjetaDuplicado", resourceCulture);
            }
        }
        
        public static string ItemGratisAdicionadoComSucesso {
            get {
                return ResourceManager.GetString("ItemGratisAdicionadoComSucesso", resourceCulture);
            }
        }
        
        public static string NaoDevolvidoAoEstoque {
            get {
                return ResourceManager.GetString("NaoDevolvidoAoEstoque", resourceCulture);
            }
        }
        
        public static string NaoHaveraInclusaoFilaSincronizacao {
            get {
                return ResourceManager.GetString("NaoHaveraInclusaoFilaSincronizacao", resourceCulture);
            }
        }
        
        public static string NenhumaAtualizacaoFoiRealizada {
            get {
                return ResourceManager.GetString("NenhumaAtualizacaoFoiRealizada", resourceCulture);
            }
        }
        
        public static string PagamentoEstornadoExcluidoSucesso {
            get {
                return ResourceManager.GetString("PagamentoEstornadoExcluidoSucesso", resourceCulture);
            }
        }
        
        public static string PagamentoJaExcluido {
            get {
                return ResourceManager.GetString("PagamentoJaExcluido", resourceCulture);
            }
        }
        
        public static string PagamentoNaoLocalizado {
            get {
                return ResourceManager.GetString("PagamentoNaoLocalizado", resourceCulture);
            }
        }
        
        public static string PagamentoPertenceCaixaOutroUsuario {
            get {
                return ResourceManager.GetString("PagamentoPertenceCaixaOutroUsuario", resourceCulture);
            }
        }
        
        public static string PartesComTamanhosInconsistentes {
            get {
                return ResourceManager.GetString("PartesComTamanhosInconsistentes", resourceCulture);
            }
        }
        
        public static string PedidoAtribuidoParaEntregador {
            get {
                return ResourceManager.GetString("PedidoAtribuidoParaEntregador", resourceCulture);
            }
        }
        
        public static string PedidoComCombosSemItens {
            get {
                return ResourceManager.GetString("PedidoComCombosSemItens", resourceCulture);
            }
        }
        
        public static string PedidoComEntregadorAtualizadoPorOutroProcesso {
            get {
                return ResourceManager.GetString("PedidoComEntregadorAtualizadoPorOutroProcesso", resourceCulture);
            }
        }
        
        public static string PedidoComItemGorjetaDuplicado {
            get {
                return ResourceManager.GetString("PedidoComItemGorjetaDuplicado", resourceCulture);
            }
        }
        
        public static string PedidoComProdutosFracionadosSemItens {
            get {
                return ResourceManager.GetString("PedidoComProdutosFracionadosSemItens", resourceCulture);
            }
        }
        
        public static string PedidoComSomaTotalItensIgualZero {
            get {
                return ResourceManager.GetString("PedidoComSomaTotalItensIgualZero", resourceCulture);
            }
        }
        
        public static string PedidoComStatusAtualizadoPorOutroProcesso {
            get {
                return ResourceManager.GetString("PedidoComStatusAtualizadoPorOutroProcesso", resourceCulture);
            }
        }
        
        public static string PedidoFinalizadoComSucesso {
            get {
                return ResourceManager.GetString("PedidoFinalizadoComSucesso", resourceCulture);
            }
        }
        
        public static string PedidoJaFinalizado {
            get {
                return ResourceManager.GetString("PedidoJaFinalizado", resourceCulture);
            }
        }
        
        public static string PedidoNaoConfiguradoEntregaEndereco {
            get {
                return ResourceManager.GetString("PedidoNaoConfiguradoEntregaEndereco", resourceCulture);
            }
        }
        
        public static string PedidoNaoFinalizado {
            get {
                return ResourceManager.GetString("PedidoNaoFinalizado", resourceCulture);
            }
        }
        
        public static string PedidoNaoLocalizado {
            get {
                return ResourceManager.GetString("PedidoNaoLocalizado", resourceCulture);
            }
        }
        
        public static string PedidoNaoPossuiNotaEmitida {
            get {
                return ResourceManager.GetString("PedidoNaoPossuiNotaEmitida", resourceCulture);
            }
        }
        
        public static string PedidoNaoPossuiNotaFiscalEmitida {
            get {
                return ResourceManager.GetString("PedidoNaoPossuiNotaFiscalEmitida", resourceCulture);
            }
        }
        
        public static string PedidoNaoPossuiNotaFiscalValida {
            get {
                return ResourceManager.GetString("PedidoNaoPossuiNotaFiscalValida", resourceCulture);
            }
        }
        
        public static string PedidoPermiteEmissaoNotaFiscal {
            get {
                return ResourceManager.GetString("PedidoPermiteEmissaoNotaFiscal", resourceCulture);
            }
        }
        
        public static string PedidoPossuiNFCeEmitida {
            get {
                return ResourceManager.GetString("PedidoPossuiNFCeEmitida", resourceCulture);
            }
        }
        
        public static string PedidoPossuiNFeEmitida {
            get {
                return ResourceManager.GetString("PedidoPossuiNFeEmitida", resourceCulture);
            }
        }
        
        public static string PedidoPossuiNotaFiscalEmitida {
            get {
                return ResourceManager.GetString("PedidoPossuiNotaFiscalEmitida", resourceCulture);
            }
        }
        
        public static string PedidoPossuiNotasEmitidas {
            get {
                return ResourceManager.GetString("PedidoPossuiNotasEmitidas", resourceCulture);
            }
        }
        
        public static string PedidoTeveSeuStatusEmissaoNotaFiscalAtualizado {
            get {
                return ResourceManager.GetString("PedidoTeveSeuStatusEmissaoNotaFiscalAtualizado", resourceCulture);
            }
        }
        
        public static string PedidoXCodigoEntregadorNulo {
            get {
                return ResourceManager.GetString("PedidoXCodigoEntregadorNulo", resourceCulture);
            }
        }
        
        public static string PedidoXInfo {
            get {
                return ResourceManager.GetString("PedidoXInfo", resourceCulture);
            }
        }
        
        public static string PedidoXStatus {
            get {
                return ResourceManager.GetString("PedidoXStatus", resourceCulture);
            }
        }
        
        public static string ProdutoNaoPossuiPromocaoVinculada {
            get {
                return ResourceManager.GetString("ProdutoNaoPossuiPromocaoVinculada", resourceCulture);
            }
        }
        
        public static string PromocaoNaoAplicavelParaEsteItem {
            get {
                return ResourceManager.GetString("PromocaoNaoAplicavelParaEsteItem", resourceCulture);
            }
        }
        
        public static string RevisaoItensGorjetaRealizadaComSucesso {
            get {
                return ResourceManager.GetString("RevisaoItensGorjetaRealizadaComSucesso", resourceCulture);
            }
        }
        
        public static string SaldoInconsistenteParaResgateDoPremio {
            get {
                return ResourceManager.GetString("SaldoInconsistenteParaResgateDoPremio", resourceCulture);
            }
        }
        
        public static string StatusPedidoAtualizado {
            get {
                return ResourceManager.GetString("StatusPedidoAtualizado", resourceCulture);
            }
        }
        
        public static string StatusPedidoAtualizadoComSucesso {
            get {
                return ResourceManager.GetString("StatusPedidoAtualizadoComSucesso", resourceCulture);
            }
        }
        
        public static string TipoProdutoNaoReconhecido {
            get {
                return ResourceManager.GetString("TipoProdutoNaoReconhecido", resourceCulture);
            }
        }
        
        public static string TotalPedidoDivergeSomaValores {
            get {
                return ResourceManager.GetString("TotalPedidoDivergeSomaValores", resourceCulture);
            }
        }
        
        public static string TrocouPeloResgateDe {
            get {
                return ResourceManager.GetString("TrocouPeloResgateDe", resourceCulture);
            }
        }
        
        public static string UsuarioExcluiuPagamentoPedidoDesseCaixa {
            get {
                return ResourceManager.GetString("UsuarioExcluiuPagamentoPedidoDesseCaixa", resourceCulture);
            }
        }
        
        public static string UsuarioSemPermissaoParaEstornoExclusoPagamentos {
            get {
                return ResourceManager.GetString("UsuarioSemPermissaoParaEstornoExclusoPagamentos", resourceCulture);
            }
        }
        
        public static string ValorFinalDoCaixaFoiAtualizado {
            get {
                return ResourceManager.GetString("ValorFinalDoCaixaFoiAtualizado", resourceCulture);
            }
        }
        
        public static string ValorPagoDivergeValorPagar {
            get {
                return ResourceManager.GetString("ValorPagoDivergeValorPagar", resourceCulture);
            }
        }
        
        public static string ValoresPedidoFinalizadoNaoAlteraveis {
            get {
                return ResourceManager.GetString("ValoresPedidoFinalizadoNaoAlteraveis", resourceCulture);
            }
        }
        
        public static string ValoresPedidoNotaEmitidaNaoAlteraveis {
            get {
                return ResourceManager.GetString("ValoresPedidoNotaEmitidaNaoAlteraveis", resourceCulture);
            }
        }
        
        public static string VerificacaoRealizadaComSucesso {
            get {
                return ResourceManager.GetString("VerificacaoRealizadaComSucesso", resourceCulture);
            }
        }
        public static string ItemDefinidoComSucesso {
            get {
                return ResourceManager.GetString("ItemDefinidoComSucesso", resourceCulture);
            }
        }
        
        public static string ItensGorjetaRemovidosComSucesso {
            get {
                return ResourceManager.GetString("ItensGorjetaRemovidosComSucesso", resourceCulture);
            }
        }
        
        public static string ReaberturaPedidoCaixaFechado {
            get {
                return ResourceManager.GetString("ReaberturaPedidoCaixaFechado", resourceCulture);
            }
        }
        
        public static string ReaberturaPedidoCaixaFechadoSemIdentificacao {
            get {
                return ResourceManager.GetString("ReaberturaPedidoCaixaFechadoSemIdentificacao", resourceCulture);
            }
        }
        
    }
}
