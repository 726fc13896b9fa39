/*
 * Extension methods that turn configuration entities (CONFIG, CONFIGNFCE, CONFIGLOCAL) into
 * service model objects, plus one that copies a PedidoConfig back into a CONFIG. Flag columns
 * become booleans by comparing with OpcoesSN.Sim, by comparing with 1, or through Helper.ToBoolean
 * or ToBooleanSN. Numeric columns are cast straight to enums. Several methods start with MapObject
 * for a generic copy and then assign chosen properties explicitly. Those later assignments
 * overwrite whatever the generic copy produced.
 */
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects;
using static CALVONO.Common.Extensions.GeneralExtensions;
using CALVONO.Common.Extensions;
using Consumer.Resources;
using CALVONO.Common;
using CALVONO.Common.Fiscal;
using Consumer.ServiceAbstractions.Services.All;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes;

namespace Consumer.Services.V20.Configuracoes
{
    /// <summary>
    /// Classe de extensão para mapeamento de configurações
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Mapeia a entidade de configuração para o modelo de configuração de cupom.
        /// </summary>
        /// <param name="source">Entidade de configuração de origem.</param>
        /// <returns>O modelo de configuração de cupom resultante do mapeamento.</returns>
        public static CupomConfig MapCupom(this CONFIG source)
        {
            // Built from scratch rather than with MapObject, so any CupomConfig property not
            // assigned below keeps its default value.
            var cupomConfig = new CupomConfig();

            // Mapeamento de Propriedades
            cupomConfig.AgruparItens = source.AGRUPARITENS == OpcoesSN.Sim;

            // True only when the column equals OpcoesSN.Sim. Every other value maps to false, and
            // the same rule holds for every flag compared this way.
            cupomConfig.ExibirCnpj = source.EXIBIRDOCUMENTOCUPOM == OpcoesSN.Sim;

            cupomConfig.MensagemCupom1 = source.MENSAGEMCUPOM1;
            cupomConfig.MensagemCupom2 = source.MENSAGEMCUPOM2;

            // Any value other than Mesa, including one not set to either option, selects the
            // Comanda label.
            if (source.MESAOUCOMANDA == ConfiguracaoMesaComanda.Mesa)
            {
                cupomConfig.MesaOuComandaDescricao = GeralRes.Mesa;
            }
            else
            {
                cupomConfig.MesaOuComandaDescricao = GeralRes.Comanda;
            }

            cupomConfig.RemoverObservacoesCupom = source.REMOVEROBSERVACOESCUPOM == OpcoesSN.Sim;
            cupomConfig.RemoverComplementosCupom = source.REMOVERCOMPLEMENTOSCUPOM == OpcoesSN.Sim;
            cupomConfig.ImprimirCodigoProdutoCupomCozinha = source.IMPRIMIRCODPRODCUPOMCOZINHA == OpcoesSN.Sim;
            cupomConfig.AtivaBuscaPersonalizadaProduto = source.ATIVABUSCAPERSONALIZADAPRODUTO == OpcoesSN.Sim;

            return cupomConfig;
        }

        /// <summary>
        /// Mapeia a entidade de configuração para o modelo de configuração de estabelecimento.
        /// </summary>
        /// <param name="source">Entidade de configuração de origem.</param>
        /// <returns>O modelo de configuração de estabelecimento resultante do mapeamento.</returns>
        public static EstabelecimentoConfig MapEstabelecimento(this CONFIG source)
        {
            // Mapeamento Genérico
            var estabelecimentoCnf = source.MapObject<EstabelecimentoConfig>();

            // Mapeamento Direto (Comum)
            estabelecimentoCnf.NomeEstabelecimento = source.NOMEESTABELECIMENTO;

            // Mapeamento Manual para Corrigir Nomenclaturas Diferentes
            estabelecimentoCnf.RazaoSocial = source.RAZAOSOCIAL;
            // These assignments run after MapObject, so they decide the final values even where
            // the generic copy already set the property.
            estabelecimentoCnf.Cnpj = source.CNPJ;
            estabelecimentoCnf.Ie = source.IE;
            estabelecimentoCnf.Telefone = source.TELEFONE;
            estabelecimentoCnf.Endereco = source.ENDERECO;
            estabelecimentoCnf.Numero = source.NUMERO;
            estabelecimentoCnf.Complemento = source.COMPLEMENTO;
            estabelecimentoCnf.Bairro = source.BAIRRO;
            estabelecimentoCnf.Cidade = source.CIDADE;
            estabelecimentoCnf.UF = source.UF;
            estabelecimentoCnf.Cep = source.CEP;
            estabelecimentoCnf.CodigoUF = source.CODIGOUF;
            estabelecimentoCnf.CodigoMunicipio = source.CODIGOMUNICIPIO;

            return estabelecimentoCnf;
        }

        /// <summary>
        /// Mapeia a entidade de configuração para o modelo de configuração de licença.
        /// </summary>
        /// <param name="source">Entidade de configuração de origem.</param>
        /// <returns>O modelo de configuração de licença resultante do mapeamento.</returns>
        public static LicencaConfig MapLicenca(this CONFIG source)
        {
            // Same pattern: generic copy first, then the three license fields are assigned
            // explicitly and win over the copy.
            var licencaConfig = source.MapObject<LicencaConfig>();

            licencaConfig.CodigoClienteGestor = source.CODIGOCLIENTEGESTOR;
            licencaConfig.CodigoComputadorGestor = source.CODIGOCOMPUTADORGESTOR;
            licencaConfig.Token65 = source.TOKEN65;

            return licencaConfig;
        }

