/*
 * Supplies size-type sync data for a custom product in two ways: from the stored
 * PRODUTOPERSONALIZADO record looked up by code, or rebuilt from a queued sync message's Guid,
 * origin code and JSON change data. Both lookup paths log any exception and return it as a failed
 * SingleResponse. PermiteSincronizar returns yes for every code.
 */
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;
using Consumer.Services.V20.Produtos.Mappers;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;
using System.Collections.Generic;
using Consumer.Common.Db;
using Consumer.CommonObjects.Responses;

namespace Consumer.Services.V20.Produtos
{
    public partial class ProdutoPersonalizadoService
    {
        #region Métodos de Sincronização

        public SingleResponse<SizeTypeSyncInfo> ObterSizeTypeSync(int codProdutoPersonalizado)
        {
            try
            {
                // A code with no stored row raises DBKeyNotFoundException. The catch blocks below
                // turn it into a failed response, so it never reaches the caller.
                var item = Options.Unit.ProdutoPersonalizado.Find(codProdutoPersonalizado);

                if (item is null)
                    throw new DBKeyNotFoundException(codProdutoPersonalizado);

                return new SingleResponse<SizeTypeSyncInfo>(item.MapToSizeTypeSyncInfo());
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<SizeTypeSyncInfo>();
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SizeTypeSyncInfo>(ex);
            }
        }

        public SingleResponse<SizeTypeSyncInfo> ObterSizeTypeSync(MensagemInfo mensagem)
        {
            try
            {
                // DadosAlteracao is read as a JSON object keyed by column name. A Guid string that
                // does not parse throws FormatException, which the general catch turns into a
                // failed response.
                var dados = JsonConvert.DeserializeObject<Dictionary<string, object?>>(mensagem.DadosAlteracao);
                var info = new SizeTypeSyncInfo
                {
                    Guid = new System.Guid(mensagem.Guid),
                    Codigo = mensagem.CodigoOrigem
                };

                // Nome is set only when the message carries the DESCRICAO column, so a change
                // without that key leaves Nome at its default.
                if (dados.TryGetValue("DESCRICAO", out var nome))
                    info.Nome = nome?.ToString();

                return new SingleResponse<SizeTypeSyncInfo>(info);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<SizeTypeSyncInfo>();
            }
            catch (System.Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<SizeTypeSyncInfo>(ex);
            }
        }

        public SingleResponse<bool> PermiteSincronizar(int codigoOrigem)
        {
            // codigoOrigem is not read; the answer is true for any value.
            return new SingleResponse<bool>(true);
        }

        #endregion Métodos de Sincronização
    }
}
