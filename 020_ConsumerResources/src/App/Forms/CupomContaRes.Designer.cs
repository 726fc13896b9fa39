namespace Consumer.Resources.App.Forms {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CupomContaRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CupomContaRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Forms.CupomContaRes", typeof(CupomContaRes).Assembly);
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
        
        public static string AbertoEm {
            get {
                return ResourceManager.GetString("AbertoEm", resourceCulture);
            }
        }
        
        public static string AgendadoPara {
            get {
                return ResourceManager.GetString("AgendadoPara", resourceCulture);
            }
        }
        
        public static string Atendente {
            get {
                return ResourceManager.GetString("Atendente", resourceCulture);
            }
        }
        
        public static string CardapioOnline {
            get {
                return ResourceManager.GetString("CardapioOnline", resourceCulture);
            }
        }
        
        public static string Cliente {
            get {
                return ResourceManager.GetString("Cliente", resourceCulture);
            }
        }
        
        public static string ConsumerTotemVersao {
            get {
                return ResourceManager.GetString("ConsumerTotemVersao", resourceCulture);
            }
        }
        
        public static string ConsumerVersao {
            get {
                return ResourceManager.GetString("ConsumerVersao", resourceCulture);
            }
        }
        
        public static string ContaCorrente {
            get {
                return ResourceManager.GetString("ContaCorrente", resourceCulture);
            }
        }
        
        public static string CpfCnpj {
            get {
                return ResourceManager.GetString("CpfCnpj", resourceCulture);
            }
        }
        
        public static string Entregador {
            get {
                return ResourceManager.GetString("Entregador", resourceCulture);
            }
        }
        
        public static string Entregue {
            get {
                return ResourceManager.GetString("Entregue", resourceCulture);
            }
        }
        
        public static string Falta {
            get {
                return ResourceManager.GetString("Falta", resourceCulture);
            }
        }
        
        public static string FechadoEm {
            get {
                return ResourceManager.GetString("FechadoEm", resourceCulture);
            }
        }
        
        public static string Grupo {
            get {
                return ResourceManager.GetString("Grupo", resourceCulture);
            }
        }
        
        public static string GrupoEntrega {
            get {
                return ResourceManager.GetString("GrupoEntrega", resourceCulture);
            }
        }
        
        public static string IE {
            get {
                return ResourceManager.GetString("IE", resourceCulture);
            }
        }
        
        public static string ImpressoEm {
            get {
                return ResourceManager.GetString("ImpressoEm", resourceCulture);
            }
        }
        
        public static string ItemDescricao {
            get {
                return ResourceManager.GetString("ItemDescricao", resourceCulture);
            }
        }
        
        public static string ItemValorTotalTotal {
            get {
                return ResourceManager.GetString("ItemValorTotalTotal", resourceCulture);
            }
        }
        
        public static string ItemValorUnitario {
            get {
                return ResourceManager.GetString("ItemValorUnitario", resourceCulture);
            }
        }
        
        public static string PedidoNro {
            get {
                return ResourceManager.GetString("PedidoNro", resourceCulture);
            }
        }
        
        public static string PorPessoa {
            get {
                return ResourceManager.GetString("PorPessoa", resourceCulture);
            }
        }
        
        public static string QtdPessoas {
            get {
                return ResourceManager.GetString("QtdPessoas", resourceCulture);
            }
        }
        
        public static string SaldoDevedor {
            get {
                return ResourceManager.GetString("SaldoDevedor", resourceCulture);
            }
        }
        
        public static string SaldoEm {
            get {
                return ResourceManager.GetString("SaldoEm", resourceCulture);
            }
        }
        
        public static string SaldoEmHaver {
            get {
                return ResourceManager.GetString("SaldoEmHaver", resourceCulture);
            }
        }
        
        public static string Senha {
            get {
                return ResourceManager.GetString("Senha", resourceCulture);
            }
        }
        
        public static string Tempo {
            get {
                return ResourceManager.GetString("Tempo", resourceCulture);
            }
        }
        
        public static string TotalRegistrado {
            get {
                return ResourceManager.GetString("TotalRegistrado", resourceCulture);
            }
        }
        
        public static string UsoAppEntregador {
            get {
                return ResourceManager.GetString("UsoAppEntregador", resourceCulture);
            }
        }
        
        public static string Usuario {
            get {
                return ResourceManager.GetString("Usuario", resourceCulture);
            }
        }
        
        public static string VrDesconto {
            get {
                return ResourceManager.GetString("VrDesconto", resourceCulture);
            }
        }
        
        public static string VrEntrega {
            get {
                return ResourceManager.GetString("VrEntrega", resourceCulture);
            }
        }
        
        public static string VrIva {
            get {
                return ResourceManager.GetString("VrIva", resourceCulture);
            }
        }
        
        public static string VrServico {
            get {
                return ResourceManager.GetString("VrServico", resourceCulture);
            }
        }
        
        public static string VrTotal {
            get {
                return ResourceManager.GetString("VrTotal", resourceCulture);
            }
        }
        
        public static string VrTotalPagar {
            get {
                return ResourceManager.GetString("VrTotalPagar", resourceCulture);
            }
        }
        
        public static string VrTotalPago {
            get {
                return ResourceManager.GetString("VrTotalPago", resourceCulture);
            }
        }
        
        public static string VrTotalPrePago {
            get {
                return ResourceManager.GetString("VrTotalPrePago", resourceCulture);
            }
        }
        
        public static string VrTotalPrevisto {
            get {
                return ResourceManager.GetString("VrTotalPrevisto", resourceCulture);
            }
        }
        
        public static string VrTroco {
            get {
                return ResourceManager.GetString("VrTroco", resourceCulture);
            }
        }
    }
}
