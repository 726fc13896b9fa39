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
    public class BackupRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BackupRes() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.BackupRes", typeof(BackupRes).Assembly);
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
        
        public static string BackupRealizadoSucesso {
            get {
                return ResourceManager.GetString("BackupRealizadoSucesso", resourceCulture);
            }
        }
        
        public static string BackupRestauradoSucesso {
            get {
                return ResourceManager.GetString("BackupRestauradoSucesso", resourceCulture);
            }
        }
        
        public static string ErroRestauracaoBackup {
            get {
                return ResourceManager.GetString("ErroRestauracaoBackup", resourceCulture);
            }
        }
        
        public static string ErroRestauracaoCorrompido {
            get {
                return ResourceManager.GetString("ErroRestauracaoCorrompido", resourceCulture);
            }
        }
        
        public static string FotoProduto {
            get {
                return ResourceManager.GetString("FotoProduto", resourceCulture);
            }
        }
        
        public static string FotosNaoLocalizada {
            get {
                return ResourceManager.GetString("FotosNaoLocalizada", resourceCulture);
            }
        }
        
        public static string FotosRestauradasSucesso {
            get {
                return ResourceManager.GetString("FotosRestauradasSucesso", resourceCulture);
            }
        }
        
        public static string PastaFotosNaoEncontrada {
            get {
                return ResourceManager.GetString("PastaFotosNaoEncontrada", resourceCulture);
            }
        }
        
        public static string PastaFotosNaoEncontrada1 {
            get {
                return ResourceManager.GetString("PastaFotosNaoEncontrada1", resourceCulture);
            }
        }
        
        public static string PastaNaoEncontrada {
            get {
                return ResourceManager.GetString("PastaNaoEncontrada", resourceCulture);
            }
        }
        
        public static string PastaNaoEncontrada1 {
            get {
                return ResourceManager.GetString("PastaNaoEncontrada1", resourceCulture);
            }
        }
        
        public static string ZIPGeradoSucesso {
            get {
                return ResourceManager.GetString("ZIPGeradoSucesso", resourceCulture);
            }
        }
    }
}
