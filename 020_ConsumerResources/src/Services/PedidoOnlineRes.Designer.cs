namespace Consumer.Resources.Services {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PedidoOnlineRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PedidoOnlineRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Services.PedidoOnlineRes", typeof(PedidoOnlineRes).Assembly);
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
        
        public static string EventosPedidosAdicionadosIntegrados {
            get {
                return ResourceManager.GetString("EventosPedidosAdicionadosIntegrados", resourceCulture);
            }
        }
        
        public static string ExclusaoPedidoNaoIntegradoOnLine {
            get {
                return ResourceManager.GetString("ExclusaoPedidoNaoIntegradoOnLine", resourceCulture);
            }
        }
        
        public static string FormasPagamentoOuBandeirasNaoEncontradas {
            get {
                return ResourceManager.GetString("FormasPagamentoOuBandeirasNaoEncontradas", resourceCulture);
            }
        }
        
        public static string ImpossivelConfirmarPedidoMeldaNiaOnLine {
            get {
                return ResourceManager.GetString("ImpossivelConfirmarPedidoMeldaNiaOnLine", resourceCulture);
            }
        }
        
        public static string ImpossivelConfirmarStatusDoPedido {
            get {
                return ResourceManager.GetString("ImpossivelConfirmarStatusDoPedido", resourceCulture);
            }
        }
        
        public static string ImpossivelEnviarMudancaStatus {
            get {
                return ResourceManager.GetString("ImpossivelEnviarMudancaStatus", resourceCulture);
            }
        }
        
        public static string ImpossivelIntegrarItensAutomaticamente {
            get {
                return ResourceManager.GetString("ImpossivelIntegrarItensAutomaticamente", resourceCulture);
            }
        }
        
        public static string ImpossivelIntegrarPagamentosAutomaticamente {
            get {
                return ResourceManager.GetString("ImpossivelIntegrarPagamentosAutomaticamente", resourceCulture);
            }
        }
        
        public static string ImpossivelLancarPedidoAutomaticamente {
            get {
                return ResourceManager.GetString("ImpossivelLancarPedidoAutomaticamente", resourceCulture);
            }
        }
        
        public static string ImpossivelRealizarOperacaoRemotamente {
            get {
                return ResourceManager.GetString("ImpossivelRealizarOperacaoRemotamente", resourceCulture);
            }
        }
        
        public static string ImpossivelValidarStatusPedido {
            get {
                return ResourceManager.GetString("ImpossivelValidarStatusPedido", resourceCulture);
            }
        }
        
        public static string ItensCupomDesconto {
            get {
                return ResourceManager.GetString("ItensCupomDesconto", resourceCulture);
            }
        }
        
        public static string ItensInvalidosNaoForamAdicionados {
            get {
                return ResourceManager.GetString("ItensInvalidosNaoForamAdicionados", resourceCulture);
            }
        }
        
        public static string ItensInvalidosNaoForamAdicionadosAutomaticamente {
            get {
                return ResourceManager.GetString("ItensInvalidosNaoForamAdicionadosAutomaticamente", resourceCulture);
            }
        }
        
        public static string ItensSemEstoqueNaoForamAdicionados {
            get {
                return ResourceManager.GetString("ItensSemEstoqueNaoForamAdicionados", resourceCulture);
            }
        }
        
        public static string ItensSemEstoqueNaoForamAdicionadosAutomaticamente {
            get {
                return ResourceManager.GetString("ItensSemEstoqueNaoForamAdicionadosAutomaticamente", resourceCulture);
            }
        }
        
        public static string ItensSubTotal {
            get {
                return ResourceManager.GetString("ItensSubTotal", resourceCulture);
            }
        }
        
        public static string ItensTaxaEntrega {
            get {
                return ResourceManager.GetString("ItensTaxaEntrega", resourceCulture);
            }
        }
        
        public static string ItensTotal {
            get {
                return ResourceManager.GetString("ItensTotal", resourceCulture);
            }
        }
        
        public static string MudancaStatusPedidoFoiEnviada {
            get {
                return ResourceManager.GetString("MudancaStatusPedidoFoiEnviada", resourceCulture);
            }
        }
        
        public static string PagLancAut {
            get {
                return ResourceManager.GetString("PagLancAut", resourceCulture);
            }
        }
        
        public static string PagLevarMaquina {
            get {
                return ResourceManager.GetString("PagLevarMaquina", resourceCulture);
            }
        }
        
        public static string PagPagoOnline {
            get {
                return ResourceManager.GetString("PagPagoOnline", resourceCulture);
            }
        }
        
        public static string PedidoJaAtendido {
            get {
                return ResourceManager.GetString("PedidoJaAtendido", resourceCulture);
            }
        }
        
        public static string PedidoJaAtendidoImpossivelRecusar {
            get {
                return ResourceManager.GetString("PedidoJaAtendidoImpossivelRecusar", resourceCulture);
            }
        }
        
        public static string PedidoJaCancelado {
            get {
                return ResourceManager.GetString("PedidoJaCancelado", resourceCulture);
            }
        }
        
        public static string PedidoJaFoiAtendido {
            get {
                return ResourceManager.GetString("PedidoJaFoiAtendido", resourceCulture);
            }
        }
        
        public static string PedidoRecusado {
            get {
                return ResourceManager.GetString("PedidoRecusado", resourceCulture);
            }
        }
        
        public static string PedidoSelecionadoFoiCancelado {
            get {
                return ResourceManager.GetString("PedidoSelecionadoFoiCancelado", resourceCulture);
            }
        }
        
        public static string PedidoSelecionadoJaAtendido {
            get {
                return ResourceManager.GetString("PedidoSelecionadoJaAtendido", resourceCulture);
            }
        }
        
        public static string PedidoSeraRemovidoDaFilaDeAtendimento {
            get {
                return ResourceManager.GetString("PedidoSeraRemovidoDaFilaDeAtendimento", resourceCulture);
            }
        }
        
        public static string StatusDoPedidoNaoPermiteAtendimento {
            get {
                return ResourceManager.GetString("StatusDoPedidoNaoPermiteAtendimento", resourceCulture);
            }
        }
        
        public static string StatusPedidoNaoGerouNenhumaAcaoNotificacao {
            get {
                return ResourceManager.GetString("StatusPedidoNaoGerouNenhumaAcaoNotificacao", resourceCulture);
            }
        }
        
        public static string XPedidosAdicionados {
            get {
                return ResourceManager.GetString("XPedidosAdicionados", resourceCulture);
            }
        }
    }
}
