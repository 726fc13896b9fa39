namespace Consumer.Resources.Mobile.Comanda {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WizardOpcaoViewModelRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WizardOpcaoViewModelRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.WizardOpcaoViewModelRes", typeof(WizardOpcaoViewModelRes).Assembly);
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
        
        public static string CodigoOpcao {
            get {
                return ResourceManager.GetString("CodigoOpcao", resourceCulture);
            }
        }
        
        public static string CodigoProdutoDetalhe {
            get {
                return ResourceManager.GetString("CodigoProdutoDetalhe", resourceCulture);
            }
        }
        
        public static string Descricao {
            get {
                return ResourceManager.GetString("Descricao", resourceCulture);
            }
        }
        
        public static string DescricaoCupom {
            get {
                return ResourceManager.GetString("DescricaoCupom", resourceCulture);
            }
        }
        
        public static string PrecoFormatado {
            get {
                return ResourceManager.GetString("PrecoFormatado", resourceCulture);
            }
        }
        
        public static string PrecoVenda {
            get {
                return ResourceManager.GetString("PrecoVenda", resourceCulture);
            }
        }
        
        public static string QtdItensMax {
            get {
                return ResourceManager.GetString("QtdItensMax", resourceCulture);
            }
        }
        
        public static string QtdItensMin {
            get {
                return ResourceManager.GetString("QtdItensMin", resourceCulture);
            }
        }
    }
}
