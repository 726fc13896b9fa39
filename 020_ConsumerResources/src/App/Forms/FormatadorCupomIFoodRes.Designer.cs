namespace Consumer.Resources.App.Forms {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FormatadorCupomIFoodRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FormatadorCupomIFoodRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.FormatadorCupomIFoodRes", typeof(FormatadorCupomIFoodRes).Assembly);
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
        
        public static string CliBairro {
            get {
                return ResourceManager.GetString("CliBairro", resourceCulture);
            }
        }
        
        public static string CliCep {
            get {
                return ResourceManager.GetString("CliCep", resourceCulture);
            }
        }
        
        public static string CliCidade {
            get {
                return ResourceManager.GetString("CliCidade", resourceCulture);
            }
        }
        
        public static string CliComplemento {
            get {
                return ResourceManager.GetString("CliComplemento", resourceCulture);
            }
        }
        
        public static string CliEndereco {
            get {
                return ResourceManager.GetString("CliEndereco", resourceCulture);
            }
        }
        
        public static string CliNome {
            get {
                return ResourceManager.GetString("CliNome", resourceCulture);
            }
        }
        
        public static string CliRef {
            get {
                return ResourceManager.GetString("CliRef", resourceCulture);
            }
        }
        
        public static string CliTelefone {
            get {
                return ResourceManager.GetString("CliTelefone", resourceCulture);
            }
        }
        
        public static string DadosCliente {
            get {
                return ResourceManager.GetString("DadosCliente", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string EntregaAgendada {
            get {
                return ResourceManager.GetString("EntregaAgendada", resourceCulture);
            }
        }
        
        public static string FormaPagamento {
            get {
                return ResourceManager.GetString("FormaPagamento", resourceCulture);
            }
        }
        
        public static string IncluirDocumento {
            get {
                return ResourceManager.GetString("IncluirDocumento", resourceCulture);
            }
        }
        
        public static string InicioPreparo {
            get {
                return ResourceManager.GetString("InicioPreparo", resourceCulture);
            }
        }
        
        public static string ItDescricao {
            get {
                return ResourceManager.GetString("ItDescricao", resourceCulture);
            }
        }
        
        public static string ItPreco {
            get {
                return ResourceManager.GetString("ItPreco", resourceCulture);
            }
        }
        
        public static string ItQtd {
            get {
                return ResourceManager.GetString("ItQtd", resourceCulture);
            }
        }
        
        public static string ItensPedido {
            get {
                return ResourceManager.GetString("ItensPedido", resourceCulture);
            }
        }
        
        public static string Localizador {
            get {
                return ResourceManager.GetString("Localizador", resourceCulture);
            }
        }
        
        public static string Obs {
            get {
                return ResourceManager.GetString("Obs", resourceCulture);
            }
        }
        
        public static string Observacoes {
            get {
                return ResourceManager.GetString("Observacoes", resourceCulture);
            }
        }
        
        public static string Pedido {
            get {
                return ResourceManager.GetString("Pedido", resourceCulture);
            }
        }
        
        public static string PrevisaoEntrega {
            get {
                return ResourceManager.GetString("PrevisaoEntrega", resourceCulture);
            }
        }
        
        public static string PrevisaoRetirada {
            get {
                return ResourceManager.GetString("PrevisaoRetirada", resourceCulture);
            }
        }
        
        public static string Restaurante {
            get {
                return ResourceManager.GetString("Restaurante", resourceCulture);
            }
        }
        
        public static string ToSubtotal {
            get {
                return ResourceManager.GetString("ToSubtotal", resourceCulture);
            }
        }
        
        public static string ToTaxaEntrega {
            get {
                return ResourceManager.GetString("ToTaxaEntrega", resourceCulture);
            }
        }
        
        public static string ToTotal {
            get {
                return ResourceManager.GetString("ToTotal", resourceCulture);
            }
        }
        
        public static string Troco {
            get {
                return ResourceManager.GetString("Troco", resourceCulture);
            }
        }
        
        public static string Voucher {
            get {
                return ResourceManager.GetString("Voucher", resourceCulture);
            }
        }
    }
}
