namespace Consumer.Resources.Mobile.Comanda.Controllers {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CaixaControllerRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CaixaControllerRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Mobile.Comanda.Controllers.CaixaControllerRes", typeof(CaixaControllerRes).Assembly);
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
        
        public static string AberturaObservacaoPadrao {
            get {
                return ResourceManager.GetString("AberturaObservacaoPadrao", resourceCulture);
            }
        }
        
        public static string CaixaAbertoComSucesso {
            get {
                return ResourceManager.GetString("CaixaAbertoComSucesso", resourceCulture);
            }
        }
        
        public static string CaixaFechadoComSucesso {
            get {
                return ResourceManager.GetString("CaixaFechadoComSucesso", resourceCulture);
            }
        }
        
        public static string CaixaNaoEncontrado {
            get {
                return ResourceManager.GetString("CaixaNaoEncontrado", resourceCulture);
            }
        }
        
        public static string CredenciaisAdminInvalidas {
            get {
                return ResourceManager.GetString("CredenciaisAdminInvalidas", resourceCulture);
            }
        }
        
        public static string ErroAoAbrirCaixa {
            get {
                return ResourceManager.GetString("ErroAoAbrirCaixa", resourceCulture);
            }
        }
        
        public static string ErroAoFecharCaixa {
            get {
                return ResourceManager.GetString("ErroAoFecharCaixa", resourceCulture);
            }
        }
        
        public static string SaldoDivergenteRequerAutorizacao {
            get {
                return ResourceManager.GetString("SaldoDivergenteRequerAutorizacao", resourceCulture);
            }
        }
        
        public static string SaldoInformadoObrigatorio {
            get {
                return ResourceManager.GetString("SaldoInformadoObrigatorio", resourceCulture);
            }
        }
        
        public static string SaldoInicialInvalido {
            get {
                return ResourceManager.GetString("SaldoInicialInvalido", resourceCulture);
            }
        }
        
        public static string SemPermissaoCaixa {
            get {
                return ResourceManager.GetString("SemPermissaoCaixa", resourceCulture);
            }
        }
        
        public static string UsuarioNaoEhAdministrador {
            get {
                return ResourceManager.GetString("UsuarioNaoEhAdministrador", resourceCulture);
            }
        }
    }
}
