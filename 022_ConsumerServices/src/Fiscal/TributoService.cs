/*
 * Builds a product's ICMS, IS and IBS/CBS settings from its CONFIGICMS row. Each public method
 * reads the row through SelecionarConfigIcms and passes it to the matching helper. Each call
 * queries the database again, so reading all three settings costs three queries.
 */
using System.Linq;
using Consumer.CommonObjects.Logging;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.Fiscal
{
    /// <summary>
    /// Legacy reader of a product's tax settings (CONFIGICMS row of the product). A product
    /// without a row yields empty settings.
    /// </summary>
    public class TributoService : ServiceContext
    {
        public TributoService() { }

        public TributoService(ILogger logger, ConsumerContext context) : base(logger, context) { }

        /// <summary>
        /// Takes the first row for the product. With no ordering, which row wins is not fixed if
        /// several exist.
        /// </summary>
        CONFIGICMS SelecionarConfigIcms(int codProduto)
            => Db.CONFIGICMS.FirstOrDefault(r => r.CODIGOPRODUTO == codProduto);

        public InfoIcms SelecionarInfoIcms(int codProduto)
        {
            var config = SelecionarConfigIcms(codProduto);
            return config == null ? new InfoIcms() : InfoIcmsHelper.CarregarConfigIcms(config);
        }

        public InfoIs SelecionarInfoIs(int codProduto)
        {
            var config = SelecionarConfigIcms(codProduto);
            return config == null ? new InfoIs() : InfoIsHelper.CarregarConfigIs(config);
        }

        public InfoIbsCbs SelecionarInfoIbsCbs(int codProduto)
        {
            var config = SelecionarConfigIcms(codProduto);
            return config == null ? new InfoIbsCbs() : InfoIbsCbsHelper.CarregarConfigIbsCbs(config);
        }
    }
}
