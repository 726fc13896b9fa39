/*
 * Exposes the application's persistent entities through an Entity Framework 6 context, with one
 * DbSet property per entity type. Callers read rows by running LINQ queries over these sets, stage
 * inserts and deletes through the same sets, and then call SaveChanges on the context to write
 * every pending change. Each context instance keeps its own change tracker, so an entity loaded by
 * one instance is unknown to another. Every entity type listed here becomes part of the model that
 * EF builds for this context, so each one needs a matching table in the database.
 */
using CALVONO.Consumer.Data.Entities;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace CALVONO.Consumer.Data.Context
{
    public partial class ConsumerContext : DbContext
    {
        /// <summary>
        /// Each set is virtual so that a test double or mocking library can override it with an
        /// in-memory fake. Each set also has a public setter, because EF6 uses that setter to
        /// assign the set when the context is constructed. Without a public setter the property
        /// would stay null.
        /// </summary>
        public virtual DbSet<ACESSO> ACESSO { get; set; }
        public virtual DbSet<ACESSOSERVIDOR> ACESSOSERVIDOR { get; set; }
        /// <summary>
        /// AGENDA and AGENDADIA are separate sets. A query on one returns only its own entity type.
        /// Rows from the other set need their own query, or an Include over a navigation property
        /// if the entity declares one.
        /// </summary>
        public virtual DbSet<AGENDA> AGENDA { get; set; }
        public virtual DbSet<AGENDADIA> AGENDADIA { get; set; }
        public virtual DbSet<APPDELIVERYCONFIG> APPDELIVERYCONFIG { get; set; }
        public virtual DbSet<APPS> APPS { get; set; }
        public virtual DbSet<BALANCACONFIG> BALANCACONFIG { get; set; }
        public virtual DbSet<BINACONFIG> BINACONFIG { get; set; }
        /// <summary>
        /// Calling Add on a set such as CAIXA only marks the entity as Added in the tracker.
        /// Nothing reaches the database until SaveChanges runs on this same context instance.
        /// </summary>
        public virtual DbSet<CAIXA> CAIXA { get; set; }
        public virtual DbSet<CAIXAOPERACAO> CAIXAOPERACAO { get; set; }
        public virtual DbSet<CAMPANHA> CAMPANHA { get; set; }
        public virtual DbSet<CAMPANHACONTATO> CAMPANHACONTATO { get; set; }
        public virtual DbSet<CAMPANHAEXTRATO> CAMPANHAEXTRATO { get; set; }
        public virtual DbSet<CAMPANHAITENSCOMPRA> CAMPANHAITENSCOMPRA { get; set; }
        public virtual DbSet<CAMPANHAITENSTROCA> CAMPANHAITENSTROCA { get; set; }
        public virtual DbSet<CANALENVIO> CANALENVIO { get; set; }
        public virtual DbSet<CATEGORIACONTAS> CATEGORIACONTAS { get; set; }
        /// <summary>
        /// Each property name matches its entity type name, so code reads a set directly, for
        /// example context.CFOP.Where(...). Renaming a property breaks those callers but does not
        /// rename the mapped table.
        /// </summary>
        public virtual DbSet<CFOP> CFOP { get; set; }
        public virtual DbSet<CLIENTEINTEGRACAO> CLIENTEINTEGRACAO { get; set; }
        public virtual DbSet<CLIENTEORIGEM> CLIENTEORIGEM { get; set; }
        public virtual DbSet<COMBOITEM> COMBOITEM { get; set; }
        public virtual DbSet<COMBOITEMOPCAO> COMBOITEMOPCAO { get; set; }
        public virtual DbSet<COMPLEMENTOS> COMPLEMENTOS { get; set; }
        public virtual DbSet<CONFIGICMS> CONFIGICMS { get; set; }
        public virtual DbSet<CONFIGLOCAL> CONFIGLOCAL { get; set; }
        public virtual DbSet<CONFIGNFCE> CONFIGNFCE { get; set; }
        public virtual DbSet<CONFIGURACAO> CONFIGURACAO { get; set; }
        public virtual DbSet<CONFIGURACAOTEXTO> CONFIGURACAOTEXTO { get; set; }
        public virtual DbSet<CONNECTCONFIG> CONNECTCONFIG { get; set; }
        public virtual DbSet<CONNECTLOG> CONNECTLOG { get; set; }
        public virtual DbSet<CONTACORRENTE> CONTACORRENTE { get; set; }
        public virtual DbSet<CONTASBANCARIAS> CONTASBANCARIAS { get; set; }
        public virtual DbSet<CONTASPAGAR> CONTASPAGAR { get; set; }
        public virtual DbSet<CONTATOS> CONTATOS { get; set; }
        /// <summary>
        /// CONTATOS and CONTATOCONSOLIDADO are distinct entity types with separate sets. Changing
        /// one does not touch rows of the other unless code updates both before SaveChanges.
        /// </summary>
        public virtual DbSet<CONTATOCONSOLIDADO> CONTATOCONSOLIDADO { get; set; }
        public virtual DbSet<CONTATOFUNCAO> CONTATOFUNCAO { get; set; }
        public virtual DbSet<CONTATOTAG> CONTATOTAG { get; set; }
        public virtual DbSet<COZINHAS> COZINHAS { get; set; }
        /// <summary>
        /// CLASSIFICACAOTRIBUTARIAIS and CLASSIFICACAOTRIBUTARIAIBSCBS differ only in their suffix
        /// but are different types. Pick the set by the entity type the calling code works with.
        /// </summary>
        public virtual DbSet<CLASSIFICACAOTRIBUTARIAIS> CLASSIFICACAOTRIBUTARIAIS { get; set; }
        public virtual DbSet<CLASSIFICACAOTRIBUTARIAIBSCBS> CLASSIFICACAOTRIBUTARIAIBSCBS { get; set; }
        public virtual DbSet<CREDENCIADORACARTAO> CREDENCIADORACARTAO { get; set; }
        public virtual DbSet<CRMCAMPANHA> CRMCAMPANHA { get; set; }
        public virtual DbSet<CRMCAMPANHACLIENTE> CRMCAMPANHACLIENTE { get; set; }
        public virtual DbSet<CRMCAMPANHAENVIO> CRMCAMPANHAENVIO { get; set; }
        public virtual DbSet<CRMCLIENTE> CRMCLIENTE { get; set; }
        public virtual DbSet<CRMSEGMENTO> CRMSEGMENTO { get; set; }
        public virtual DbSet<CRMSEGMENTOCONFIG> CRMSEGMENTOCONFIG { get; set; }
        public virtual DbSet<CRMSTATUSCAMPANHA> CRMSTATUSCAMPANHA { get; set; }
        public virtual DbSet<CRMTIPOCAMPANHA> CRMTIPOCAMPANHA { get; set; }
        public virtual DbSet<CRMCAMPANHAIMAGEM> CRMCAMPANHAIMAGEM { get; set; }
        public virtual DbSet<DELIVERY> DELIVERY { get; set; }
        public virtual DbSet<ENDERECO> ENDERECO { get; set; }
        public virtual DbSet<ENTREGADOR> ENTREGADOR { get; set; }
        public virtual DbSet<ESTACAO> ESTACAO { get; set; }
        public virtual DbSet<ESTOQUE> ESTOQUE { get; set; }
        /// <summary>
        /// When ESTOQUE and ESTOQUEMOVIMENTACAO changes are staged together, one SaveChanges call
        /// writes them in a single transaction by default. If one insert fails, the whole batch is
        /// rolled back.
        /// </summary>
        public virtual DbSet<ESTOQUEMOVIMENTACAO> ESTOQUEMOVIMENTACAO { get; set; }
        public virtual DbSet<ETIQUETAS> ETIQUETAS { get; set; }
        public virtual DbSet<EVENTONFCE> EVENTONFCE { get; set; }
        /// <summary>
        /// A query over a set runs only when it is enumerated, and each enumeration is a new
        /// database round trip. Re-reading FILAMENSAGEM in a loop therefore queries again every
        /// time. Rows whose key is already tracked come back as the same instance.
        /// </summary>
        public virtual DbSet<FILAMENSAGEM> FILAMENSAGEM { get; set; }
        public virtual DbSet<FILASINCRONIZACAO> FILASINCRONIZACAO { get; set; }
        public virtual DbSet<FORMAPAGAMENTOPRAZO> FORMAPAGAMENTOPRAZO { get; set; }
        public virtual DbSet<FORMASPAGAMENTO> FORMASPAGAMENTO { get; set; }
        public virtual DbSet<FORNECEDORES> FORNECEDORES { get; set; }
        public virtual DbSet<GRUPOENTREGA> GRUPOENTREGA { get; set; }
        public virtual DbSet<FUNCAO> FUNCAO { get; set; }
        public virtual DbSet<HISTORICOATUALIZACAO> HISTORICOATUALIZACAO { get; set; }
        public virtual DbSet<HISTORICOBACKUP> HISTORICOBACKUP { get; set; }
        public virtual DbSet<IFOODPEDIDO> IFOODPEDIDO { get; set; }
        public virtual DbSet<IFOODPEDIDOITENS> IFOODPEDIDOITENS { get; set; }
        public virtual DbSet<INDICADORPRODUCAO> INDICADORPRODUCAO { get; set; }
        public virtual DbSet<ITEMPEDIDOFISCAL> ITEMPEDIDOFISCAL { get; set; }
        /// <summary>
        /// ITEMPEDIDOFISCAL, ITEMPEDIDOFISCALIS and ITEMPEDIDOFISCALIBSCBS are three separate
        /// types, each mapped on its own. Each set is queried and saved independently.
        /// </summary>
        public virtual DbSet<ITEMPEDIDOFISCALIS> ITEMPEDIDOFISCALIS { get; set; }
        public virtual DbSet<ITEMPEDIDOFISCALIBSCBS> ITEMPEDIDOFISCALIBSCBS { get; set; }
        public virtual DbSet<ITEMPEDIDOTIPO> ITEMPEDIDOTIPO { get; set; }
        public virtual DbSet<ITEMPEDIDOTRANSF> ITEMPEDIDOTRANSF { get; set; }
        public virtual DbSet<ITEMPEDIDOWIZARDOPCAO> ITEMPEDIDOWIZARDOPCAO { get; set; }
        /// <summary>
        /// Adding AsNoTracking to a read-only query over a set like ITENSPEDIDO skips the change
        /// tracker. Entities returned that way are not saved by SaveChanges unless they are
        /// attached first.
        /// </summary>
        public virtual DbSet<ITENSPEDIDO> ITENSPEDIDO { get; set; }
        public virtual DbSet<KEYDATA> KEYDATA { get; set; }
        public virtual DbSet<LOG> LOG { get; set; }
        public virtual DbSet<LOGALTERACAO> LOGALTERACAO { get; set; }
        public virtual DbSet<LOGGERAL> LOGGERAL { get; set; }
        public virtual DbSet<MEIOPAGAMENTO> MEIOPAGAMENTO { get; set; }
        public virtual DbSet<MELDANIAPEDIDO> MELDANIAPEDIDO { get; set; }
        public virtual DbSet<MESACOMANDABLOQUEADA> MESACOMANDABLOQUEADA { get; set; }
        public virtual DbSet<MODALIDADEBCICMS> MODALIDADEBCICMS { get; set; }
        public virtual DbSet<NFCE> NFCE { get; set; }
        public virtual DbSet<NFINUTILIZADA> NFINUTILIZADA { get; set; }
        public virtual DbSet<NFE> NFE { get; set; }
        public virtual DbSet<NFESERIE> NFESERIE { get; set; }
        public virtual DbSet<NFESOLICITACAO> NFESOLICITACAO { get; set; }
        /// <summary>
        /// The property name NFPRODUTORECLAS differs from its entity type PRODUTONFRECLAS. Callers
        /// must use the property name, while the model and its mapping follow the entity type.
        /// </summary>
        public virtual DbSet<PRODUTONFRECLAS> NFPRODUTORECLAS { get; set; }
        public virtual DbSet<NFINFO> NFINFO { get; set; }
        public virtual DbSet<NFINFODEST> NFINFODEST { get; set; }
        public virtual DbSet<NFINFOINTERMED> NFINFOINTERMED { get; set; }
        public virtual DbSet<NFITEM> NFITEM { get; set; }
        public virtual DbSet<NFITEMCOFINS> NFITEMCOFINS { get; set; }
        public virtual DbSet<NFITEMICMS> NFITEMICMS { get; set; }
        public virtual DbSet<NFITEMPIS> NFITEMPIS { get; set; }
        public virtual DbSet<NFITEMIS> NFITEMIS { get; set; }
        public virtual DbSet<NFITEMIBSCBS> NFITEMIBSCBS { get; set; }
        public virtual DbSet<NFPAGAMENTO> NFPAGAMENTO { get; set; }
        public virtual DbSet<NFREFERENCIA> NFREFERENCIA { get; set; }
        public virtual DbSet<NFTIPO> NFTIPO { get; set; }
        public virtual DbSet<NFXML> NFXML { get; set; }
        public virtual DbSet<NOTIFICACAO> NOTIFICACAO { get; set; }
        public virtual DbSet<NOTIFICACAOLEITURA> NOTIFICACAOLEITURA { get; set; }
        public virtual DbSet<OBSERVACOES> OBSERVACOES { get; set; }
        public virtual DbSet<OPERADORACARTAO> OPERADORACARTAO { get; set; }
        public virtual DbSet<ORIGEMIMPRESSAO> ORIGEMIMPRESSAO { get; set; }
        public virtual DbSet<ORIGEMMERCADORIA> ORIGEMMERCADORIA { get; set; }
        public virtual DbSet<PAGAMENTOS> PAGAMENTOS { get; set; }
        public virtual DbSet<PEDIDOCARDAPIO> PEDIDOCARDAPIO { get; set; }
        public virtual DbSet<PEDIDOGRUPOENTREGA> PEDIDOGRUPOENTREGA { get; set; }
        public virtual DbSet<PEDIDOIMPRESSAO> PEDIDOIMPRESSAO { get; set; }
        public virtual DbSet<PEDIDOMESAS> PEDIDOMESAS { get; set; }
        public virtual DbSet<PEDIDOORIGEM> PEDIDOORIGEM { get; set; }
        public virtual DbSet<PEDIDOUTM> PEDIDOUTM { get; set; }
        /// <summary>
        /// Find on a set such as PEDIDOS first checks the entities this context already tracks. It
        /// queries the database only when no tracked entity has that key, and returns null if none
        /// exists.
        /// </summary>
        public virtual DbSet<PEDIDOS> PEDIDOS { get; set; }
        public virtual DbSet<PERMISSAO> PERMISSAO { get; set; }
        public virtual DbSet<POS> POS { get; set; }
        public virtual DbSet<PRODUTOCOMPLEMENTOETIQUETA> PRODUTOCOMPLEMENTOETIQUETA { get; set; }
        public virtual DbSet<PRODUTODETALHE> PRODUTODETALHE { get; set; }
        public virtual DbSet<PRODUTODETALHECOMPLEMENTO> PRODUTODETALHECOMPLEMENTO { get; set; }
        public virtual DbSet<PRODUTODETALHEWIZARD> PRODUTODETALHEWIZARD { get; set; }
        public virtual DbSet<PRODUTOFICHA> PRODUTOFICHA { get; set; }
        public virtual DbSet<PRODUTOPERSONALIZADO> PRODUTOPERSONALIZADO { get; set; }
        /// <summary>
        /// Remove on PRODUTOS marks a tracked entity as Deleted. The DELETE runs at SaveChanges,
        /// where database constraints from other tables can make the whole save fail.
        /// </summary>
        public virtual DbSet<PRODUTOS> PRODUTOS { get; set; }
        public virtual DbSet<PRODUTOSPRECOS> PRODUTOSPRECOS { get; set; }
        /// <summary>
        /// PRODUTOTAMANHO here and PRODUTOSTAMANHOS further down are different entity types with
        /// separate sets. Each one is read and written only through its own property.
        /// </summary>
        public virtual DbSet<PRODUTOTAMANHO> PRODUTOTAMANHO { get; set; }
        public virtual DbSet<PRODUTOTIPO> PRODUTOTIPO { get; set; }
        public virtual DbSet<PROMOCAO> PROMOCAO { get; set; }
        public virtual DbSet<PROMOCAOAGENDA> PROMOCAOAGENDA { get; set; }
        public virtual DbSet<PROMOCAOPRODUTODETALHE> PROMOCAOPRODUTODETALHE { get; set; }
        public virtual DbSet<REGIMETRIBUTARIO> REGIMETRIBUTARIO { get; set; }
        public virtual DbSet<SERIEPORESTACAONFCE> SERIEPORESTACAONFCE { get; set; }
        public virtual DbSet<SITUACAOIMPRESSAO> SITUACAOIMPRESSAO { get; set; }
        public virtual DbSet<SITUACAONFCE> SITUACAONFCE { get; set; }
        public virtual DbSet<SITUACAOTRIBUTARIA> SITUACAOTRIBUTARIA { get; set; }
        public virtual DbSet<SITUACAOTRIBUTARIAIS> SITUACAOTRIBUTARIAIS { get; set; }
        public virtual DbSet<SITUACAOTRIBUTARIAIBSCBS> SITUACAOTRIBUTARIAIBSCBS { get; set; }
        public virtual DbSet<SITUACAOTRIBUTARIACOFINS> SITUACAOTRIBUTARIACOFINS { get; set; }
        public virtual DbSet<SITUACAOTRIBUTARIAPIS> SITUACAOTRIBUTARIAPIS { get; set; }
        public virtual DbSet<SOLICEMICUPOMFISCAL> SOLICEMICUPOMFISCAL { get; set; }
        public virtual DbSet<SOLICNFINFO> SOLICNFINFO { get; set; }
        public virtual DbSet<SOLICNFINFOHIST> SOLICNFINFOHIST { get; set; }
        public virtual DbSet<SOLICPAGAMENTOFISCAL> SOLICPAGAMENTOFISCAL { get; set; }
        public virtual DbSet<TAG> TAG { get; set; }
        public virtual DbSet<TAXAENTREGA> TAXAENTREGA { get; set; }
        public virtual DbSet<TAXAENTREGACEP> TAXAENTREGACEP { get; set; }
        public virtual DbSet<TAXAENTREGAPOLIGONO> TAXAENTREGAPOLIGONO { get; set; }
        public virtual DbSet<TEFADQUIRENTE> TEFADQUIRENTE { get; set; }
        public virtual DbSet<TEFCONFIG> TEFCONFIG { get; set; }
        /// <summary>
        /// Every property in this class uses a distinct entity type. EF6 rejects two DbSet
        /// properties of the same type in one context, so a new set needs a type not already
        /// listed.
        /// </summary>
        public virtual DbSet<CONFIGESTACAO> CONFIGESTACAO { get; set; }
        public virtual DbSet<TEFPARCEIRO> TEFPARCEIRO { get; set; }
        public virtual DbSet<TEFTRANPAYGO> TEFTRANPAYGO { get; set; }
        public virtual DbSet<TIPODOCUMENTODESTINATARIO> TIPODOCUMENTODESTINATARIO { get; set; }
        public virtual DbSet<TIPOENTREGA> TIPOENTREGA { get; set; }
        public virtual DbSet<TIPOIMPRESSAO> TIPOIMPRESSAO { get; set; }
        public virtual DbSet<UNIDADECOMERCIALIZACAO> UNIDADECOMERCIALIZACAO { get; set; }
        public virtual DbSet<USUARIOS> USUARIOS { get; set; }
        public virtual DbSet<VERSAOSAT> VERSAOSAT { get; set; }
        public virtual DbSet<WIZARD> WIZARD { get; set; }
        public virtual DbSet<WIZARDOPCOES> WIZARDOPCOES { get; set; }
        public virtual DbSet<WIZARDPERGUNTAS> WIZARDPERGUNTAS { get; set; }

        /// <summary>
        /// The sets from here on follow the same rules as those above. Each one adds its entity
        /// type to the model, and that type needs a matching table.
        /// </summary>
        public virtual DbSet<APARENCIA> APARENCIA { get; set; }
        public virtual DbSet<ATUALIZACAO> ATUALIZACAO { get; set; }
        public virtual DbSet<CONFIG> CONFIG { get; set; }
        public virtual DbSet<SINCRONIZACAOBACKUP> SINCRONIZACAOBACKUP { get; set; }
        public virtual DbSet<SITUACAOBACKUP> SITUACAOBACKUP { get; set; }
        public virtual DbSet<FDBSERVICE> FDBSERVICE { get; set; }
        public virtual DbSet<HISTORICOCHAMADAS> HISTORICOCHAMADAS { get; set; }
        /// <summary>
        /// IFOODPEDIDOEVENTO sits apart from IFOODPEDIDO and IFOODPEDIDOITENS. It is still a
        /// separate type with its own set and its own queries.
        /// </summary>
        public virtual DbSet<IFOODPEDIDOEVENTO> IFOODPEDIDOEVENTO { get; set; }
        public virtual DbSet<PAINELELETRONICO> PAINELELETRONICO { get; set; }
        public virtual DbSet<PEDIDOSENHA> PEDIDOSENHA { get; set; }
        public virtual DbSet<PRODUTOSTAMANHOS> PRODUTOSTAMANHOS { get; set; }
        /// <summary>
        /// CUPOM, CUPOMPRODUTODETALHE and CUPOMAGENDA are independent sets. Inserting related rows
        /// across them in one SaveChanges keeps them in the same transaction.
        /// </summary>
        public virtual DbSet<CUPOM> CUPOM { get; set; }
        public virtual DbSet<CUPOMPRODUTODETALHE> CUPOMPRODUTODETALHE { get; set; }
        public virtual DbSet<CUPOMAGENDA> CUPOMAGENDA { get; set; }
        public virtual DbSet<PAGAMENTOPARCIAL> PAGAMENTOPARCIAL { get; set; }
        public virtual DbSet<ITEMPEDIDOFICHA> ITEMPEDIDOFICHA { get; set; }
        public virtual DbSet<HISTORICOSMS> HISTORICOSMS { get; set; }
        /// <summary>
        /// PAGAMENTOSPREVISTOS and PAGAMENTOS are separate types. Summing values across both needs
        /// two queries, or a join written in LINQ over the two sets.
        /// </summary>
        public virtual DbSet<PAGAMENTOSPREVISTOS> PAGAMENTOSPREVISTOS { get; set; }
        public virtual DbSet<HISTORICOPUSH> HISTORICOPUSH { get; set; }
        public virtual DbSet<GRUPODRE> GRUPODRE { get; set; }
        public virtual DbSet<SOLICITACAOPAGAMENTO> SOLICITACAOPAGAMENTO { get; set; }
        /// <summary>
        /// NFSERIE and NFESERIE are two distinct entity types with similar names. Each maps
        /// separately, and code must use the one whose type it expects.
        /// </summary>
        public virtual DbSet<NFSERIE> NFSERIE { get; set; }
    }
}
