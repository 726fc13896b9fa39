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
    }
}
