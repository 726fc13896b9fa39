namespace Consumer.Resources.Mobile.Comanda.Controllers {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PedidoControllerRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PedidoControllerRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.Controllers.PedidoControllerRes", typeof(PedidoControllerRes).Assembly);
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
        
        public static string ComboAdd {
            get {
                return ResourceManager.GetString("ComboAdd", resourceCulture);
            }
        }
        
        public static string ErroAddPedido {
            get {
                return ResourceManager.GetString("ErroAddPedido", resourceCulture);
            }
        }
        
        public static string ErroEnviarPedido {
            get {
                return ResourceManager.GetString("ErroEnviarPedido", resourceCulture);
            }
        }
        
        public static string ItemNaoEncontrado {
            get {
                return ResourceManager.GetString("ItemNaoEncontrado", resourceCulture);
            }
        }
        
        public static string ItensIndisp {
            get {
                return ResourceManager.GetString("ItensIndisp", resourceCulture);
            }
        }
        
        public static string ItensJaEnviados {
            get {
                return ResourceManager.GetString("ItensJaEnviados", resourceCulture);
            }
        }
        
        public static string NaoCombo {
            get {
                return ResourceManager.GetString("NaoCombo", resourceCulture);
            }
        }
        
        public static string OutrosQr {
            get {
                return ResourceManager.GetString("OutrosQr", resourceCulture);
            }
        }
        
        public static string ParteDiferente {
            get {
                return ResourceManager.GetString("ParteDiferente", resourceCulture);
            }
        }
        
        public static string PedidoEnviado {
            get {
                return ResourceManager.GetString("PedidoEnviado", resourceCulture);
            }
        }
        
        public static string Principal {
            get {
                return ResourceManager.GetString("Principal", resourceCulture);
            }
        }
        
        public static string QtdePartesMax {
            get {
                return ResourceManager.GetString("QtdePartesMax", resourceCulture);
            }
        }
        
        public static string SelecioneTamanho {
            get {
                return ResourceManager.GetString("SelecioneTamanho", resourceCulture);
            }
        }
    }
}
