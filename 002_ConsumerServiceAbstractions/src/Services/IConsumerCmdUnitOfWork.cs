/*
 * Groups the command-side repositories and a connection string behind one unit of work.
 * IConsumerUnitOfWork is its counterpart for the ordinary repositories, and IUnitOptions carries
 * one of each as CmdUnit and Unit. Every member is getter-only, so callers read repositories from
 * the unit and cannot swap them.
 */
using Consumer.Abstractions.Data.V2;
using Consumer.ServiceAbstractions.RepositoriesCmd;

namespace Consumer.ServiceAbstractions.Services
{
    public interface IConsumerCmdUnitOfWork : IUnitOfWork
    {
        string ConnectionString { get; }

        ICaixaCmdRepository CaixaCmd { get; }
        IClearCmdRepository ClearCmd { get; }
        IConfigCmdRepository ConfigCmd { get; }
        IConfiguracaoCmdRepository ConfiguracaoCmd { get; }
        IConfiguracaoTextoCmdRepository ConfiguracaoTextoCmd { get; }
        IConnectCmdRepository ConnectCmd { get; }
        IConsolidadoCmdRepository ConsolidadoCmd { get; }
        IContatoCmdRepository ContatoCmd { get; }
        IContatoConsolidadoCmdRepository ContatoConsolidadoCmd { get; }
        ICrmCampanhaClienteCmdRepository CrmCampanhaClienteCmd { get; }
        ICrmCmdRepository CrmCmd { get; }
        IDbCmdRepository DbCmd { get; }
        IDHCmdRepository DeliveryHub { get; }
        /// <summary>
        /// FilaMensagem and FilaSincronizacao share names with IConsumerUnitOfWork properties but
        /// return Cmd repository types, so the unit a call goes through decides which repository
        /// runs.
        /// </summary>
        IFilaMensagemCmdRepository FilaMensagem { get; }
        IFilaSincronizacaoCmdRepository FilaSincronizacao { get; }
        IMeldaNiaGuidCmdRepository MeldaNiaGuidCmd { get; }
        INFXmlCmdRepository NFXmlCmd { get; }
        INfceCmdRepository NfceCmd { get; }
        INfeCmdRepository NfeCmd { get; }
        IOrderIntegrationCmdRepository OrderIntegrationCmd { get; }
        IPedidoCmdRepository PedidoCmd { get; }
        IPedidoItemCmdRepository PedidoItemCmd { get; }
        IVendaCmdRepository VendaCmd { get; }
    }
}
