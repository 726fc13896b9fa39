/*
 * Keeps one lazily loaded copy of each configuration section in static fields, so every caller in
 * the process shares the same instances and the service is queried only when needed. Initialize
 * must run first: it stores the logger and database settings that CreateConfiguracaoService hands
 * to a new ServiceFactory on each load. Most Get methods load their section when the cached field
 * is null or force is true, call ThrowWhenFalse on the response, then store and return the model.
 * Refresh nulls every cached section and each Clear method nulls one, so the next Get for it
 * reloads.
 */
using Consumer.CommonObjects.Logging;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.Utils.Extensions.Responses;
using System.ComponentModel;

namespace Consumer.Services.V20
{
	/// <summary>
	/// Caches the configuration sections loaded through the configuration service.
	/// </summary>
	public static class ConfiguracaoFlyweight
	{
		/// <summary>
		/// Passed only to the ServiceFactory built in CreateConfiguracaoService; it stays null
		/// until Initialize runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private static ILogger logger;

		/// <summary>
		/// Null until Initialize runs; IsInitialized reports on this field alone.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private static DbAccessSettings dbSettings;

		/// <summary>
		/// Each section field is null when the section has not been loaded yet or has been cleared,
		/// and a null field makes the matching Get reload it.
		/// </summary>
		private static SistemaConfig configSistema;
		private static AppEntregadorConfig configAppEntregador;
		private static BackupConfig configBackup;
		private static CatalogoOnlineConfig configCatalogoOnline;
		private static ChatConfig configChat;
		private static ChatBotConfig configChatBot;
		private static ConnectConfig configConnect;
		private static CrmConfig configCrm;
		private static CupomConfig configCupom;
		/// <summary>
		/// Despite its name, this field caches the Estabelecimento section read by
		/// GetEstabelecimentoConfig, and Refresh clears it under this name.
		/// </summary>
		private static EstabelecimentoConfig configEndereco;
		private static EstoqueConfig configEstoque;
		private static FiscalConfig configFiscal;
		private static FiscalSyncConfig configFiscalSync;
		private static GorjetaConfig configGorjeta;
		private static ImpressaoConfig configImpressao;
		private static IntegracaoConfig configIntegracao;
		private static IvaConfig configIva;
		private static LicencaConfig configLicenca;
		private static MapaConfig configMapa;
		private static MeldaNiaConfig configMeldaNia;
		private static MonitorPreparoConfig configMonitorPreparo;
		private static PagamentoConfig configPagamento;
		private static PedidoConfig configPedido;
		private static PedidoSenhaConfig configPedidoSenha;
		private static ProdutoConfig configProduto;
		private static SmartDeliveryConfig configSmartDelivery;
		private static TotemConfig configTotem;
		private static PixConfig configPix;

		/// <summary>
		/// Only dbSettings is checked, so Initialize with a null logger still counts as
		/// initialized, while Initialize with null settings leaves this false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsInitialized => (dbSettings != null);

		/// <summary>
		/// A new factory and service are built on every call and nothing is reused between loads;
		/// before Initialize both constructor arguments are null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IConfiguracaoService CreateConfiguracaoService() =>
			new ServiceFactory(logger, dbSettings).CriarConfiguracaoService();

		/// <summary>
		/// Cached sections are left in place, so calling this again with other settings keeps
		/// sections loaded under the earlier settings until Refresh or a forced Get replaces them.
		/// </summary>
		public static void Initialize(ILogger log, DbAccessSettings settings)
		{
			logger = log;
			dbSettings = settings;
		}

		/// <summary>
		/// Nothing is reloaded here; each section is fetched again only when its Get method is next
		/// called. The logger and database settings are kept.
		/// </summary>
		public static void Refresh()
		{
			configSistema = null;
			configAppEntregador = null;
			configBackup = null;
			configCatalogoOnline = null;
			configChat = null;
			configChatBot = null;
			configConnect = null;
			configCrm = null;
			configCupom = null;
			configEndereco = null;
			configEstoque = null;
			configFiscal = null;
			configFiscalSync = null;
			configGorjeta = null;
			configImpressao = null;
			configIntegracao = null;
			configIva = null;
			configLicenca = null;
			configMapa = null;
			configMeldaNia = null;
			configMonitorPreparo = null;
			configPagamento = null;
			configPedido = null;
			configPedidoSenha = null;
			configProduto = null;
			configSmartDelivery = null;
			configTotem = null;
			configPix = null;
		}

		/// <summary>
		/// Single-section clear methods exist only for the sections below; any other section can be
		/// dropped only through Refresh or by calling its Get with force.
		/// </summary>
		public static void ClearAppEntregadorConfig()
		{
			configAppEntregador = null;
		}

