using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Consumer.CommonObjects.Responses;
using MeldaNia.Dto;

namespace MeldaNia.ApiServices.Api
{
    /// <summary>
    /// Client of the MeldaNia platform API (the establishment's online menu in the marketplace
    /// cloud). The platform is an outside service that this installation does not reach, so the
    /// client answers every call as unavailable: the menu comes back as a failed response and the
    /// lists come back empty. Nothing is made up in their place.
    /// </summary>
    public class MeldaniaApi
    {
        public const string MensagemIndisponivel = "A API da plataforma MeldaNia não está disponível nesta instalação.";

        public MeldaniaApiOptions Options { get; }

        /// <summary>Address of the MeldaNia platform API (the menu service).</summary>
        public static string GetApiUrl() => "https://meldania-api.quavodorapis.example/api/v1";

        public MeldaniaApi(MeldaniaApiOptions options)
        {
            Options = options;
        }

        /// <summary>The published menu of the establishment; always a failed response here.</summary>
        public Task<SingleResponse<MdCardapioDto>> ObterCardapioNovo()
        {
            return Task.FromResult(new SingleResponse<MdCardapioDto>(false, MensagemIndisponivel));
        }

        /// <summary>The menu's opening periods; none here.</summary>
        public Task<IEnumerable<MdHorarioFuncionamentoDto>> ObterHorarioFuncionamentoMd()
        {
            return Task.FromResult(Enumerable.Empty<MdHorarioFuncionamentoDto>());
        }

        /// <summary>The payment methods the menu accepts; none here.</summary>
        public Task<IEnumerable<MdMetodoPagamentoDto>> ObterMdMetodosPagamentos()
        {
            return Task.FromResult(Enumerable.Empty<MdMetodoPagamentoDto>());
        }

        /// <summary>Whether the establishment has a published menu; always a failed response here.</summary>
        public Task<SingleResponse<bool>> CardapioExiste()
        {
            return Task.FromResult(new SingleResponse<bool>(false, MensagemIndisponivel));
        }

        /// <summary>One order in full, by its id; none here.</summary>
        public Task<MdPedidoDto> ObterPedidoEspecifico(System.Guid id)
        {
            return Task.FromResult<MdPedidoDto>(null);
        }

        /// <summary>The orders in the given status; always a failed response here.</summary>
        public Task<ListResponse<MdPedidoDto>> ObterPedidosPorStatusMd(MeldaNia.Common.MdPedidoStatusEnum status)
        {
            return Task.FromResult(new ListResponse<MdPedidoDto>(false, MensagemIndisponivel));
        }

        /// <summary>The current status code of one order; always a failed response here.</summary>
        public Task<SingleResponse<int>> ObterPedidoStatus(System.Guid id)
        {
            return Task.FromResult(new SingleResponse<int>(false, MensagemIndisponivel));
        }
    }
}
