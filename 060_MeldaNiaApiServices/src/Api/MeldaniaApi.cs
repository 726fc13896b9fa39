using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using Consumer.Core.Json;
using Consumer.Core.Providers.Customizations;
using Consumer.Providers.Application.Models;
using Consumer.Providers.Application.Services;
using MeldaNia.Dto;

namespace MeldaNia.ApiServices.Api
{
    /// <summary>
    /// Client of the MeldaNia platform API (the establishment's online menu in the marketplace
    /// cloud): GET calls under <c>{BaseAddress}/mdcardapio/...</c> with the options' access token as
    /// bearer, sent and read through the providers' BaseService. An HTTP error or an unreachable
    /// server gives a failed response with the server's message; the calls that answer a bare list
    /// or order throw it instead, as their callers catch it.
    /// </summary>
    public class MeldaniaApi
    {
        public MeldaniaApiOptions Options { get; }

        private readonly Cliente _cliente = new Cliente();

        /// <summary>Address of the MeldaNia platform API (the menu service).</summary>
        public static string GetApiUrl() => "https://meldania-api.quavodorapis.example/api/v1";

        public MeldaniaApi(MeldaniaApiOptions options)
        {
            Options = options;
        }

        /// <summary>The published menu of the establishment.</summary>
        public Task<SingleResponse<MdCardapioDto>> ObterCardapioNovo() => Obter<MdCardapioDto>(new RequisicaoMd("mdcardapio"));

        /// <summary>The menu's opening periods.</summary>
        public async Task<IEnumerable<MdHorarioFuncionamentoDto>> ObterHorarioFuncionamentoMd() =>
            ModeloOuFalha(await Obter<List<MdHorarioFuncionamentoDto>>(new RequisicaoMd("mdcardapio/horarios-funcionamento")));

        /// <summary>The payment methods the menu accepts.</summary>
        public async Task<IEnumerable<MdMetodoPagamentoDto>> ObterMdMetodosPagamentos() =>
            ModeloOuFalha(await Obter<List<MdMetodoPagamentoDto>>(new RequisicaoMd("mdcardapio/metodos-pagamento")));

        /// <summary>Whether the establishment has a published menu.</summary>
        public Task<SingleResponse<bool>> CardapioExiste() => Obter<bool>(new RequisicaoMd("mdcardapio/existe"));

        /// <summary>One order in full, by its id.</summary>
        public async Task<MdPedidoDto> ObterPedidoEspecifico(Guid id) =>
            ModeloOuFalha(await Obter<MdPedidoDto>(new RequisicaoMd($"mdcardapio/pedidos/{id}")));

        /// <summary>The orders in the given status (its number goes in the query).</summary>
        public async Task<ListResponse<MdPedidoDto>> ObterPedidosPorStatusMd(MeldaNia.Common.MdPedidoStatusEnum status)
        {
            var resposta = await Obter<List<MdPedidoDto>>(new RequisicaoMd("mdcardapio/pedidos") { Status = (int)status });
            return resposta.Success ? new ListResponse<MdPedidoDto>(resposta.Model ?? new List<MdPedidoDto>()) : new ListResponse<MdPedidoDto>(false, resposta.ErrorMessage);
        }

        /// <summary>The current status code of one order.</summary>
        public Task<SingleResponse<int>> ObterPedidoStatus(Guid id) => Obter<int>(new RequisicaoMd($"mdcardapio/pedidos/{id}/status"));

        private async Task<SingleResponse<T>> Obter<T>(RequisicaoMd requisicao)
        {
            try
            {
                requisicao.ResourceUrl = $"{Options.BaseAddress?.TrimEnd('/')}/{requisicao.Rota}";
                requisicao.AddBearerAuthentication(Options.AccessToken);

                var resposta = await _cliente.RequestAsync<RequisicaoMd, Response>(requisicao);
                if (resposta.HasError())
                    return new SingleResponse<T>(false, string.IsNullOrEmpty(resposta.ErrorMessage) ? $"HTTP {(int)resposta.StatusCode} {resposta.StatusCode}" : resposta.ErrorMessage);

                return new SingleResponse<T>(string.IsNullOrEmpty(resposta.JsonResponse) ? default : resposta.JsonResponse.Deserialize<T>());
            }
            catch (Exception ex)
            {
                return new SingleResponse<T>(ex);
            }
        }

        private static T ModeloOuFalha<T>(SingleResponse<T> resposta) =>
            resposta.Success ? resposta.Model : throw new HttpRequestException(resposta.ErrorMessage, resposta.Exception);

        /// <summary>A GET of the platform API; Status, when set, goes in the query.</summary>
        private sealed class RequisicaoMd : Request
        {
            [System.Text.Json.Serialization.JsonIgnore]
            public string Rota { get; }

            public int? Status { get; set; }

            public RequisicaoMd(string rota)
            {
                ContentType = ContentType.FormUrlEncoded;
                Method = RequestMethod.GET;
                Rota = rota;
            }
        }

        private sealed class Cliente : BaseService
        {
            public Cliente() : base(new CustomHttpClientFactory(), new CustomNullLogger<MeldaniaApi>()) { }
        }
    }
}
