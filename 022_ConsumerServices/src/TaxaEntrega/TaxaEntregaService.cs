using System;
using System.Linq;
using System.Threading.Tasks;
using CALVONO.Common.Extensions;
using CALVONO.Common.Services.AreaEntrega;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.CommonObjects.Responses;
using Consumer.Services.Contato;
using Consumer.Utils.Extensions.Logging;

namespace Consumer.Services.TaxaEntrega
{
    /// <summary>
    /// Legacy (pre-V20) delivery-fee service: finds the fee of an address by postcode or area mapping.
    /// ServiceCreator builds it on its context; the members its callers use come with them.
    /// </summary>
    public class TaxaEntregaService : ServiceContext
    {
        private class TaxaLocalizada : ITaxaEntrega
        {
            public int Codigo { get; set; }
            public decimal Valor { get; set; }
        }

        /// <summary>
        /// Finds the active fee of the address. Unless an update is forced, the fee the address is
        /// mapped to comes first; otherwise, or when that fee is no longer active, the postcode
        /// ranges decide, a range bound to street numbers winning over a plain one. A range with
        /// no final postcode covers its initial postcode only.
        /// </summary>
        public Task<SingleResponse<ITaxaEntrega>> LocalizarPorCepOuMapeamentoAsync(Endereco endereco, bool forcarAtualizacao)
        {
            SingleResponse<ITaxaEntrega> resp;
            try
            {
                var ativas = Db.TAXAENTREGA.ListarAtivas();
                TAXAENTREGA taxa = null;

                if (!forcarAtualizacao && endereco.CodigoTaxaEntrega > 0)
                {
                    taxa = ativas.FirstOrDefault(r => r.CODIGO == endereco.CodigoTaxaEntrega);
                }

                if (taxa == null)
                {
                    int.TryParse(endereco.Cep.SelecionarApenasNumeros(), out int cep);
                    if (cep == 0)
                    {
                        return Task.FromResult(new SingleResponse<ITaxaEntrega>(false, "O endereço não possui CEP."));
                    }

                    int? numero = int.TryParse(endereco.Numero.SelecionarApenasNumeros(), out int n) ? n : (int?)null;

                    taxa = ativas.SelectMany(t => t.TAXAENTREGACEP)
                        .Where(r => r.CEPINICIAL <= cep && (r.CEPFINAL ?? r.CEPINICIAL) >= cep)
                        .Select(r => new { Faixa = r, Taxa = r.TAXAENTREGA })
                        .ToList()
                        .Where(r => numero == null || ((r.Faixa.NUMEROINICIAL ?? numero) <= numero && (r.Faixa.NUMEROFINAL ?? numero) >= numero))
                        .OrderBy(r => r.Faixa.NUMEROINICIAL == null && r.Faixa.NUMEROFINAL == null)
                        .Select(r => r.Taxa)
                        .FirstOrDefault();

                    if (taxa == null)
                    {
                        return Task.FromResult(new SingleResponse<ITaxaEntrega>(false, $"Nenhuma taxa de entrega atende o CEP {endereco.Cep}."));
                    }
                }

                resp = new SingleResponse<ITaxaEntrega>(new TaxaLocalizada { Codigo = taxa.CODIGO, Valor = taxa.VALOR });
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                resp = new SingleResponse<ITaxaEntrega>(ex);
            }

            return Task.FromResult(resp);
        }
    }
}
