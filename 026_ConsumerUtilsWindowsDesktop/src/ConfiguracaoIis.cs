using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Consumer.Utils.WindowsDesktop
{
    /// <summary>
    /// Retrato do <c>applicationHost.config</c> do IIS reduzido ao que importa para a depuração: a identidade com que
    /// cada <i>application pool</i> roda e, para cada site, suas aplicações e os pools que elas usam.
    /// </summary>
    /// <remarks>
    /// Existe para acabar com o erro muito frequente de conceder acesso à pasta do aplicativo na conta <i>padrão</i> dos
    /// sites — <c>DefaultAppPool</c> — quando o aplicativo que efetivamente faz a execução está em outro pool
    /// (todo <i>application pool</i> roda como <c>IIS AppPool\Nome</c>).
    /// </remarks>
    public sealed class ConfiguracaoIis
    {
        public const string IdentidadeApplicationPool = "ApplicationPoolIdentity";
        public const string IdentidadeLocalSystem = "LocalSystem";
        public const string IdentidadeNetworkService = "NetworkService";
        public const string IdentidadeLocalService = "LocalService";
        public const string IdentidadeUsuarioEspecifico = "SpecificUser";
        public const string PoolPadraoAplicacao = "DefaultAppPool";

        private ConfiguracaoIis(IReadOnlyList<PoolIis> pools, IReadOnlyList<SiteIis> sites)
        {
            Pools = pools;
            Sites = sites;
        }

        public IReadOnlyList<PoolIis> Pools { get; }

        public IReadOnlyList<SiteIis> Sites { get; }

        /// <summary>Busca um pool pelo nome, sem diferenciar maiúsculas de minúsculas.</summary>
        public PoolIis Pool(string nome)
        {
            return Pools.FirstOrDefault(p => string.Equals(p.Nome, nome, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Interpreta o texto do <c>applicationHost.config</c>. O caminho da pasta física costuma vir carregado de
        /// variáveis de ambiente (<c>%RootFolder%\PDV</c>), que são expandidas aqui para que possa ser comparado com
        /// o caminho do aplicativo.
        /// </summary>
        /// <exception cref="System.Xml.XmlException">Quando o texto não é um XML válido.</exception>
        /// <exception cref="FormatException">Quando o XML não contém a seção do IIS.</exception>
        public static ConfiguracaoIis Analisar(string xml)
        {
            // Only the system.applicationHost section under the root is read; any other layout
            // throws FormatException.
            var secao = XDocument.Parse(xml).Root?.Element("system.applicationHost");
            if (secao == null)
                throw new FormatException("O arquivo não contém a seção system.applicationHost.");

            return new ConfiguracaoIis(LerPools(secao.Element("applicationPools")), LerSites(secao.Element("sites")));
        }

        private static IReadOnlyList<PoolIis> LerPools(XElement pools)
        {
            // A missing section gives an empty list, never null.
            if (pools == null)
                return new PoolIis[0];

            var padroes = pools.Element("applicationPoolDefaults");
            var padroesModelo = padroes?.Element("processModel");

            var resultado = new List<PoolIis>();
            foreach (var pool in pools.Elements("add"))
            {
                var modelo = pool.Element("processModel");
                resultado.Add(new PoolIis(
                    (string)pool.Attribute("name"),
                    Valor(modelo, padroesModelo, "identityType") ?? IdentidadeApplicationPool,
                    Valor(modelo, padroesModelo, "userName"),
                    Logico(Valor(modelo, padroesModelo, "loadUserProfile")),
                    Logico(Valor(pool, padroes, "enable32BitAppOnWin64")) == true,
                    Valor(pool, padroes, "managedRuntimeVersion"),
                    Valor(pool, padroes, "managedPipelineMode"),
                    Logico(Valor(pool, padroes, "autoStart")) != false));
            }
            return resultado;
        }

        private static IReadOnlyList<SiteIis> LerSites(XElement sites)
        {
            if (sites == null)
                return new SiteIis[0];

            var defaults = sites.Element("applicationDefaults");
            // Applications without applicationPool fall back to applicationDefaults, then to
            // DefaultAppPool.
            var poolPadrao = (string)defaults?.Attribute("applicationPool") ?? PoolPadraoAplicacao;

            var resultado = new List<SiteIis>();
            foreach (var site in sites.Elements("site"))
            {
                var aplicacoes = site.Elements("application")
                    .Select(aplicacao => new AplicacaoIis(
                        ((string)aplicacao.Attribute("path")) ?? "/",
                        (string)aplicacao.Attribute("applicationPool") ?? poolPadrao,
                        Environment.ExpandEnvironmentVariables(
                            (string)aplicacao.Elements("virtualDirectory").FirstOrDefault()?.Attribute("physicalPath")
                            ?? string.Empty)))
                    .ToList();

                // A site without bindings joins to an empty string.
                var bindings = site.Element("bindings")
                    ?.Elements("binding")
                    .Select(binding => $"{(string)binding.Attribute("protocol")} {(string)binding.Attribute("bindingInformation")}".Trim())
                    ?? Enumerable.Empty<string>();

                resultado.Add(new SiteIis(
                    (string)site.Attribute("name"),
                    (string)site.Attribute("id"),
                    Logico((string)site.Attribute("serverAutoStart")) != false,
                    string.Join(", ", bindings),
                    aplicacoes));
            }
            return resultado;
        }

        /// <summary>Atributo do item específico, caindo para o padrão do grupo quando não for informado.</summary>
        private static string Valor(XElement especifico, XElement padrao, string atributo)
        {
            // An attribute present but empty is kept and does not fall back to the default.
            return (string)especifico?.Attribute(atributo) ?? (string)padrao?.Attribute(atributo);
        }

        private static bool? Logico(string valor)
        {
            // bool.TryParse accepts "true"/"false" in any letter case; anything else gives null.
            return bool.TryParse(valor, out var bit) ? (bool?)bit : null;
        }
    }

    /// <summary>Um <i>application pool</i> do IIS e a conta com que os processos do <c>w3wp</c> dele são iniciados.</summary>
    public sealed class PoolIis
    {
        public PoolIis(string nome, string tipoIdentidade, string usuario, bool? carregaPerfil,
            bool trintaEDoisBits, string runtime, string pipeline, bool autoStart)
        {
            Nome = nome;
            TipoIdentidade = tipoIdentidade;
            Usuario = usuario;
            CarregaPerfil = carregaPerfil;
            TrintaEDoisBits = trintaEDoisBits;
            Runtime = runtime;
            Pipeline = pipeline;
            AutoStart = autoStart;
        }

        public string Nome { get; }

        public string TipoIdentidade { get; }

        public string Usuario { get; }

        public bool? CarregaPerfil { get; }

        public bool TrintaEDoisBits { get; }

        public string Runtime { get; }

        public string Pipeline { get; }

        public bool AutoStart { get; }

        /// <summary>Se o pool é executado como a conta <c>LocalSystem</c>.</summary>
        public bool ContaDeSistema => EhIdentidade(ConfiguracaoIis.IdentidadeLocalSystem);

        /// <summary>A conta efetiva, na notação do Windows: <c>IIS AppPool\Nome</c> para pools dedicados.</summary>
        public string ContaEfetiva
        {
            get
            {
                if (EhIdentidade(ConfiguracaoIis.IdentidadeApplicationPool)) return $"IIS AppPool\\{Nome}";
                if (EhIdentidade(ConfiguracaoIis.IdentidadeLocalSystem)) return @"NT AUTHORITY\SYSTEM";
                if (EhIdentidade(ConfiguracaoIis.IdentidadeNetworkService)) return @"NT AUTHORITY\NETWORK SERVICE";
                if (EhIdentidade(ConfiguracaoIis.IdentidadeLocalService)) return @"NT AUTHORITY\LOCAL SERVICE";
                // SpecificUser shows the configured user name, or a placeholder when that name is
                // blank.
                if (EhIdentidade(ConfiguracaoIis.IdentidadeUsuarioEspecifico))
                    return string.IsNullOrWhiteSpace(Usuario) ? "(usuário não informado)" : Usuario;
                // An unknown identity type is shown exactly as written in the config.
                return TipoIdentidade;
            }
        }

        public bool EhIdentidade(string tipoIdentidade)
        {
            return string.Equals(TipoIdentidade, tipoIdentidade, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Um site do IIS e as aplicações hospedadas nele.</summary>
    public sealed class SiteIis
    {
        public SiteIis(string nome, string id, bool autoStart, string bindings, IReadOnlyList<AplicacaoIis> aplicacoes)
        {
            Nome = nome;
            Id = id;
            AutoStart = autoStart;
            Bindings = bindings;
            Aplicacoes = aplicacoes;
        }

        public string Nome { get; }

        public string Id { get; }

        public bool AutoStart { get; }

        public string Bindings { get; }

        public IReadOnlyList<AplicacaoIis> Aplicacoes { get; }
    }

    /// <summary>
    /// Uma aplicação hospedada: em qual pasta ela está e qual <i>application pool</i> atende suas requisições.
    /// </summary>
    public sealed class AplicacaoIis
    {
        public AplicacaoIis(string caminho, string pool, string pastaFisica)
        {
            Caminho = caminho;
            Pool = pool;
            PastaFisica = pastaFisica;
        }

        /// <summary>Caminho da aplicação no site; <c>/</c> é o raiz.</summary>
        public string Caminho { get; }

        public string Pool { get; }

        public string PastaFisica { get; }
    }
}
