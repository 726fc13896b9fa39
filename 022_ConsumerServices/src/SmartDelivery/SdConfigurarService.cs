/*
 * Reads and writes the smart delivery settings. ObterConfiguracoes reads twelve values through a
 * ConfiguracaoService built on this service's own Db, takes the central map point from the first
 * CONFIG row, and fills an SdSettingsResponse. SalvarConfiguracoes writes the same twelve keys
 * back from that model, mostly as strings. Neither method throws: any exception ends in a response
 * with Success false and an error message. PontoCentral is only read here and is never saved.
 */
using Consumer.CommonObjects.Responses;
using Consumer.Services.Config;
using Consumer.Services.SmartDeliveryV2;
using Models = Consumer.Services.SmartDeliveryV2.Models;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Context;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CALVONO.Common;

namespace Consumer.Services.SmartDelivery
{
    /// <summary>
    /// Holds the string values for the SdGrupoSugerirPor setting. Each value equals its property
    /// name, and its Description attribute holds a readable label.
    /// </summary>
    public static class GrupoSugerirPorOptions
    {
        [Description("Por distância entre Pedidos")]
        public static string DistanciaEntrePedidos { get; } = "DistanciaEntrePedidos";

        [Description("Ordem de chegada dos Pedidos")]
        public static string OrdemChegada { get; } = "OrdemChegada";
    }

    /// <summary>
    /// Both constructors only pass their arguments to ServiceContext, either access settings or an
    /// existing ConsumerContext. The methods below use the Db and Logger exposed by that base.
    /// </summary>
    public class SdConfigurarService : ServiceContext
    {
        public SdConfigurarService(Consumer.CommonObjects.Logging.ILogger logger, Consumer.Common.Db.DbAccessSettings settings) : base(logger, settings) { }

        public SdConfigurarService(Consumer.CommonObjects.Logging.ILogger logger, ConsumerContext context) : base(logger, context)
        {
        }

