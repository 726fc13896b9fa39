namespace Consumer.Resources.Mobile.Comanda {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WizardPerguntaViewModelRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WizardPerguntaViewModelRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.WizardPerguntaViewModelRes", typeof(WizardPerguntaViewModelRes).Assembly);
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
        
        public static string CodigoPergunta {
            get {
                return ResourceManager.GetString("CodigoPergunta", resourceCulture);
            }
        }
        
        public static string ColorHex {
            get {
                return ResourceManager.GetString("ColorHex", resourceCulture);
            }
        }
        
        public static string Descricao {
            get {
                return ResourceManager.GetString("Descricao", resourceCulture);
            }
        }
        
        public static string Instrucao {
            get {
                return ResourceManager.GetString("Instrucao", resourceCulture);
            }
        }
        
        public static string Opcoes {
            get {
                return ResourceManager.GetString("Opcoes", resourceCulture);
            }
        }
        
        public static string OpcoesEscolhidas {
            get {
                return ResourceManager.GetString("OpcoesEscolhidas", resourceCulture);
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
        
        public static string QtdRespostaMax {
            get {
                return ResourceManager.GetString("QtdRespostaMax", resourceCulture);
            }
        }
        
        public static string QtdRespostaMin {
            get {
                return ResourceManager.GetString("QtdRespostaMin", resourceCulture);
            }
        }
        
        public static string TipoResposta {
            get {
                return ResourceManager.GetString("TipoResposta", resourceCulture);
            }
        }
    }
}
