namespace Consumer.Resources.Mobile.Comanda {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ProdutoPartialViewModelRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProdutoPartialViewModelRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.ProdutoPartialViewModelRes", typeof(ProdutoPartialViewModelRes).Assembly);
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
        
        public static string CodigoCategoria {
            get {
                return ResourceManager.GetString("CodigoCategoria", resourceCulture);
            }
        }
        
        public static string CodigoProduto {
            get {
                return ResourceManager.GetString("CodigoProduto", resourceCulture);
            }
        }
        
        public static string DescricaoProduto {
            get {
                return ResourceManager.GetString("DescricaoProduto", resourceCulture);
            }
        }
        
        public static string EstoqueControlado {
            get {
                return ResourceManager.GetString("EstoqueControlado", resourceCulture);
            }
        }
        
        public static string HasWizard {
            get {
                return ResourceManager.GetString("HasWizard", resourceCulture);
            }
        }
        
        public static string Indisponivel {
            get {
                return ResourceManager.GetString("Indisponivel", resourceCulture);
            }
        }
        
        public static string IsCombo {
            get {
                return ResourceManager.GetString("IsCombo", resourceCulture);
            }
        }
        
        public static string NomeCategoria {
            get {
                return ResourceManager.GetString("NomeCategoria", resourceCulture);
            }
        }
        
        public static string NomeProduto {
            get {
                return ResourceManager.GetString("NomeProduto", resourceCulture);
            }
        }
        
        public static string Personalizavel {
            get {
                return ResourceManager.GetString("Personalizavel", resourceCulture);
            }
        }
        
        public static string PorKgOuLt {
            get {
                return ResourceManager.GetString("PorKgOuLt", resourceCulture);
            }
        }
        
        public static string PrecoCusto {
            get {
                return ResourceManager.GetString("PrecoCusto", resourceCulture);
            }
        }
        
        public static string PrecoVenda {
            get {
                return ResourceManager.GetString("PrecoVenda", resourceCulture);
            }
        }
        
        public static string PrecoVendaFormatado {
            get {
                return ResourceManager.GetString("PrecoVendaFormatado", resourceCulture);
            }
        }
        
        public static string QtdEstoque {
            get {
                return ResourceManager.GetString("QtdEstoque", resourceCulture);
            }
        }
        
        public static string UnidadeComercializacao {
            get {
                return ResourceManager.GetString("UnidadeComercializacao", resourceCulture);
            }
        }
    }
}
