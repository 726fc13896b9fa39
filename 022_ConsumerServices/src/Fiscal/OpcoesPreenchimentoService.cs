using System.Collections.Generic;
using System.Linq;
using Consumer.CommonObjects.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{
    /// <summary>The fiscal code tables that fill the product and note fields.</summary>
    public class OpcoesPreenchimentoService : ServiceContext
    {
        public OpcoesPreenchimentoService() { }

        public OpcoesPreenchimentoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        public List<CFOP> ListarCfop() => Db.CFOP.ToList();

        public List<ORIGEMMERCADORIA> ListarOrigemMercadoria() => Db.ORIGEMMERCADORIA.ToList();

        public List<SITUACAOTRIBUTARIA> ListarSituacaoTributaria() => Db.SITUACAOTRIBUTARIA.ToList();

        public List<UNIDADECOMERCIALIZACAO> ListarUnidadeComercializacao() => Db.UNIDADECOMERCIALIZACAO.ToList();

        /// <summary>
        /// Name of a country by its code in the Central Bank's country table (the code of the
        /// fiscal documents' cPais); null when the code is not in the list.
        /// </summary>
        public string SelecionarPaisBacem(int codigoPais)
        {
            return PaisesBacen.TryGetValue(codigoPais, out var nome) ? nome : null;
        }

        private static readonly Dictionary<int, string> PaisesBacen = new Dictionary<int, string>
        {
            [230] = "ALEMANHA", [639] = "ARGENTINA", [973] = "BOLIVIA", [1058] = "BRASIL",
            [1490] = "CANADA", [1589] = "CHILE", [1600] = "CHINA", [1694] = "COLOMBIA",
            [2399] = "EQUADOR", [2453] = "ESPANHA", [2496] = "ESTADOS UNIDOS", [2755] = "FRANCA",
            [3867] = "ITALIA", [3999] = "JAPAO", [4936] = "MEXICO", [5738] = "PAISES BAIXOS (HOLANDA)",
            [5860] = "PARAGUAI", [5894] = "PERU", [6076] = "PORTUGAL", [6289] = "REINO UNIDO",
            [8451] = "URUGUAI", [8508] = "VENEZUELA"
        };
    }
}
