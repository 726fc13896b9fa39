/*
 * Gives command-side code one object from which to reach every command repository, plus the
 * connection string and transaction flag of the base command unit of work. Each repository is
 * created on the first read of its property, given the base class's Connection value, and cached
 * in a private field, so later reads return that same instance. Nothing is built up front, so a
 * repository that is never read is never created. UnitOptions builds one of these per instance
 * with FbConnection as the connection type.
 */
using System.Data.Common;
using Consumer.Abstractions.Data.V2;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using Consumer.ServiceAbstractions.Services;
using FirebirdSql.Data.FirebirdClient;
using CALVONO.Common.Data.Command.Patterns.V2;
using CALVONO.Common.Data.Command.Patterns.V2.Repositories;

namespace Consumer.Services.Infra
{
    /// <summary>
    /// The new() constraint requires TConnection to have a public parameterless constructor, which
    /// FbConnection has. The class keeps no state of its own beyond the cached repositories.
    /// Connection, ConnectionString and TransactionExists are used here without being declared, so
    /// they come from CmdUnitOfWork.
    /// </summary>
    public class ConsumerUnitOfWorkCmd<TConnection> : CmdUnitOfWork<TConnection>, IConsumerCmdUnitOfWork, Abstractions.Data.V2.IUnitOfWork where TConnection : DbConnection, new()
    {
        /// <summary>
        /// Backing fields for the lazily built repositories. Each stays null until its property is
        /// first read and is only ever assigned in that getter, so a unit keeps the same repository
        /// objects for its whole life.
        /// </summary>
        private ICaixaCmdRepository repCaixaCmd;
        private ICatalogoOnlineCmdRepository repCatalogoOnline;
        private IClearCmdRepository repClear;
        private IComboItemCmdRepository repComboItem;
        private IComboItemOpcaoCmdRepository repComboItemOpcao;
        private IConfigCmdRepository repConfig;
        private IConfiguracaoCmdRepository repConfiguracaoCmd;
        private IConfiguracaoTextoCmdRepository repConfiguracaoTextoCmd;
        /// <summary>
        /// Field names don't always match property names: repConnectConfig backs ConnectCmd, repDH
        /// backs DeliveryHub and repClear backs ClearCmd.
        /// </summary>
        private IConnectCmdRepository repConnectConfig;
        private IConsolidadoCmdRepository repConsolidado;
        private IContatoCmdRepository repContato;
        private IContatoConsolidadoCmdRepository repContatoConsolidado;
        private ICrmCampanhaClienteCmdRepository repCrmCampanhaCliente;
        private ICrmCmdRepository repCrmCmd;
        private IDbCmdRepository repDbCmd;
        private IDHCmdRepository repDH;
        private IEtiquetaCmdRepository repEtiqueta;
        private IFilaMensagemCmdRepository repFilaMensagem;
        private IFilaSincronizacaoCmdRepository repFilaSincronizacao;
        private INFXmlCmdRepository repNFXmlCmd;
        private INfceCmdRepository repNfceCmd;
        private INfeCmdRepository repNfeCmd;
        private IMeldaNiaGuidCmdRepository repMeldaNiaGuidCmd;
        private IOrderIntegrationCmdRepository repOrderIntegrationCmd;
        private IPedidoCmdRepository repPedidoCmd;
        private IPedidoItemCmdRepository repPedidoItemCmd;
        private IProdutoCmdRepository repProduto;
        private IProdutoDetalheCmdRepository repProdutoDetalhe;
        private IProdutoPersonalizadoCmdRepository repProdutoPersonalizado;
        private IProdutoTamanhoCmdRepository repProdutoTamanho;
        private IVendaCmdRepository repVendaCmd;
        private IWizardCmdRepository repWizard;
        private IWizardOpcaoCmdRepository repWizardOpcao;
        private IWizardPerguntaCmdRepository repWizardPergunta;

        /// <summary>
        /// No repository is built here; each one waits until its property is first read.
        /// </summary>
        public ConsumerUnitOfWorkCmd(string connectionString) :base(connectionString) { }