		public static void ClearCatalogoOnlineConfig()
		{
			configCatalogoOnline = null;
		}

		public static void ClearChatBotConfig()
		{
			configChatBot = null;
		}

		public static void ClearFiscalConfig()
		{
			configFiscal = null;
		}

		public static void ClearIntegracaoConfig()
		{
			configIntegracao = null;
		}

		public static void ClearMeldaNiaConfig()
		{
			configMeldaNia = null;
		}

		public static void ClearPixConfig()
		{
			configPix = null;
		}

		public static void ClearProdutoConfig()
		{
			configProduto = null;
		}

		public static void ClearTotemConfig()
		{
			configTotem = null;
		}

		/// <summary>
		/// Example: the first call queries the service and caches the model, a second call returns
		/// that same instance, and a call with force set to true queries again and replaces the
		/// field even when it is not null.
		/// </summary>
		public static SistemaConfig GetSistemaConfig(bool force = false)
		{
			if (configSistema is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigSistema();
				// The field is assigned only after ThrowWhenFalse returns, so if it throws, the
				// value cached earlier, or null, stays in place.
				sc.ThrowWhenFalse();
				// If the response carries a null Model, the field stays null and every later call
				// queries the service again.
				configSistema = sc.Model;
			}

			return configSistema;
		}

		public static AppEntregadorConfig GetAppEntregadorConfig(bool force = false)
		{
			if (configAppEntregador is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigAppEntregador();
				sc.ThrowWhenFalse();
				configAppEntregador = sc.Model;
			}

			return configAppEntregador;
		}

		public static BackupConfig GetBackupConfig(bool force = false)
		{
			if (configBackup is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigBackup();
				sc.ThrowWhenFalse();
				configBackup = sc.Model;
			}

			return configBackup;
		}

		public static CatalogoOnlineConfig GetCatalogoOnlineConfig(bool force = false)
		{

			// This follows the same load-or-reuse rule as the other sections;
			// ClearCatalogoOnlineConfig can reset it on its own.
			if (configCatalogoOnline is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigCatalogoOnline();
				sc.ThrowWhenFalse();
				configCatalogoOnline = sc.Model;
			}

			return configCatalogoOnline;
		}

		public static ChatConfig GetChatConfig(bool force = false)
		{
			if (configChat is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigChat();
				sc.ThrowWhenFalse();
				configChat = sc.Model;
			}

			return configChat;
		}

		public static ChatBotConfig GetChatBotConfig(bool force = false)
		{
			if (configChatBot is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigChatBot();
				sc.ThrowWhenFalse();
				configChatBot = sc.Model;
			}

			return configChatBot;
		}

		public static ConnectConfig GetConnectConfig(bool force = false)
		{
			if (configConnect is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigConnect();
				sc.ThrowWhenFalse();
				configConnect = sc.Model;
			}

			return configConnect;
		}

		public static CrmConfig GetCrmConfig(bool force = false)
		{
			if (configCrm is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigCrm();
				sc.ThrowWhenFalse();
				configCrm = sc.Model;
			}

			return configCrm;
		}

		public static CupomConfig GetCupomConfig(bool force = false)
		{
			if (configCupom is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigCupom();
				sc.ThrowWhenFalse();
				configCupom = sc.Model;
			}

			return configCupom;
		}

		public static EstabelecimentoConfig GetEstabelecimentoConfig(bool force = false)
		{
			// The result is stored in configEndereco, the field that ClearEstabelecimento-style
			// resets would have to target, and Refresh nulls it with the rest.
			if (configEndereco is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigEstabelecimento();
				sc.ThrowWhenFalse();
				configEndereco = sc.Model;
			}

			return configEndereco;
		}

		public static EstoqueConfig GetEstoqueConfig(bool force = false)
		{
			if (configEstoque is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigEstoque();
				sc.ThrowWhenFalse();
				configEstoque = sc.Model;
			}

			return configEstoque;
		}

		public static FiscalConfig GetFiscalConfig(bool force = false)
		{
			if (configFiscal is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigFiscal();
				sc.ThrowWhenFalse();
				configFiscal = sc.Model;
			}

			return configFiscal;
		}

		public static FiscalSyncConfig GetFiscalSyncConfig(bool force = false)
		{
			if (configFiscalSync is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigFiscalSync();
				sc.ThrowWhenFalse();
				configFiscalSync = sc.Model;
			}

			return configFiscalSync;
		}

