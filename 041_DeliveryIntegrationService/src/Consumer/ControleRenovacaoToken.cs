using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Logging;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using System;

namespace DeliveryIntegration.Service.Consumer
{
    /// <summary>
    /// Controla a renovação do token de uma integração: depois de falhas passageiras espera um
    /// tempo crescente antes de tentar de novo; uma recusa definitiva marca a integração como
    /// desconectada até uma nova autorização. As exceções devolvidas levam o nome do provider em
    /// Origem.
    /// </summary>
    public class ControleRenovacaoToken
    {
        /// <summary>Espera após a 1ª, 2ª, 3ª e demais falhas seguidas.</summary>
        private static readonly TimeSpan[] Esperas =
        {
            TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30)
        };

        private readonly short _providerId;
        private readonly string _nomeProvider;
        private readonly IAppSettingsService _appSettingsService;
        private readonly ILogger _logger;
        private readonly object _lock = new object();

        private int _falhasSeguidas;
        private DateTime? _esperarAte;

        public ControleRenovacaoToken(short providerId, string nomeProvider, IAppSettingsService appSettingsService, ILogger logger)
        {
            _providerId = providerId;
            _nomeProvider = nomeProvider;
            _appSettingsService = appSettingsService;
            _logger = logger;
        }

        /// <summary>Fim da espera em curso, ou nulo quando a renovação está liberada.</summary>
        public DateTime? EsperarAte
        {
            get { lock (_lock) return _esperarAte; }
        }

        /// <summary>Lança IntegracaoDesconectadaException quando há marca de desconexão.</summary>
        public void GarantirConectado(DesconexaoModel desconexao)
        {
            if (desconexao != null)
                throw new IntegracaoDesconectadaException(_nomeProvider,
                    $"A integração com a {_nomeProvider} está desconectada desde {desconexao.Data:dd/MM/yyyy HH:mm} ({desconexao.Motivo}). Autorize a integração novamente.");
        }

        /// <summary>Lança IntegrationApiException enquanto durar a espera após falhas.</summary>
        public void GarantirForaDaEspera()
        {
            DateTime? ate = EsperarAte;
            if (ate.HasValue && ate.Value > DateTime.Now)
                throw new IntegrationApiException(message: $"A renovação do token da {_nomeProvider} está em espera até {ate.Value:HH:mm:ss} após falhas seguidas.")
                {
                    Origem = _nomeProvider
                };
        }

        /// <summary>
        /// Conta a falha, inicia a espera correspondente e devolve a exceção a lançar.
        /// </summary>
        public IntegrationApiException RegistrarFalhaTransitoria(int? statusCode, Exception erro)
        {
            DateTime ate;
            lock (_lock)
            {
                _falhasSeguidas++;
                ate = DateTime.Now + Esperas[Math.Min(_falhasSeguidas, Esperas.Length) - 1];
                _esperarAte = ate;
            }

            string mensagem = $"Falha ao renovar o token da {_nomeProvider}{(statusCode.HasValue ? $" (HTTP {statusCode})" : "")}: {erro?.Message}";
            _logger?.WriteAlert($"{mensagem} Nova tentativa após {ate:HH:mm:ss}.");

            return new IntegrationApiException(statusCode, null, mensagem, false, null, false, erro) { Origem = _nomeProvider };
        }

        /// <summary>
        /// Grava a marca de desconexão para a loja e devolve a exceção a lançar.
        /// </summary>
        public IntegracaoDesconectadaException RegistrarRecusa(string merchantId, string mensagem, Exception erro)
        {
            _appSettingsService?.RegistrarDesconexao(_providerId, new DesconexaoModel
            {
                Data = DateTime.Now,
                Motivo = mensagem,
                MerchantId = merchantId
            });
            _logger?.WriteAlert($"[{_nomeProvider}] Integração desconectada: {mensagem}");

            return new IntegracaoDesconectadaException(_nomeProvider, mensagem, erro);
        }

        /// <summary>Token renovado: zera as falhas e a espera.</summary>
        public void RegistrarSucesso() => ReiniciarEspera();

        /// <summary>Libera a renovação na hora (nova autorização).</summary>
        public void ReiniciarEspera()
        {
            lock (_lock)
            {
                _falhasSeguidas = 0;
                _esperarAte = null;
            }
        }
    }
}
