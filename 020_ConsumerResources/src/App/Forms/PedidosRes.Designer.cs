namespace Consumer.Resources.App.Forms {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PedidosRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PedidosRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.PedidosRes", typeof(PedidosRes).Assembly);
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
        
        public static string AltereOPedidoParaAbertoEmPreparoOuPronto {
            get {
                return ResourceManager.GetString("AltereOPedidoParaAbertoEmPreparoOuPronto", resourceCulture);
            }
        }
        
        public static string NaoEPossivelAlterarPedidoStatusFinalizadoEntregue {
            get {
                return ResourceManager.GetString("NaoEPossivelAlterarPedidoStatusFinalizadoEntregue", resourceCulture);
            }
        }
        
        public static string NaoEPossivelAlterarPoisStatusAlteradoSaiuPara {
            get {
                return ResourceManager.GetString("NaoEPossivelAlterarPoisStatusAlteradoSaiuPara", resourceCulture);
            }
        }
        
        public static string NaoEPossivelRealizarAcaoComPedInexistente {
            get {
                return ResourceManager.GetString("NaoEPossivelRealizarAcaoComPedInexistente", resourceCulture);
            }
        }
        
        public static string NaoEPossivelRealizarAlteracoesNestePedido {
            get {
                return ResourceManager.GetString("NaoEPossivelRealizarAlteracoesNestePedido", resourceCulture);
            }
        }
        
        public static string NaoEPossivelRealizarAlteracoesPedidoJaFoiFinalizado {
            get {
                return ResourceManager.GetString("NaoEPossivelRealizarAlteracoesPedidoJaFoiFinalizado", resourceCulture);
            }
        }
        
        public static string NoaEPossivelRealizarAlteracoesNoTipo {
            get {
                return ResourceManager.GetString("NoaEPossivelRealizarAlteracoesNoTipo", resourceCulture);
            }
        }
        
        public static string NãoEPossivelRealizarAlteracoesPedidoExcluido {
            get {
                return ResourceManager.GetString("NãoEPossivelRealizarAlteracoesPedidoExcluido", resourceCulture);
            }
        }
    }
}