		public static GorjetaConfig GetGorjetaConfig(bool force = false)
		{
			if (configGorjeta is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigGorjeta();
				sc.ThrowWhenFalse();
				configGorjeta = sc.Model;
			}

			return configGorjeta;
		}

		public static ImpressaoConfig GetImpressaoConfig(bool force = false)
		{
			if (configImpressao is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigImpressao();
				sc.ThrowWhenFalse();
				configImpressao = sc.Model;
			}

			return configImpressao;
		}

		/// <summary>
		/// This section has no static field and is never cached: every call queries the service
		/// with maquinaID and returns the model directly.
		/// </summary>
		public static ImpressaoLocalConfig GetImpressaoLocalConfig(string maquinaID, bool force = false)
		{
			// The per-machine lookup happens here on every call, so results for different
			// maquinaID values never overwrite one another.
			var sc = CreateConfiguracaoService().RetornarConfigImpressaoLocal(maquinaID);
			sc.ThrowWhenFalse();

			return sc.Model;
		}

		public static IntegracaoConfig GetIntegracaoConfig(bool force = false)
		{
			if (configIntegracao is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigIntegracao();
				sc.ThrowWhenFalse();
				configIntegracao = sc.Model;
			}

			return configIntegracao;
		}

		public static IvaConfig GetIvaConfig(bool force = false)
		{
			if (configIva is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigIva();
				sc.ThrowWhenFalse();
				configIva = sc.Model;
			}

			return configIva;
		}

		public static LicencaConfig GetLicencaConfig(bool force = false)
		{
			if (configLicenca is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigLicenca();
				sc.ThrowWhenFalse();
				configLicenca = sc.Model;
			}

			return configLicenca;
		}

		public static MapaConfig GetMapaConfig(bool force = false)
		{
			if (configMapa is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigMapa();
				sc.ThrowWhenFalse();
				configMapa = sc.Model;
			}

			return configMapa;
		}

		/// <summary>
		/// Unlike the other sections, throwWhenNull lets a caller skip the response check.
		/// </summary>
		public static MeldaNiaConfig GetMeldaNiaConfig(bool force = false, bool throwWhenNull = true)
		{
			if (configMeldaNia is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigMeldaNia();
				// When throwWhenNull is false, the model is stored whatever the response held; if
				// it is null, the field stays null and the next call queries the service again.
				if (throwWhenNull)
					sc.ThrowWhenFalse();
				configMeldaNia = sc.Model;
			}

			return configMeldaNia;
		}

		public static MonitorPreparoConfig GetMonitorPreparoConfig(bool force = false)
		{
			if (configMonitorPreparo is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigMonitorPreparo();
				sc.ThrowWhenFalse();
				configMonitorPreparo = sc.Model;
			}

			return configMonitorPreparo;
		}

		public static PedidoConfig GetPedidoConfig(bool force = false)
		{
			if (configPedido is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigPedido();
				sc.ThrowWhenFalse();
				configPedido = sc.Model;
			}

			return configPedido;
		}

		public static PedidoSenhaConfig GetPedidoSenhaConfig(bool force = false)
		{
			if (configPedidoSenha is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigPedidoSenha();
				sc.ThrowWhenFalse();
				configPedidoSenha = sc.Model;
			}

			return configPedidoSenha;
		}

		public static ProdutoConfig GetProdutoConfig(bool force = false)
		{
			if (configProduto is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigProduto();
				sc.ThrowWhenFalse();
				configProduto = sc.Model;
			}

			return configProduto;
		}

		public static PagamentoConfig GetPagamentoConfig(bool force = false)
		{
			if (configPagamento is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigPagamento();
				sc.ThrowWhenFalse();
				configPagamento = sc.Model;
			}

			return configPagamento;
		}

		public static SmartDeliveryConfig GetSmartDeliveryConfig(bool force = false)
		{
			if (configSmartDelivery is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigSmartDelivery();
				sc.ThrowWhenFalse();
				configSmartDelivery = sc.Model;
			}

			return configSmartDelivery;
		}

		public static TotemConfig GetTotemConfig(bool force = false)
		{
			if (configTotem is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigTotem();
				sc.ThrowWhenFalse();
				configTotem = sc.Model;
			}

			return configTotem;
		}

		/// <summary>
		/// Pix follows the same cached pattern, and ClearPixConfig can reset it without dropping
		/// the other sections.
		/// </summary>
		public static PixConfig GetPixConfig(bool force = false)
		{
			if (configPix is null || force)
			{
				var sc = CreateConfiguracaoService().RetornarConfigPix();
				sc.ThrowWhenFalse();
				configPix = sc.Model;
			}

			return configPix;
		}
	}
}
