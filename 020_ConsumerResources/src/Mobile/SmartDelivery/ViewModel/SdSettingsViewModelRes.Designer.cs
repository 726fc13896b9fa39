namespace Consumer.Resources.Mobile.SmartDelivery.ViewModel {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SdSettingsViewModelRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SdSettingsViewModelRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.SmartDelivery.ViewModel.SdSettingsViewModelRes", typeof(SdSettingsViewModelRes).Assembly);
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
        
        public static string Ativo {
            get {
                return ResourceManager.GetString("Ativo", resourceCulture);
            }
        }
        
        public static string AutoAgrupamentoAposSelecionar {
            get {
                return ResourceManager.GetString("AutoAgrupamentoAposSelecionar", resourceCulture);
            }
        }
        
        public static string AutoAgrupamentoAposSelecionarErro {
            get {
                return ResourceManager.GetString("AutoAgrupamentoAposSelecionarErro", resourceCulture);
            }
        }
        
        public static string AutoAgrupamentoAtivo {
            get {
                return ResourceManager.GetString("AutoAgrupamentoAtivo", resourceCulture);
            }
        }
        
        public static string GrupoDistanciaMaximaEmMetros {
            get {
                return ResourceManager.GetString("GrupoDistanciaMaximaEmMetros", resourceCulture);
            }
        }
        
        public static string GrupoDistanciaMaximaEmMetrosErro {
            get {
                return ResourceManager.GetString("GrupoDistanciaMaximaEmMetrosErro", resourceCulture);
            }
        }
        
        public static string GrupoDistanciaUnificarEmMetros {
            get {
                return ResourceManager.GetString("GrupoDistanciaUnificarEmMetros", resourceCulture);
            }
        }
        
        public static string GrupoDistanciaUnificarEmMetrosErro {
            get {
                return ResourceManager.GetString("GrupoDistanciaUnificarEmMetrosErro", resourceCulture);
            }
        }
        
        public static string GrupoQtdPedidosPadrao {
            get {
                return ResourceManager.GetString("GrupoQtdPedidosPadrao", resourceCulture);
            }
        }
        
        public static string GrupoQtdPedidosPadraoErro {
            get {
                return ResourceManager.GetString("GrupoQtdPedidosPadraoErro", resourceCulture);
            }
        }
        
        public static string GrupoSugerirPor {
            get {
                return ResourceManager.GetString("GrupoSugerirPor", resourceCulture);
            }
        }
        
        public static string PinSize {
            get {
                return ResourceManager.GetString("PinSize", resourceCulture);
            }
        }
        
        public static string PontoCentral {
            get {
                return ResourceManager.GetString("PontoCentral", resourceCulture);
            }
        }
        
        public static string TempoAtualizacaoEmSegundos {
            get {
                return ResourceManager.GetString("TempoAtualizacaoEmSegundos", resourceCulture);
            }
        }
        
        public static string TempoAtualizacaoEmSegundosErro {
            get {
                return ResourceManager.GetString("TempoAtualizacaoEmSegundosErro", resourceCulture);
            }
        }
        
        public static string TempoLimiteEmMinutos {
            get {
                return ResourceManager.GetString("TempoLimiteEmMinutos", resourceCulture);
            }
        }
        
        public static string TempoLimiteEmMinutosErro {
            get {
                return ResourceManager.GetString("TempoLimiteEmMinutosErro", resourceCulture);
            }
        }
    }
}