        /// <summary>
        /// Mapeia a entidade de configuração para o modelo de configuração de pedido.
        /// </summary>
        /// <param name="source">Entidade de configuração de origem.</param>
        /// <returns>O modelo de configuração de pedido resultante do mapeamento.</returns>
        public static PedidoConfig MapPedido(this CONFIG source)
        {
            var pedidoConfig = source.MapObject<PedidoConfig>();

            pedidoConfig.AtribuiUsuarioNovoPedido = source.ATRIBUIRUSUARIONOVOPEDIDO == OpcoesSN.Sim;
            pedidoConfig.AtribuiUsuarioNovoPedidoEntregador = source.ATRIBUIRUSUNOVOPEDENTREGADOR == OpcoesSN.Sim;
            pedidoConfig.RemovePedidoVazioAutomatico = source.REMOVERPEDIDOVAZIOAUTOMATICO == OpcoesSN.Sim;
            pedidoConfig.PercentualTaxaServico = source.TAXASERVICO;
            pedidoConfig.ImprimeContaAoMarcarFechamento = source.IMPRIMIRCONTAAOMARCARFECHAMENTO == OpcoesSN.Sim;
            pedidoConfig.ImprimeCupomCancelamento = source.IMPRIMIRCUPOMCANCELAMENTO == OpcoesSN.Sim;
            // Mirrors MapCupom's choice: only Mesa gives OpcoesSenha.Mesa, and every other value
            // gives Comanda.
            pedidoConfig.OpcaoSenha = source.MESAOUCOMANDA == ConfiguracaoMesaComanda.Mesa ? OpcoesSenha.Mesa : OpcoesSenha.Comanda;
            // This flag is converted with ToBooleanSN, not by comparing with OpcoesSN.Sim as the
            // other flags here are.
            pedidoConfig.CobraPizzaMaiorValor = CALVONO.Common.Helper.ToBooleanSN(source.PIZZAVALORMAIOR);
            return pedidoConfig;
        }
        /// <summary>
        /// Writes into an existing CONFIG in place rather than returning a new one.
        /// </summary>
        public static void Map(this PedidoConfig source, CONFIG dest)
        {
            source.CopyPropertiesTo(dest);
            // Assigned after CopyPropertiesTo, so this column always ends as the string "S" or
            // "N". For example, RemovePedidoVazioAutomatico = false stores "N" whatever the copy
            // wrote.
            dest.REMOVERPEDIDOVAZIOAUTOMATICO = source.RemovePedidoVazioAutomatico ? "S" : "N";
        }
        /// <summary>
        /// UF is not read from CONFIGNFCE and has to be supplied by the caller.
        /// </summary>
        public static FiscalConfig MapConfig(this CONFIGNFCE source, string UF)
        {
            // The Ativo-style flags are true only when the column is exactly 1, so 0 or 2 both
            // give false. The enum casts do not validate, so a stored number with no matching
            // member passes through as an undefined enum value.
            var fiscalConfig = new FiscalConfig
            {
                NFCeAtivo = source.UTILIZANFCE == 1,
                NFeAtivo = source.UTILIZANFE == 1,
                ModeloDocumentoFiscal = (ModelosDocumentoFiscal)source.MODELODOCUMENTOFISCAL,
                Regime = (RegimesTributarios)source.REGIMETRIBUTARIO,
                UF = UF,
                GravarDocumento = CALVONO.Common.Helper.ToBoolean(source.GRAVACPFCNPJPEDIDO),
                FormaCalcIcmsDeson = source.FORMACALCICMSDESON,
                DataInicialUso = source.DATAINICIALUSO,
                Ambiente = (TiposAmbiente)source.AMBIENTE,
                EmiteNFViaComponente = source.EMITENFVIACOMPONENTE == 1,
                EmiteNFAutomatico = source.EMITENFAUTOMATICO == 1
            };

            return fiscalConfig;

        }
        public static GorjetaConfig MapConfigGorjeta(this CONFIGNFCE source)
        {
            // Only the enable flag is converted. The product codes and the percentage limit are
            // copied unchanged.
            var gorjetaConfig = new GorjetaConfig
            {
                Ativo = CALVONO.Common.Helper.ToBoolean(source.HABILITAITEMGORJETA),
                CodigoProdutoGorjeta = source.PRODUTOGORJETA,
                CodigoProdutoGorjetaExcedente = source.PRODUTOGORJETAEXCEDENTE,
                LimitePercentualGorjeta = source.LIMITEPERCENTUALGORJETA
            };

            return gorjetaConfig;
        }
        public static ImpressaoLocalConfig MapConfigImpressaoLocal(this CONFIGLOCAL source)
        {
            // Printing settings come from the per-machine CONFIGLOCAL row and carry its MAQUINAID.
            // The three SN columns become booleans by comparing with OpcoesSN.Sim.
            var impressaoLocal = new ImpressaoLocalConfig
            {
                MaquinaID = source.MAQUINAID,
                ColunasImpressao = source.COLUNASIMPRESSAO,
                QuebraLinhaFinal = source.QUEBRALINHAFINAL,
                TamanhoFonte = source.TAMANHOFONTE,
                Fonte = source.FONTE,
                Impressora = source.IMPRESSORA,
                SomenteTexto = source.SOMENTETEXTO == OpcoesSN.Sim,
                UsarNovoCupom = source.USARNOVOCUPOM == OpcoesSN.Sim,
                AutoImprimeCozinha = source.AUTOIMPRIMIRCOZINHA == OpcoesSN.Sim
            };
            return impressaoLocal;
        }
    }

}