        //Repositorios
        public ICaixaCmdRepository    CaixaCmd             { get { return repCaixaCmd                   ?? (repCaixaCmd             = new RepositoriesCmd.CaixaCmdRepository(this.Connection)); } }
        /// <summary>
        /// Each getter uses ?? so the assignment on the right runs only while the field is null.
        /// The first read of CatalogoOnline creates the repository with the Connection value of
        /// that moment and stores it, and every later read returns the stored object. A repository
        /// created before Connection changes keeps the object it was given.
        /// </summary>
        public ICatalogoOnlineCmdRepository CatalogoOnline { get { return repCatalogoOnline              ?? (repCatalogoOnline           = new RepositoriesCmd.CatalogoOnlineCmdRepository(this.Connection)); } }
        public IClearCmdRepository   ClearCmd             { get { return repClear                      ?? (repClear                = new RepositoriesCmd.ClearCmdRepository(this.Connection)); } }
        public IConfigCmdRepository  ConfigCmd            { get { return repConfig                     ?? (repConfig               = new RepositoriesCmd.ConfigCmdRepository(this.Connection)); } }
        public IConfiguracaoCmdRepository ConfiguracaoCmd { get { return repConfiguracaoCmd            ?? (repConfiguracaoCmd      = new RepositoriesCmd.ConfiguracaoCmdRepository(this.Connection)); } }
        public IConfiguracaoTextoCmdRepository ConfiguracaoTextoCmd { get { return repConfiguracaoTextoCmd ?? (repConfiguracaoTextoCmd      = new RepositoriesCmd.ConfiguracaoTextoCmdRepository(this.Connection)); } }
        public IConnectCmdRepository ConnectCmd           { get { return repConnectConfig              ?? (repConnectConfig        = new RepositoriesCmd.ConnectCmdRepository(this.Connection)); } }
        public IConsolidadoCmdRepository ConsolidadoCmd   { get { return repConsolidado                ?? (repConsolidado          = new RepositoriesCmd.ConsolidadoCmdRepository(this.Connection)); } }
        public IContatoCmdRepository ContatoCmd           { get { return repContato                    ?? (repContato              = new RepositoriesCmd.ContatoCmdRepository(this.Connection)); } }
        public IContatoConsolidadoCmdRepository ContatoConsolidadoCmd { get { return repContatoConsolidado ?? (repContatoConsolidado    = new RepositoriesCmd.ContatoConsolidadoCmdRepository(this.Connection)); } }
        public ICrmCampanhaClienteCmdRepository CrmCampanhaClienteCmd { get { return repCrmCampanhaCliente ?? (repCrmCampanhaCliente    = new RepositoriesCmd.CrmCampanhaClienteCmdRepository(this.Connection)); } }
        public ICrmCmdRepository     CrmCmd               { get { return repCrmCmd                     ?? (repCrmCmd               = new RepositoriesCmd.CrmCmdRepository(this.Connection)); } }
        /// <summary>
        /// DbCmd is the repository that DbService calls for the server date and time, server
        /// version, server mode and statement list.
        /// </summary>
        public IDbCmdRepository      DbCmd                { get { return repDbCmd                      ?? (repDbCmd                = new RepositoriesCmd.DbCmdRepository(this.Connection)); } }
        /// <summary>
        /// DeliveryHub breaks the ...Cmd naming pattern but is built the same way and cached in
        /// repDH.
        /// </summary>
        public IDHCmdRepository      DeliveryHub          { get { return repDH                         ?? (repDH                   = new RepositoriesCmd.DHCmdRepository(this.Connection)); } }
        public IEtiquetaCmdRepository Etiqueta            { get { return repEtiqueta                   ?? (repEtiqueta             = new RepositoriesCmd.EtiquetaCmdRepository(this.Connection)); } }
        public IFilaMensagemCmdRepository FilaMensagem    { get { return repFilaMensagem               ?? (repFilaMensagem         = new RepositoriesCmd.FilaMensagemCmdRepository(this.Connection)); } }
        public IFilaSincronizacaoCmdRepository FilaSincronizacao { get { return repFilaSincronizacao     ?? (repFilaSincronizacao    = new RepositoriesCmd.FilaSincronizacaoCmdRepository(this.Connection)); } }
        public IMeldaNiaGuidCmdRepository MeldaNiaGuidCmd { get { return repMeldaNiaGuidCmd ?? (repMeldaNiaGuidCmd = new RepositoriesCmd.MeldaNiaGuidCmdRepository(this.Connection)); } }
        public INFXmlCmdRepository   NFXmlCmd             { get { return repNFXmlCmd                   ?? (repNFXmlCmd             = new RepositoriesCmd.NFXmlCmdRepository(this.Connection)); } }
        public INfceCmdRepository    NfceCmd              { get { return repNfceCmd                    ?? (repNfceCmd              = new RepositoriesCmd.NfceCmdRepository(this.Connection)); } }
        public INfeCmdRepository     NfeCmd               { get { return repNfeCmd                     ?? (repNfeCmd               = new RepositoriesCmd.NfeCmdRepository(this.Connection)); } }
        public IOrderIntegrationCmdRepository OrderIntegrationCmd { get { return repOrderIntegrationCmd ?? (repOrderIntegrationCmd  = new RepositoriesCmd.OrderIntegrationCmdRepository(this.Connection)); } }
        /// <summary>
        /// PedidoCmd and PedidoItemCmd are separate, independently cached objects. Both are built
        /// from the base Connection property.
        /// </summary>
        public IPedidoCmdRepository PedidoCmd             { get { return repPedidoCmd ?? (repPedidoCmd = new RepositoriesCmd.PedidoCmdRepository(this.Connection)); } }
        public IPedidoItemCmdRepository PedidoItemCmd     { get { return repPedidoItemCmd ?? (repPedidoItemCmd = new RepositoriesCmd.PedidoItemCmdRepository(this.Connection)); } }
        public IVendaCmdRepository VendaCmd               { get { return repVendaCmd ?? (repVendaCmd = new RepositoriesCmd.VendaCmdRepository(this.Connection)); } }
        /// <summary>
        /// The combo, product and wizard properties drop the Cmd suffix from their names but follow
        /// the same create-on-first-read rule.
        /// </summary>
        public IComboItemCmdRepository ComboItem { get { return repComboItem ?? (repComboItem = new RepositoriesCmd.ComboItemCmdRepository(this.Connection)); } }
        public IComboItemOpcaoCmdRepository ComboItemOpcao { get { return repComboItemOpcao ?? (repComboItemOpcao = new RepositoriesCmd.ComboItemOpcaoCmdRepository(this.Connection)); } }
        public IProdutoCmdRepository Produto { get { return repProduto ?? (repProduto = new RepositoriesCmd.ProdutoCmdRepository(this.Connection)); } }
        public IProdutoDetalheCmdRepository ProdutoDetalhe { get { return repProdutoDetalhe ?? (repProdutoDetalhe = new RepositoriesCmd.ProdutoDetalheCmdRepository(this.Connection)); } }
        public IProdutoPersonalizadoCmdRepository ProdutoPersonalizado { get { return repProdutoPersonalizado ?? (repProdutoPersonalizado = new RepositoriesCmd.ProdutoPersonalizadoCmdRepository(this.Connection)); } }
        public IProdutoTamanhoCmdRepository ProdutoTamanho { get { return repProdutoTamanho ?? (repProdutoTamanho = new RepositoriesCmd.ProdutoTamanhoCmdRepository(this.Connection)); } }
        //Wizard
        public IWizardCmdRepository Wizard
        {
            get
            {
                // Written as an if instead of ?? with the same effect: the repository is created
                // with the base Connection on the first read and returned from the field
                // afterwards.
                if (repWizard == null)
                    repWizard = new RepositoriesCmd.WizardCmdRepository(Connection);

                return repWizard;
            }
        }
        public IWizardOpcaoCmdRepository WizardOpcao
        {
            get
            {
                if (repWizardOpcao == null)
                    repWizardOpcao = new RepositoriesCmd.WizardOpcaoCmdRepository(Connection);

                return repWizardOpcao;
            }
        }
        public IWizardPerguntaCmdRepository WizardPergunta
        {
            get
            {
                if (repWizardPergunta == null)
                    repWizardPergunta = new RepositoriesCmd.WizardPerguntaCmdRepository(Connection);

                return repWizardPergunta;
            }
        }

        /// <summary>
        /// Explicit implementation, so this member is reached only through an
        /// IConsumerCmdUnitOfWork reference. It returns the inherited ConnectionString unchanged.
        /// </summary>
        string IConsumerCmdUnitOfWork.ConnectionString
        {
            get
            {
                return ConnectionString;
            }
        }

        /// <summary>
        /// Explicit implementation that forwards the inherited TransactionExists value, so code
        /// typed as Abstractions.Data.V2.IUnitOfWork can query the command unit. The fully
        /// qualified name keeps it apart from any other IUnitOfWork in the imported namespaces.
        /// </summary>
        bool Abstractions.Data.V2.IUnitOfWork.TransactionExists
        {
            get
            {
                return TransactionExists;
            }
        }
    }
}
