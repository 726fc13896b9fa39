namespace Consumer.Resources.Services {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ManutencaoBDServiceRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ManutencaoBDServiceRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.Services.ManutencaoBDServiceRes", typeof(ManutencaoBDServiceRes).Assembly);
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
        
        public static string ArquivoEstaSincronizado {
            get {
                return ResourceManager.GetString("ArquivoEstaSincronizado", resourceCulture);
            }
        }
        
        public static string BackupNaoSincronizado {
            get {
                return ResourceManager.GetString("BackupNaoSincronizado", resourceCulture);
            }
        }
        
        public static string ConfiguracoesBackupAtualizadasComSucesso {
            get {
                return ResourceManager.GetString("ConfiguracoesBackupAtualizadasComSucesso", resourceCulture);
            }
        }
        
        public static string DataUltimoBackupSucessoNula {
            get {
                return ResourceManager.GetString("DataUltimoBackupSucessoNula", resourceCulture);
            }
        }
        
        public static string ErroAoSalvarDadosSincronizacaoBackup {
            get {
                return ResourceManager.GetString("ErroAoSalvarDadosSincronizacaoBackup", resourceCulture);
            }
        }
        
        public static string ErroExcluirHistorico {
            get {
                return ResourceManager.GetString("ErroExcluirHistorico", resourceCulture);
            }
        }
        
        public static string ErroManipulacaoArquivos {
            get {
                return ResourceManager.GetString("ErroManipulacaoArquivos", resourceCulture);
            }
        }
        
        public static string ErroRemoverRegistrosHistorico {
            get {
                return ResourceManager.GetString("ErroRemoverRegistrosHistorico", resourceCulture);
            }
        }
        
        public static string ExistemProblemasNaExecucaoBackup {
            get {
                return ResourceManager.GetString("ExistemProblemasNaExecucaoBackup", resourceCulture);
            }
        }
        
        public static string MsgDataHoraUltimoBackup {
            get {
                return ResourceManager.GetString("MsgDataHoraUltimoBackup", resourceCulture);
            }
        }
        
        public static string MsgNenhumaSincronizacao {
            get {
                return ResourceManager.GetString("MsgNenhumaSincronizacao", resourceCulture);
            }
        }
        
        public static string MsgResultadoUltimaTentativa {
            get {
                return ResourceManager.GetString("MsgResultadoUltimaTentativa", resourceCulture);
            }
        }
        
        public static string MsgSincronizacoes {
            get {
                return ResourceManager.GetString("MsgSincronizacoes", resourceCulture);
            }
        }
        
        public static string MsgUltimaMensagemRetorno {
            get {
                return ResourceManager.GetString("MsgUltimaMensagemRetorno", resourceCulture);
            }
        }
        
        public static string MsgUltimoArquivoSincronizado {
            get {
                return ResourceManager.GetString("MsgUltimoArquivoSincronizado", resourceCulture);
            }
        }
        
        public static string MsgUltimoBackupRealizado {
            get {
                return ResourceManager.GetString("MsgUltimoBackupRealizado", resourceCulture);
            }
        }
        
        public static string NaoExisteRegistroUltimaTentativaBackup {
            get {
                return ResourceManager.GetString("NaoExisteRegistroUltimaTentativaBackup", resourceCulture);
            }
        }
        
        public static string NenhumBackupFoiSincronizado {
            get {
                return ResourceManager.GetString("NenhumBackupFoiSincronizado", resourceCulture);
            }
        }
        
        public static string OcorreramErrosDesdeOUltimoBackup {
            get {
                return ResourceManager.GetString("OcorreramErrosDesdeOUltimoBackup", resourceCulture);
            }
        }
        
        public static string UltimaTentativaRealizacaoBackup {
            get {
                return ResourceManager.GetString("UltimaTentativaRealizacaoBackup", resourceCulture);
            }
        }
        
        public static string UltimoArquivoSincronizado {
            get {
                return ResourceManager.GetString("UltimoArquivoSincronizado", resourceCulture);
            }
        }
        
        public static string UltimosArquivosBackupExcluidos {
            get {
                return ResourceManager.GetString("UltimosArquivosBackupExcluidos", resourceCulture);
            }
        }
    }
}
