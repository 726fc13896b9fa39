/*
 * Reads the NFC-e configuration row through the shared context and turns parts of it into three
 * small view models: the fiscal switch, the ICMS desoneration calculation form and the tip
 * settings. Each call runs its own query, and this class keeps no value between calls.
 */
using System.Linq;
using Consumer.CommonObjects.Logging;
using CALVONO.Common;
using CALVONO.Consumer.Data.Context;

namespace Consumer.Services.Config
{
    /// <summary>
    /// Legacy reader of the NFC-e row (CONFIGNFCE): fiscal switch, tip and ICMS settings.
    /// Each method returns null when the row is missing.
    /// </summary>
    public class ConfigNFCeService : ServiceContext
    {
        public ConfigNFCeService() { }

        public ConfigNFCeService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        public ConfigNFCeViewModel ObterConfigNFCe()
        {
            // FirstOrDefault has no filter or ordering, so the code treats the table as a single
            // row; if there are several rows, the database decides which one is read.
            var config = Db.CONFIGNFCE.FirstOrDefault();
            return config == null ? null : new ConfigNFCeViewModel { Ativo = Helper.ToBoolean(config.UTILIZANFCE) };
        }

        public ConfigNFViewModel ObterConfigNF()
        {
            var config = Db.CONFIGNFCE.FirstOrDefault();
            return config == null ? null : new ConfigNFViewModel { FormaCalcIcmsDeson = config.FORMACALCICMSDESON };
        }

        public GorjetaViewModel ObterConfigGorjeta()
        {
            var config = Db.CONFIGNFCE.FirstOrDefault();
            if (config == null)
                return null;

            // One flag feeds both Ativo and HabilitaItemGorjeta, so the two always agree. The tip
            // product codes stay null when they are not set, while the limit is a plain integer.
            var ativo = Helper.ToBoolean(config.HABILITAITEMGORJETA);
            return new GorjetaViewModel
            {
                Ativo = ativo,
                HabilitaItemGorjeta = ativo,
                CodigoProdutoGorjeta = config.PRODUTOGORJETA,
                CodigoProdutoGorjetaExcedente = config.PRODUTOGORJETAEXCEDENTE,
                LimitePercentualGorjeta = config.LIMITEPERCENTUALGORJETA
            };
        }
    }

    public class ConfigNFCeViewModel
    {
        public bool Ativo { get; set; }
    }

    public class ConfigNFViewModel
    {
        public string FormaCalcIcmsDeson { get; set; }
    }

    public class GorjetaViewModel
    {
        public bool Ativo { get; set; }
        public bool HabilitaItemGorjeta { get; set; }
        public int? CodigoProdutoGorjeta { get; set; }
        public int? CodigoProdutoGorjetaExcedente { get; set; }
        public int LimitePercentualGorjeta { get; set; }
    }
}
