namespace Consumer.Resources.Mobile.Comanda.Controllers {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class HomeControllerRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HomeControllerRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.Controllers.HomeControllerRes", typeof(HomeControllerRes).Assembly);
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
        
        public static string AbrirSeuCaixa {
            get {
                return ResourceManager.GetString("AbrirSeuCaixa", resourceCulture);
            }
        }
        
        public static string ErroLocalizarOPedido {
            get {
                return ResourceManager.GetString("ErroLocalizarOPedido", resourceCulture);
            }
        }
        
        public static string InformeChavePIX {
            get {
                return ResourceManager.GetString("InformeChavePIX", resourceCulture);
            }
        }
        
        public static string InformeIdentificacaoPIX {
            get {
                return ResourceManager.GetString("InformeIdentificacaoPIX", resourceCulture);
            }
        }
        
        public static string InformeNumeroAutorizacaoCartao {
            get {
                return ResourceManager.GetString("InformeNumeroAutorizacaoCartao", resourceCulture);
            }
        }
        
        public static string PagamentoEstornado {
            get {
                return ResourceManager.GetString("PagamentoEstornado", resourceCulture);
            }
        }
        
        public static string SelecioneOperadora {
            get {
                return ResourceManager.GetString("SelecioneOperadora", resourceCulture);
            }
        }
        
        public static string SelecionePOS {
            get {
                return ResourceManager.GetString("SelecionePOS", resourceCulture);
            }
        }
        
        public static string ValorExcede {
            get {
                return ResourceManager.GetString("ValorExcede", resourceCulture);
            }
        }
        
        public static string ValorMaiorZero {
            get {
                return ResourceManager.GetString("ValorMaiorZero", resourceCulture);
            }
        }
        
        public static string ValorRestante {
            get {
                return ResourceManager.GetString("ValorRestante", resourceCulture);
            }
        }
    }
}
