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
    }
}
