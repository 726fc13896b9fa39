namespace Consumer.Resources.App.Data {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DRERes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DRERes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Consumer.Resources.App.Data.DRERes", typeof(DRERes).Assembly);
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
        
        public static string ASomaDoValorDeEstoqueInicialEDas {
            get {
                return ResourceManager.GetString("ASomaDoValorDeEstoqueInicialEDas", resourceCulture);
            }
        }
        
        public static string CustoDaMercadoriaVendida {
            get {
                return ResourceManager.GetString("CustoDaMercadoriaVendida", resourceCulture);
            }
        }
        
        public static string Custos {
            get {
                return ResourceManager.GetString("Custos", resourceCulture);
            }
        }
        
        public static string DespesasFinanceiras {
            get {
                return ResourceManager.GetString("DespesasFinanceiras", resourceCulture);
            }
        }
        
        public static string DespesasGeradasAPartirDoModuloFinanceiroContas {
            get {
                return ResourceManager.GetString("DespesasGeradasAPartirDoModuloFinanceiroContas", resourceCulture);
            }
        }
        
        public static string DespesasGeradasAPartirDoModuloFinanceiroContasAPagarVinculadas {
            get {
                return ResourceManager.GetString("DespesasGeradasAPartirDoModuloFinanceiroContasAPagarVinculadas", resourceCulture);
            }
        }
        
        public static string DespesasGeradasAPartirDoModuloFinanceiroContasaPagar {
            get {
                return ResourceManager.GetString("DespesasGeradasAPartirDoModuloFinanceiroContasaPagar", resourceCulture);
            }
        }
        
        public static string DespesasGeradasaPartirDoMOduloFinanceiro {
            get {
                return ResourceManager.GetString("DespesasGeradasaPartirDoMOduloFinanceiro", resourceCulture);
            }
        }
        
        public static string DespesasOperacionais {
            get {
                return ResourceManager.GetString("DespesasOperacionais", resourceCulture);
            }
        }
        
        public static string IRCSLL {
            get {
                return ResourceManager.GetString("IRCSLL", resourceCulture);
            }
        }
        
        public static string ImpostosEDevolucoes {
            get {
                return ResourceManager.GetString("ImpostosEDevolucoes", resourceCulture);
            }
        }
        
        public static string LucroPrejuIzoBruto {
            get {
                return ResourceManager.GetString("LucroPrejuIzoBruto", resourceCulture);
            }
        }
        
        public static string LucroPrejuizoLiquido {
            get {
                return ResourceManager.GetString("LucroPrejuizoLiquido", resourceCulture);
            }
        }
        
        public static string LucroPrejuizoOperacional {
            get {
                return ResourceManager.GetString("LucroPrejuizoOperacional", resourceCulture);
            }
        }
        
        public static string MargemBruta {
            get {
                return ResourceManager.GetString("MargemBruta", resourceCulture);
            }
        }
        
        public static string MargemBrutaDeLucroPrejuIzo {
            get {
                return ResourceManager.GetString("MargemBrutaDeLucroPrejuIzo", resourceCulture);
            }
        }
        
        public static string MargemOperacional {
            get {
                return ResourceManager.GetString("MargemOperacional", resourceCulture);
            }
        }
        
        public static string MargemOperacionalDeLucroPrejuizo {
            get {
                return ResourceManager.GetString("MargemOperacionalDeLucroPrejuizo", resourceCulture);
            }
        }
        
        public static string OEstoqueFinalSomenteSerAAtualizado {
            get {
                return ResourceManager.GetString("OEstoqueFinalSomenteSerAAtualizado", resourceCulture);
            }
        }
        
        public static string OutrasDespesas {
            get {
                return ResourceManager.GetString("OutrasDespesas", resourceCulture);
            }
        }
        
        public static string OutrasReceitas {
            get {
                return ResourceManager.GetString("OutrasReceitas", resourceCulture);
            }
        }
        
        public static string ReceitaOperacionalBruta {
            get {
                return ResourceManager.GetString("ReceitaOperacionalBruta", resourceCulture);
            }
        }
        
        public static string ReceitaOperacionalLiquida {
            get {
                return ResourceManager.GetString("ReceitaOperacionalLiquida", resourceCulture);
            }
        }
        
        public static string ReceitasDePedidos {
            get {
                return ResourceManager.GetString("ReceitasDePedidos", resourceCulture);
            }
        }
        
        public static string ReceitasGeradasAPartirDoModuloFinanceiro {
            get {
                return ResourceManager.GetString("ReceitasGeradasAPartirDoModuloFinanceiro", resourceCulture);
            }
        }
        
        public static string ReceitasGeradasAPartirDoModuloPrincipal {
            get {
                return ResourceManager.GetString("ReceitasGeradasAPartirDoModuloPrincipal", resourceCulture);
            }
        }
        
        public static string ResultadoDaReceitaOperacional {
            get {
                return ResourceManager.GetString("ResultadoDaReceitaOperacional", resourceCulture);
            }
        }
        
        public static string ResultadoDaReceitaOperacionalBruta {
            get {
                return ResourceManager.GetString("ResultadoDaReceitaOperacionalBruta", resourceCulture);
            }
        }
        
        public static string ResultadoDoLucroPrejuizoBruto {
            get {
                return ResourceManager.GetString("ResultadoDoLucroPrejuizoBruto", resourceCulture);
            }
        }
        
        public static string ResultadoDoLucroPrejuizoOperacionalSubtraindo {
            get {
                return ResourceManager.GetString("ResultadoDoLucroPrejuizoOperacionalSubtraindo", resourceCulture);
            }
        }
        
        public static string SomaDeTodosOsCustos {
            get {
                return ResourceManager.GetString("SomaDeTodosOsCustos", resourceCulture);
            }
        }
        
        public static string SomadasreceitasdeVendas {
            get {
                return ResourceManager.GetString("SomadasreceitasdeVendas", resourceCulture);
            }
        }
    }
}
