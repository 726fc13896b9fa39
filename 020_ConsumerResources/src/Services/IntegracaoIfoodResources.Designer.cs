namespace Consumer.Resources.Services {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class IntegracaoIfoodResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IntegracaoIfoodResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Services.IntegracaoIfoodResources", typeof(IntegracaoIfoodResources).Assembly);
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
        
        public static string AtualizacaoStatusAtendimentoDisponivel {
            get {
                return ResourceManager.GetString("AtualizacaoStatusAtendimentoDisponivel", resourceCulture);
            }
        }
        
        public static string AtualizacaoStatusAtendimentoIndisponivel {
            get {
                return ResourceManager.GetString("AtualizacaoStatusAtendimentoIndisponivel", resourceCulture);
            }
        }
        
        public static string CasoProblemaPersista {
            get {
                return ResourceManager.GetString("CasoProblemaPersista", resourceCulture);
            }
        }
        
        public static string ImpossivelAtualizarStatus {
            get {
                return ResourceManager.GetString("ImpossivelAtualizarStatus", resourceCulture);
            }
        }
        
        public static string VerifiqueInformacoesMerchantID {
            get {
                return ResourceManager.GetString("VerifiqueInformacoesMerchantID", resourceCulture);
            }
        }
        
        public static string VerifiqueInformacoesToken {
            get {
                return ResourceManager.GetString("VerifiqueInformacoesToken", resourceCulture);
            }
        }
    }
}