        public SingleResponse<Models.SdSettingsResponse> ObterConfiguracoes()
        {
            var response = new SingleResponse<Models.SdSettingsResponse>();
            try
            {
                // The null first argument means this helper gets no logger. Because it shares Db,
                // its reads and saves go through the same context as this service.
                ConfiguracaoService configuracaoService = new ConfiguracaoService(null, Db);

                // Only the Model of each returned response is kept. The type argument sets whether
                // it comes back as bool, int or string.
                var sdAtivo = configuracaoService.RetornarConfiguracao<bool>(ParametrosEnum.SdAtivo).Model;
                var tempoLimiteEmMinutos = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdTempoLimiteEmMinutos).Model;
                // This setting is read and stored as an int, not a bool.
                var autoAgrupamentoAposSelecionar = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdAutoAgrupamentoAposSelecionar).Model;
                var pinSize = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdPinSize).Model;
                var tempoAtualizacaoEmSegundos = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdTempoAtualizacaoEmSegundos).Model;
                var grupoSugerirPor = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdGrupoSugerirPor).Model;
                var grupoDistanciaMaximaEmMetros = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdGrupoDistanciaMaximaEmMetros).Model;
                var grupoDistanciaUnificarEmMetros = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdGrupoDistanciaUnificarEmMetros).Model;
                var grupoQtdPedidosPadrao = configuracaoService.RetornarConfiguracao<int>(ParametrosEnum.SdGrupoQtdPedidosPadrao).Model;
                var momentoImpressao = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdMomentoImpressao).Model;
                var rotaProvider = configuracaoService.RetornarConfiguracao<string>(ParametrosEnum.SdRotaProvider).Model;
                var agruparSomenteProntos = configuracaoService.RetornarConfiguracao<bool>(ParametrosEnum.SdAgruparSomenteProntos).Model;
                // The store coordinates come from the first CONFIG row. If the table is empty,
                // config is null and building PontoCentral throws, which the catch turns into a
                // failed response. A null LAT or LON becomes 0.
                var config = Db.CONFIG.FirstOrDefault();

                var model = new Models.SdSettingsResponse
                {
                    Ativo = sdAtivo,
                    TempoLimiteEmMinutos = tempoLimiteEmMinutos,
                    AutoAgrupamentoAposSelecionar = autoAgrupamentoAposSelecionar,
                    PontoCentral = new CALVONO.Common.Mapas.Location(config.LAT ?? 0, config.LON ?? 0),
                    TempoAtualizacaoEmSegundos = tempoAtualizacaoEmSegundos,
                    PinSize = pinSize,
                    GrupoSugerirPor = grupoSugerirPor,
                    GrupoDistanciaMaximaEmMetros = grupoDistanciaMaximaEmMetros,
                    GrupoDistanciaUnificarEmMetros = grupoDistanciaUnificarEmMetros,
                    GrupoQtdPedidosPadrao = grupoQtdPedidosPadrao,
                    MomentoImpressao = momentoImpressao,
                    RotaProvider = rotaProvider,
                    AgruparSomenteProntos = agruparSomenteProntos
                };

                // Model and Success are set only after every read and the model construction have
                // finished.
                response.Model = model;
                response.Success = true;
            }
            catch (Exception ex)
            {
                // Any failure in the reads or in building the model ends here, so the caller gets
                // Success false and a message instead of an exception.
                response.Success = false;
                response.ErrorMessage = ex.GetInnerMostExceptionMessage();
            }
            return response;
        }

        /// <summary>
        /// The method is async only in signature: the work runs synchronously and usuario is used
        /// only for the log entry. The saves run one after another, so if a later call throws, the
        /// earlier Salvar calls have already run.
        /// </summary>
        public async Task<ExecutionResponse> SalvarConfiguracoes(Models.SdSettingsResponse model, string usuario)
        {
            // The response starts as a failure and becomes a success only after every save and the
            // log call.
            var response = new ExecutionResponse(false);
            try
            {
                ConfiguracaoService configuracaoService = new ConfiguracaoService(null, Db);

                // bool.ToString gives "True" or "False". The int settings below are written as
                // digits, for example 30 becomes "30".
                configuracaoService.Salvar(ParametrosEnum.SdAtivo, model.Ativo.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdTempoLimiteEmMinutos, model.TempoLimiteEmMinutos.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdAutoAgrupamentoAposSelecionar, model.AutoAgrupamentoAposSelecionar.ToString());
                // PinSize and GrupoSugerirPor are strings already. Calling ToString on a null
                // value throws, which makes the save fail at this point.
                configuracaoService.Salvar(ParametrosEnum.SdPinSize, model.PinSize.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdTempoAtualizacaoEmSegundos, model.TempoAtualizacaoEmSegundos.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdGrupoSugerirPor, model.GrupoSugerirPor.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdGrupoDistanciaMaximaEmMetros, model.GrupoDistanciaMaximaEmMetros.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdGrupoDistanciaUnificarEmMetros, model.GrupoDistanciaUnificarEmMetros.ToString());
                configuracaoService.Salvar(ParametrosEnum.SdGrupoQtdPedidosPadrao, model.GrupoQtdPedidosPadrao.ToString());
                // These two strings are passed as they are, so a null value reaches Salvar
                // unchanged.
                configuracaoService.Salvar(ParametrosEnum.SdMomentoImpressao, model.MomentoImpressao);
                configuracaoService.Salvar(ParametrosEnum.SdRotaProvider, model.RotaProvider);
                // This value is passed as a bool rather than a string, so the Salvar overload that
                // accepts it decides its stored form.
                configuracaoService.Salvar(ParametrosEnum.SdAgruparSomenteProntos, model.AgruparSomenteProntos);

                // Only the on or off state is logged, together with the user. Nothing is logged
                // when Logger is null.
                Logger?.WriteInfo(model.Ativo ? "Ativo" : "Inativo", usuario);

                response.Success = true;
            }
            catch (Exception ex)
            {
                response.Success = false;
                response.ErrorMessage = ex.GetInnerMostExceptionMessage();
            }
            // Task.FromResult wraps a result that is already complete, so the await finishes at
            // once.
            return await Task.FromResult(response);
        }
    }
}
