namespace Consumer.Resources.App.Forms {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResumoFinanceiroRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResumoFinanceiroRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.ResumoFinanceiroRes", typeof(ResumoFinanceiroRes).Assembly);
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
        
        public static string APagar {
            get {
                return ResourceManager.GetString("APagar", resourceCulture);
            }
        }
        
        public static string Data {
            get {
                return ResourceManager.GetString("Data", resourceCulture);
            }
        }
        
        public static string DataDoCredito {
            get {
                return ResourceManager.GetString("DataDoCredito", resourceCulture);
            }
        }
        
        public static string DataDoPagamento {
            get {
                return ResourceManager.GetString("DataDoPagamento", resourceCulture);
            }
        }
        
        public static string Descricao {
            get {
                return ResourceManager.GetString("Descricao", resourceCulture);
            }
        }
        
        public static string Pago {
            get {
                return ResourceManager.GetString("Pago", resourceCulture);
            }
        }
        
        public static string Recebido {
            get {
                return ResourceManager.GetString("Recebido", resourceCulture);
            }
        }
        
        public static string SaldoPrevistoRecebidoAPagar {
            get {
                return ResourceManager.GetString("SaldoPrevistoRecebidoAPagar", resourceCulture);
            }
        }
        
        public static string SaldoRealizadoRecebidoPago {
            get {
                return ResourceManager.GetString("SaldoRealizadoRecebidoPago", resourceCulture);
            }
        }
    }
}
