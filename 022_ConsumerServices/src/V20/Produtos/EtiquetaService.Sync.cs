/*
 * Converts a queued change message into a category sync model. It reads the message's JSON change
 * data as a key/value map and copies the DESCRICAO and ORDEM entries onto a model that takes its
 * Guid and code from the message itself. Any failure is logged and returned as an unsuccessful
 * response rather than thrown.
 */
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.EtiquetaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Consumer.Services.V20.Produtos
{
    public partial class EtiquetaService
    {
        public SingleResponse<CategorySyncInfo> ObterCategorySync(MensagemInfo mensagem)
        {
            try
            {
                // The dictionary lookups below are case-sensitive, so only the exact keys
                // DESCRICAO and ORDEM are picked up; if the JSON is the literal null, dados is
                // null and the lookup throws, which the general catch turns into a failed
                // response.
                var dados = JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

                // new Guid throws on a malformed message Guid, which also ends in the general
                // catch.
                var model = new CategorySyncInfo
                {
                    Guid = new Guid(mensagem.Guid),
                    Codigo = mensagem.CodigoOrigem
                };

                if (dados.TryGetValue("DESCRICAO", out object nomeObj))
                    model.Nome = nomeObj?.ToString();

                // A missing or null ORDEM leaves Ordem at its default; a value outside the int
                // range makes Convert.ToInt32 throw.
                if (dados.TryGetValue("ORDEM", out object ordemObj) && ordemObj != null)
                    model.Ordem = Convert.ToInt32(ordemObj);

                return new SingleResponse<CategorySyncInfo>(model);
            }
            catch (ResponseException rEx)
            {
                Logger?.WriteResponse(rEx.Response);
                // A ResponseException already carries its response, so that response is returned
                // unchanged.
                return rEx.Response.ToSingleResponse<CategorySyncInfo>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CategorySyncInfo>(ex);
            }
        }
    }
}
