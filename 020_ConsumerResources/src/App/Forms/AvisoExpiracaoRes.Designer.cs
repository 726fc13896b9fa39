namespace Consumer.Resources.App.Forms {
    using System;
    
    /// <summary>
    ///   Uma classe de recurso fortemente tipado, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Esta classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class AvisoExpiracaoRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AvisoExpiracaoRes() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.AvisoExpiracaoRes", typeof(AvisoExpiracaoRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipado.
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
        
        public static string AvisoCliqueEm {
            get {
                return ResourceManager.GetString("AvisoCliqueEm", resourceCulture);
            }
        }
        
        public static string AvisoDiasPeriodoGratuito {
            get {
                return ResourceManager.GetString("AvisoDiasPeriodoGratuito", resourceCulture);
            }
        }
        
        public static string AvisoFalta1Dia {
            get {
                return ResourceManager.GetString("AvisoFalta1Dia", resourceCulture);
            }
        }
        
        public static string AvisoFaltamXDias {
            get {
                return ResourceManager.GetString("AvisoFaltamXDias", resourceCulture);
            }
        }
        
        public static string AvisoFechar {
            get {
                return ResourceManager.GetString("AvisoFechar", resourceCulture);
            }
        }
        
        public static string AvisoObterNovaAssinatura {
            get {
                return ResourceManager.GetString("AvisoObterNovaAssinatura", resourceCulture);
            }
        }
        
        public static string AvisoParaVencerAssinatura {
            get {
                return ResourceManager.GetString("AvisoParaVencerAssinatura", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaMensagem {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaMensagem", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaOrientacoes {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaOrientacoes", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaRodape {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaRodape", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaSubtitulo {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaSubtitulo", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaTitulo {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaTitulo", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaTituloJanela {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaTituloJanela", resourceCulture);
            }
        }
        
        public static string AvisoRecorrenciaVerificarPagamento {
            get {
                return ResourceManager.GetString("AvisoRecorrenciaVerificarPagamento", resourceCulture);
            }
        }
        
        public static string AvisoRenovarMinhaAssinatura {
            get {
                return ResourceManager.GetString("AvisoRenovarMinhaAssinatura", resourceCulture);
            }
        }
        
        public static string LicencaGratis {
            get {
                return ResourceManager.GetString("LicencaGratis", resourceCulture);
            }
        }
        
        public static string LicencaPremium {
            get {
                return ResourceManager.GetString("LicencaPremium", resourceCulture);
            }
        }
    }
}
