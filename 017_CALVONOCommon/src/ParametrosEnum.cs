/*
 * Defines a fixed set of named application settings, each a static readonly instance of this
 * class. Each instance carries five values: a key, a description for display, a default written as
 * text, a CLR Type, and a group label. All instances are created when the class's static fields
 * are initialized, and each passes its five values straight to the Enumeration base constructor in
 * that order. Defaults are strings whatever Type is declared, so an int setting such as
 * QuantidadePedidosPorPagina carries "400", not 400. The Extensions using brings in
 * ToStringUniversal, which the CRM and fiscal date defaults near the end rely on.
 */
using CALVONO.Common.Extensions;
using System;

namespace CALVONO.Common
{
    /// <summary>
    /// Adds no members beyond the constructor and the static fields, so any behavior past holding
    /// these instances comes from Enumeration.
    /// </summary>
    public class ParametrosEnum : Enumeration
    {
        /// <summary>
        /// Forwards its arguments unchanged and in the same order, with no checks here, so a null,
        /// empty or mismatched default reaches the base as given. When adding a setting, the first
        /// argument is the key text, which matches the field name in most fields here
        /// (IvaHabilitado is the exception). The default should be written as text in the form the
        /// Type implies, as the existing entries do, e.g. "true" for bool or "15" for int. The
        /// constructor is public, so other code can build further instances outside this list.
        /// </summary>
        public ParametrosEnum(string _parametro, string _descricao, string _valorDefault, Type _tipo, string _grupo) : base(_parametro, _descricao, _valorDefault, _tipo, _grupo) { }

        // membros da lista
        public static readonly ParametrosEnum MeldaniaVersao = new ParametrosEnum("MeldaniaVersao", "<b>MeldaNia Versão</b> - Indica qual versão da API MeldaNia está utilizando", "0", typeof(int), "Cardápio Digital");
        /// <summary>
        /// Token fields here and further down default to the empty string, so no credential is
        /// present until a value is stored for the setting; the declared type is plain string, so
        /// no conversion is implied.
        /// </summary>
        public static readonly ParametrosEnum PaymentHubUserToken = new ParametrosEnum("PaymentHubUserToken", "<b>PaymentHub User Token</b> - Token de autorização do PaymentHub Online", "", typeof(string), "Configuração Geral");
        public static readonly ParametrosEnum PixOnlineToken = new ParametrosEnum("PixOnlineToken", "<b>Pix Online Token</b> - Token de autorização do Pix Online", "", typeof(string), "Configuração Geral");
        /// <summary>
        /// The value is free text; nothing in this class restricts it to the provider names the
        /// description lists, and the default is empty, so no provider is chosen by default.
        /// </summary>
        public static readonly ParametrosEnum PixOnlineProvedor = new ParametrosEnum("PixOnlineProvedor", "<b>Pix Online Provedor</b> - Provedor selecionado para Pix Online (iugu/consumerpay)", "", typeof(string), "Configuração Geral");
        public static readonly ParametrosEnum ConsumerPayChavePix = new ParametrosEnum("ConsumerPayChavePix", "<b>ConsumerPay Chave Pix</b> - Chave Pix do Estabelecimento para ConsumerPay", "", typeof(string), "Configuração Geral");
        /// <summary>
        /// Bool settings in this class write their defaults as lowercase "true" or "false"; keep
        /// that spelling in new bool entries so every bool default has the same form.
        /// </summary>
        public static readonly ParametrosEnum HabilitarPedidos = new ParametrosEnum("HabilitarPedidos", "<b>Habilitar Pedido</b> - permitir que os clientes façam pedidos", "true", typeof(bool), "Cardápio Digital");
        /// <summary>
        /// The default is a bare file name, not a path, typed string.
        /// </summary>
        public static readonly ParametrosEnum ImagemPadrao = new ParametrosEnum("ImagemPadrao", "Imagem padrão exibida nos produtos do Cardápio", "0.png", typeof(string), "Cardápio Digital");
        public static readonly ParametrosEnum ExibirImagemLista = new ParametrosEnum("ExibirImagemLista", "<b>Exibir Imagem</b> - exibir a imagem dos produtos na lista", "true", typeof(bool), "Cardápio Digital");
        public static readonly ParametrosEnum ExibirDescricaoLista = new ParametrosEnum("ExibirDescricaoLista", "<b>Exibir Descrição</b> - exibir a descrição dos produtos na lista", "true", typeof(bool), "Cardápio Digital");
        public static readonly ParametrosEnum ExibirImagemDetalhe = new ParametrosEnum("ExibirImagemDetalhe", "<b>Exibir Imagem no Detalhe</b> - exibir a imagem dos produtos na visualização", "true", typeof(bool), "Cardápio Digital");
        public static readonly ParametrosEnum ExibirDescricaoDetalhe = new ParametrosEnum("ExibirDescricaoDetalhe", "<b>Exibir Descrição no Detalhe</b> - exibir a descrição dos produtos na visualização", "true", typeof(bool), "Cardápio Digital");
        /// <summary>
        /// Group labels are plain text passed to the base, so a setting is placed by the exact
        /// string given; related settings such as MeldaniaVersao and this one carry different
        /// labels and so fall into different groups.
        /// </summary>
        public static readonly ParametrosEnum CupomDivulgarMeldania = new ParametrosEnum("CupomDivulgarMeldania", "Cupom - Divulgar endereço do meu cardápio no Meldania", "false", typeof(bool), "Meldania");
        public static readonly ParametrosEnum EnderecoMeldania = new ParametrosEnum("EnderecoMeldania", "Endereço do cardápio no Meldania", "", typeof(string), "Meldania");
        /// <summary>
        /// This is the only field in this class with the "Permissões" group label, so that group
        /// holds a single setting.
        /// </summary>
        public static readonly ParametrosEnum LiberarOperacaoApenasAdministrador = new ParametrosEnum("LiberarOperacaoApenasAdministrador", "Liberação de permissões para operações apenas por usuários Administradores", "false", typeof(bool), "Permissões");
        public static readonly ParametrosEnum MdSincronizarAoFechar = new ParametrosEnum("MdSincronizarAoFechar", "Sincronizar alterações no cardápio ao fechar o programa", "true", typeof(bool), "Meldania");
        /// <summary>
        /// Declared DateTime yet defaulting to empty text, so no date is present until one is
        /// stored; CrmUltimaVerificacaoAvaliacaoEm instead builds its DateTime default from
        /// DateTime.MinValue.
        /// </summary>
        public static readonly ParametrosEnum MdUltimaPublicacao = new ParametrosEnum("MdUltimaPublicacao", "Data da última publicação do cardápio", "", typeof(DateTime), "Meldania");
        /// <summary>
        /// Products and inputs have separate switches, both defaulting to "true", so changing one
        /// leaves the other as it was.
        /// </summary>
        public static readonly ParametrosEnum PermiteEstoqueNegativoProdutos = new ParametrosEnum("PermiteEstoqueNegativoProdutos", "Permitir estoque negativo para irodutos", "true", typeof(bool), "Produtos e Estoque");
        public static readonly ParametrosEnum PermiteEstoqueNegativoInsumos = new ParametrosEnum("PermiteEstoqueNegativoInsumos", "Permitir estoque negativo para insumos", "true", typeof(bool), "Produtos e Estoque");
        /// <summary>
        /// The user and password below default to empty text and are typed string; nothing here
        /// encodes or hides them.
        /// </summary>
        public static readonly ParametrosEnum IfoodUsuario = new ParametrosEnum("IfoodUsuario", "Usuário do estabelecimento no Ifood", "", typeof(string), "Ifood");
        public static readonly ParametrosEnum IfoodSenha = new ParametrosEnum("IfoodSenha", "Senha do estabelecimento no Ifood", "", typeof(string), "Ifood");
        /// <summary>
        /// The default "24" is an int written as text; the key carries no unit, unlike the Sd
        /// settings whose keys end in EmMinutos or EmSegundos.
        /// </summary>
        public static readonly ParametrosEnum MonitorPreparoTempoVisibilidade = new ParametrosEnum("MonitorPreparoTempoVisibilidade", "Tempo máximo de visibilidade de itens lançados", "24", typeof(int), "Monitor Preparo");
        /// <summary>
        /// A yes/no switch typed string with default "N" instead of bool, so its values are letters
        /// rather than "true" or "false"; ObrigatorioUsarWizard follows the same pattern.
        /// </summary>
        public static readonly ParametrosEnum ResumirTotalItens = new ParametrosEnum("ResumirTotalItens", "Exibir o total no item principal e ocultar a coluna valor unitário", "N", typeof(string), "Cupom");
        /// <summary>
        /// The "15Dias" suffix is part of the key text passed to the base, so renaming the field is
        /// harmless but changing that string changes the key.
        /// </summary>
        public static readonly ParametrosEnum ChecarAtivacaoAssinaturaGratis15Dias = new ParametrosEnum("ChecarAtivacaoAssinaturaGratis15Dias", "Verifica se há uma assinatura gratuita gerada aguardando ativação.", "false", typeof(bool), "Assinatura Consumer");
        public static readonly ParametrosEnum VersaoAssemblyServidor = new ParametrosEnum("VersaoAssemblyServidor", "Versão atual do assembly instalado no servidor.", "", typeof(string), "Configuração Geral");
        public static readonly ParametrosEnum NumeroObrigatorio = new ParametrosEnum("NumeroObrigatorio", "Delivery - tornar obrigatório o preenchimento do número", "true", typeof(bool), "Delivery");
        public static readonly ParametrosEnum ExibirEnderecoCupom = new ParametrosEnum("ExibirEnderecoCupom", "Cupom - Exibir endereço", "true", typeof(bool), "Cupom");
        /// <summary>
        /// Single-letter text default ("M" here, "A" for OrdenacaoProdutos); this class defines no
        /// meaning for the letters, so a new value must match whatever code reads the setting.
        /// </summary>
        public static readonly ParametrosEnum OrdenacaoCategorias = new ParametrosEnum("OrdenacaoCategorias", "Categorias - Tipo de Ordenação", "M", typeof(string), "Produtos e Estoque");
        /// <summary>
        /// Off by default; CodigoBarrasKgDigito and CodigoBarrasKgQtdCaracProd further down are the
        /// per-kg barcode settings that go with it.
        /// </summary>
        public static readonly ParametrosEnum AtivarCodigoBarrasKg = new ParametrosEnum("AtivarCodigoBarrasKg", "Ativar leitura de código de barras de produtos por Kg.", "false", typeof(bool), "Produtos e Estoque");
        public static readonly ParametrosEnum MonitorPreparoSolicitarConfirmacao = new ParametrosEnum("MonitorPreparoSolicitarConfirmacao", "<b>Habilitar Confirmação</b> - marque esta opção para solicitar confirmação ao marcar item como pronto ou entregue", "true", typeof(bool), "Monitor Preparo");
        public static readonly ParametrosEnum ChaveLocalGoogleMapsApi = new ParametrosEnum("ChaveLocalGoogleMapsApi", "Chave (key) para utilizar os serviços do Google Maps", "", typeof(string), "Mapas");
        public static readonly ParametrosEnum ObrigatorioUsarWizard = new ParametrosEnum("ObrigatorioUsarWizard", "Obrigatório adicionar com perguntas (se possuir)", "N", typeof(string), "Pedidos");
        public static readonly ParametrosEnum AtualizarPrecoCustoProdutoBaseadoFichaTecnica = new ParametrosEnum("AtualizarPrecoCustoProdutoBaseadoFichaTecnica", "Atualizar automaticamente preço de custo dos produtos baseado nos insumos", "true", typeof(bool), "Produtos e Estoque");
        /// <summary>
        /// The backup group also holds GmailRefreshToken and FazerBackupAoSair; both tokens default
        /// to empty text.
        /// </summary>
        public static readonly ParametrosEnum TokenDropBox = new ParametrosEnum("TokenDropBox", "Identificador (token) para utilizar os serviços do DropBox", "", typeof(string), "Backup");
        public static readonly ParametrosEnum IfoodMerchantId = new ParametrosEnum("IfoodMerchantId", "Merchant ID do estabelecimento no Ifood", "", typeof(string), "Ifood");
        public static readonly ParametrosEnum CardapioDigitalSolicitarSenha = new ParametrosEnum("CardapioDigitalSolicitarSenha", "<b>Solicitar Senha</b> - exigir senha antes do primeiro pedido", "true", typeof(bool), "Cardápio Digital");
        public static readonly ParametrosEnum CardapioDigitalSolicitarCadastro = new ParametrosEnum("CardapioDigitalSolicitarCadastro", "<b>Solicitar Cadastro</b> - cadastro inicial obrigatório", "true", typeof(bool), "Cardápio Digital");
        public static readonly ParametrosEnum CardapioDigitalPermitirObservacaoPedido = new ParametrosEnum("CardapioDigitalPermitirObservacaoPedido", "<b>Permitir Observações</b> - permitir enviar obs. da mesa/comanda", "true", typeof(bool), "Cardápio Digital");
        /// <summary>
        /// This and the next field both hold int defaults as text, "2" and "5"; their descriptions
        /// tie them to the per-kg barcode layout, so change them together with AtivarCodigoBarrasKg
        /// in mind.
        /// </summary>
        public static readonly ParametrosEnum CodigoBarrasKgDigito = new ParametrosEnum("CodigoBarrasKgDigito", "Código de barras por Kg - dígito inicial", "2", typeof(int), "Produtos e Estoque");
        public static readonly ParametrosEnum CodigoBarrasKgQtdCaracProd = new ParametrosEnum("CodigoBarrasKgQtdCaracProd", "Código de barras por Kg - qtde. de caracteres do código do produto", "5", typeof(int), "Produtos e Estoque");
        /// <summary>
        /// This EAN 13 switch is a separate setting from AtivarCodigoBarrasKg; both default to
        /// "false", so enabling one leaves the other off.
        /// </summary>
        public static readonly ParametrosEnum UtilizarCodigoBarrasEAN13 = new ParametrosEnum("UtilizarCodigoBarrasEAN13", "Ativar cadastro e busca por código de barras (EAN 13)", "false", typeof(bool), "Produtos e Estoque");
        public static readonly ParametrosEnum FazerBackupAoSair = new ParametrosEnum("FazerBackupAoSair", "Fazer um backup no fechamento do programa", "false", typeof(bool), "Backup");
        public static readonly ParametrosEnum GmailRefreshToken = new ParametrosEnum("GmailRefreshToken", "Identificador (token) para utilizar os serviços do Google", "", typeof(string), "Backup");
        public static readonly ParametrosEnum PermiteRemoverInsumos = new ParametrosEnum("PermiteRemoverInsumos", "Permitir remover insumos da ficha técnica ao inserir o item no pedido (itens removidos não são baixados do estoque)", "true", typeof(bool), "Produtos e Estoque");
        /// <summary>
        /// The SMS user and password both default to empty text, typed string.
        /// </summary>
        public static readonly ParametrosEnum SmsUsuario = new ParametrosEnum("SmsUsuario", "Usuário do serviço IAGENTSMS", "", typeof(string), "Serviços de SMS");
        public static readonly ParametrosEnum SmsSenha = new ParametrosEnum("SmsSenha", "Senha do serviço IAGENTSMS", "", typeof(string), "Serviços de SMS");
        public static readonly ParametrosEnum OrdenacaoProdutos = new ParametrosEnum("OrdenacaoProdutos", "Produtos - Tipo de Ordenação", "A", typeof(string), "Produtos e Estoque");
        /// <summary>
        /// The key suffix marks minutes, while SdTempoAtualizacaoEmSegundos marks seconds; both
        /// default to "15", so the same number means 15 minutes here and 15 seconds there.
        /// </summary>
        public static readonly ParametrosEnum SdTempoLimiteEmMinutos = new ParametrosEnum("SdTempoLimiteEmMinutos", "Tempo limite de espera para produção", "15", typeof(int), "Smart Delivery");
        /// <summary>
        /// The Sd group's status switch defaults to "false", so the Sd settings below start with it
        /// off.
        /// </summary>
        public static readonly ParametrosEnum SdAtivo = new ParametrosEnum("SdAtivo", "Status", "false", typeof(bool), "Smart Delivery");
        /// <summary>
        /// The description holds a composite-format placeholder "{0}", so it is a template rather
        /// than finished text; the default "0" is an int as text.
        /// </summary>
        public static readonly ParametrosEnum SdAutoAgrupamentoAposSelecionar = new ParametrosEnum("SdAutoAgrupamentoAposSelecionar", "Definir grupo automaticamento após selecionar {0}", "0", typeof(int), "Smart Delivery");
        public static readonly ParametrosEnum SdTempoAtualizacaoEmSegundos = new ParametrosEnum("SdTempoAtualizacaoEmSegundos", "Atualização automática", "15", typeof(int), "Smart Delivery");
        /// <summary>
        /// A short text code "md" rather than a number; this class gives no list of allowed codes.
        /// </summary>
        public static readonly ParametrosEnum SdPinSize = new ParametrosEnum("SdPinSize", "Tamanho do Marcador", "md", typeof(string), "Smart Delivery");
        /// <summary>
        /// The default names a suggestion mode as plain text, "DistanciaEntrePedidos", and the two
        /// distance settings that follow are expressed in metres.
        /// </summary>
        public static readonly ParametrosEnum SdGrupoSugerirPor = new ParametrosEnum("SdGrupoSugerirPor", "Tipo de Sugestão de Grupos", "DistanciaEntrePedidos", typeof(string), "Smart Delivery");
        /// <summary>
        /// Defaults are 3000 for the maximum distance and, on the next line, 300 for the merging
        /// distance, so by default the merging radius is one tenth of the maximum (300 / 3000).
        /// </summary>
        public static readonly ParametrosEnum SdGrupoDistanciaMaximaEmMetros = new ParametrosEnum("SdGrupoDistanciaMaximaEmMetros", "Distância máxima em metros na sugestão de grupos", "3000", typeof(int), "Smart Delivery");
        public static readonly ParametrosEnum SdGrupoDistanciaUnificarEmMetros = new ParametrosEnum("SdGrupoDistanciaUnificarEmMetros", "Distância para unificar pedidos em metros na sugestão de grupos", "300", typeof(int), "Smart Delivery");
        /// <summary>
        /// The default "3" is an int as text, one of several Sd int settings here with small
        /// positive defaults.
        /// </summary>
        public static readonly ParametrosEnum SdGrupoQtdPedidosPadrao = new ParametrosEnum("SdGrupoQtdPedidosPadrao", "Quantidade de pedidos padrão por grupo", "3", typeof(int), "Smart Delivery");
        /// <summary>
        /// The value is plain text, so it must be spelled exactly as one of the mode names written
        /// in the description; nothing here checks the spelling.
        /// </summary>
        public static readonly ParametrosEnum SdMomentoImpressao = new ParametrosEnum("SdMomentoImpressao", "Momento da impressão de cozinha dos pedidos delivery no Smart Delivery v2 (ImprimirImediato ou RepresarAteAgrupar; a v1 sempre represa)", "ImprimirImediato", typeof(string), "Smart Delivery");
        public static readonly ParametrosEnum SdRotaProvider = new ParametrosEnum("SdRotaProvider", "Provedor da roteirização do Smart Delivery (Local ou Google)", "Local", typeof(string), "Smart Delivery");
        public static readonly ParametrosEnum SdAgruparSomenteProntos = new ParametrosEnum("SdAgruparSomenteProntos", "Permitir agrupar somente pedidos com status Pronto no Smart Delivery v2", "false", typeof(bool), "Smart Delivery");
        /// <summary>
        /// A lowercase version tag "v1" kept as string; the other text choices in this group, such
        /// as SdRotaProvider "Local", are likewise exact strings rather than enum values.
        /// </summary>
        public static readonly ParametrosEnum SdVersaoAtiva = new ParametrosEnum("SdVersaoAtiva", "Versão ativa do Smart Delivery na base (v1 ou v2) — todas as estações usam a mesma versão", "v1", typeof(string), "Smart Delivery");
        public static readonly ParametrosEnum MapaDeliveryModoPreferido = new ParametrosEnum("MapaDeliveryModoPreferido", "Visualização preferida do mapa do Delivery (Perguntar, MapaSimples ou SmartDelivery)", "Perguntar", typeof(string), "Smart Delivery");
        /// <summary>
        /// This and the next setting hold dates by their descriptions but are declared string, not
        /// DateTime, so the date is kept as untyped text; both default to empty.
        /// </summary>
        public static readonly ParametrosEnum MapaDivulgacaoSmartDeliveryOcultarAte = new ParametrosEnum("MapaDivulgacaoSmartDeliveryOcultarAte", "Ocultar divulgação do Smart Delivery no mapa até a data", "", typeof(string), "Smart Delivery");
        public static readonly ParametrosEnum MapaDivulgacaoSmartDeliveryProximoDialogo = new ParametrosEnum("MapaDivulgacaoSmartDeliveryProximoDialogo", "Data da próxima exibição do diálogo de divulgação do Smart Delivery no mapa", "", typeof(string), "Smart Delivery");
        /// <summary>
        /// Empty by default and typed string like the other token fields; its description marks it
        /// as temporary, but nothing in this class expires it.
        /// </summary>
        public static readonly ParametrosEnum SdPdvAuthToken = new ParametrosEnum("SdPdvAuthToken", "Token temporário de autenticação do PDV no Smart Delivery", "", typeof(string), "Smart Delivery");
        /// <summary>
        /// Off by default, and sits in the "Cupom" group beside AutoImpressaoDeliveryApos further
        /// down.
        /// </summary>
        public static readonly ParametrosEnum AutoImprimirContaNoDelivery = new ParametrosEnum("AutoImprimirContaNoDelivery", "Imprimir cupom da conta junto ao cupom da cozinha no Delivery", "false", typeof(bool), "Cupom");
        public static readonly ParametrosEnum AppEntregadorImprimirQRcode = new ParametrosEnum("AppEntregadorImprimirQRcode", "Imprimir QR Code no cupom para ser capturado pelo Consumer Entregador", "false", typeof(bool), "Cupom");
        public static readonly ParametrosEnum AppEntregadorAtivo = new ParametrosEnum("AppEntregadorAtivo", "Ativar sincronização com o Consumer Entregador", "false", typeof(bool), "App do Entregador");
        public static readonly ParametrosEnum AppEntregadorRestaurantId = new ParametrosEnum("AppEntregadorRestaurantId", "Identificador do estabelecimento no Consumer Entregador", "", typeof(string), "App do Entregador");
        public static readonly ParametrosEnum ImpressoraCupomDelivery = new ParametrosEnum("ImpressoraCupomDelivery", "Identifica qual impressora padrão será utilizada na impressão do cupom no Delivery", "", typeof(int), "Delivery");
        /// <summary>
        /// The default "1" is a count of leading digits, as an int written as text.
        /// </summary>
        public static readonly ParametrosEnum BinaQtdDigitosIgnorarIcbox = new ParametrosEnum("BinaQtdDigitosIgnorarIcbox", "Bina - Quantidade de dígitos iniciais que devem ser ignorados no Ic Box", "1", typeof(int), "Bina");
        /// <summary>
        /// Format culture and interface culture are separate settings, both defaulting to empty
        /// text, so one can be set without the other.
        /// </summary>
        public static readonly ParametrosEnum CulturaFormato = new ParametrosEnum("CulturaFormato", "Cultura de formatação da aplicação", "", typeof(string), "Região");
        public static readonly ParametrosEnum CulturaInterface = new ParametrosEnum("CulturaInterface", "Cultura da interface da aplicação", "", typeof(string), "Região");
        public static readonly ParametrosEnum HabilitaPrevisaoPagamentoDelivery = new ParametrosEnum("HabilitaPrevisaoPagamentoDelivery", "Habilita previsão de pagamentos (não lançados em caixa automaticamente) para pedidos online", "false", typeof(bool), "Delivery");
        public static readonly ParametrosEnum AvisoCupomOcultoMeldaNiaVisto = new ParametrosEnum("AvisoCupomOcultoMeldaNiaVisto", "Usuário visualizou o aviso de cupom oculto e marcou a opção de não mostrar mais", "false", typeof(bool), "Meldania");
        /// <summary>
        /// The default of 400 orders per page is an int written as text.
        /// </summary>
        public static readonly ParametrosEnum QuantidadePedidosPorPagina = new ParametrosEnum("QuantidadePedidosPorPagina", "Quantidade de pedidos por página no delivery", "400", typeof(int), "Delivery");
        public static readonly ParametrosEnum OneSignalAppId = new ParametrosEnum("OneSignalAppId", "Push Notification - Meldania Android/iOS - App ID", "", typeof(string), "Meldania");
        public static readonly ParametrosEnum OneSignalRestApiKey = new ParametrosEnum("OneSignalRestApiKey", "Push Notification - Meldania Android/iOS - Api Key", "", typeof(string), "Meldania");
        /// <summary>
        /// The default "480" is in minutes per the key, which is 480 / 60 = 8 hours of advance
        /// notice.
        /// </summary>
        public static readonly ParametrosEnum PedidosAgendadosAlertaEmMinutos = new ParametrosEnum("PedidosAgendadosAlertaEmMinutos", "Tempo de antecedência para enviar alerta de pedido agendado (em minutos)", "480", typeof(int), "Delivery");
        /// <summary>
        /// A free-text field with empty default, typed string, in the "Consumer" group.
        /// </summary>
        public static readonly ParametrosEnum OnboardData = new ParametrosEnum("OnboardData", "Onboard - dados informados no processo de Onboard para ser usado na criação de licença cortesia", "", typeof(string), "Consumer");
        /// <summary>
        /// This and the next bool both default to "false"; the next one's description ties it to
        /// separate printing, which this field switches on.
        /// </summary>
        public static readonly ParametrosEnum CupomCozinhaImprimirSeparado = new ParametrosEnum("CupomCozinhaImprimirSeparado", "Imprimir itens do cupom cozinha separadamente", "false", typeof(bool), "Cupom");
        public static readonly ParametrosEnum CupomCozinhaImprimirObservacaoItensJuntos = new ParametrosEnum("CupomCozinhaImprimirObservacaoItensJuntos", "Imprimir uma observação quando houver outros itens juntos (impressão separada ativa)", "false", typeof(bool), "Cupom");
        public static readonly ParametrosEnum AutoImprimirComprovanteCaixa = new ParametrosEnum("AutoImprimirComprovanteCaixa", "Imprimir automaticamente comprovantes de entrada ou saída de caixa", "true", typeof(bool), "Cupom");
        public static readonly ParametrosEnum ImpressoraEtiqueta = new ParametrosEnum("ImpressoraEtiqueta", "Identifica qual impressora padrão será utilizada na impressão das etiquetas", "", typeof(string), "Cupom");
        /// <summary>
        /// The key passed to the base is "IvaAtivo", not the field name IvaHabilitado, so anything
        /// that finds this setting by its key text must use "IvaAtivo".
        /// </summary>
        public static readonly ParametrosEnum IvaHabilitado = new ParametrosEnum("IvaAtivo", "Calcular IVA", "false", typeof(bool), "IVA");
        /// <summary>
        /// Typed decimal with default "10"; the text has no decimal separator, so it reads the same
        /// in any culture.
        /// </summary>
        public static readonly ParametrosEnum IvaPercentual = new ParametrosEnum("IvaPercentual", "Percentual IVA", "10", typeof(decimal), "IVA");
        public static readonly ParametrosEnum IntegrarTaxaAdicionalIfood = new ParametrosEnum("IntegrarTaxaAdicionalIfood", "Se vai integrar automaticamente a taxa adicional e o recebimento do iFood v2", "true", typeof(bool), "Ifood");
        public static readonly ParametrosEnum MdCodigoCardapio = new ParametrosEnum("MdCodigoCardapio", "MeldaNia - Código do Cardápio", "", typeof(int), "Meldania");
        public static readonly ParametrosEnum MdHabilitarChat = new ParametrosEnum("MdHabilitarChat", "MeldaNia - Habilitar Chat", "false", typeof(bool), "Meldania");
        public static readonly ParametrosEnum MostrarPromocoes = new ParametrosEnum("MostrarPromocoes", "MeldaNia - Mostrar Promoções", "false", typeof(bool), "Meldania");
        public static readonly ParametrosEnum MdExibirComunicadoPagSeguro = new ParametrosEnum("MdExibirComunicadoPagSeguro", "MeldaNia - Exibe comunicado de atualização do PagSeguro", "false", typeof(bool), "Meldania");
        public static readonly ParametrosEnum HabilitarCapturaManualBalanca = new ParametrosEnum("HabilitarCapturaManualBalanca", "Balança - Habilitar captura manual do peso", "false", typeof(bool), "Pedidos");
        /// <summary>
        /// A single-letter text code "C", with "A" as the other letter the description names; the
        /// type is string, not an enum.
        /// </summary>
        public static readonly ParametrosEnum AutoImpressaoDeliveryApos = new ParametrosEnum("AutoImpressaoDeliveryApos", "Cupom de conta do delivery sendo impresso automaticamente appós (C-Cupom da cozinha, A-Atendimento)", "C", typeof(string), "Cupom");
        public static readonly ParametrosEnum NotificaEstoqueMinimo = new ParametrosEnum("NotificaEstoqueMinimo", "Permite notificar estoque mínimo atingido", "true", typeof(bool), "Produtos e Estoque");
        public static readonly ParametrosEnum AlterarEmProducaoAposImpressao = new ParametrosEnum("AlterarEmProducaoAposImpressao", "Alterar status do pedido para em produção após a impressão da cozinha", "true", typeof(bool), "Delivery");
        public static readonly ParametrosEnum CobrarTaxaServicoPedidoBalcao = new ParametrosEnum("CobrarTaxaServicoPedidoBalcao", "Pedido Balcão - Cobrar Taxa de Serviço em Pedidos Balcão", "true", typeof(bool), "Pedidos");
        public static readonly ParametrosEnum CancelarPedidoSemAbrirTela = new ParametrosEnum("CancelarPedidoSemAbrirTela", "Pedido Delivery - Cancelar pedido sem abertura de tela", "true", typeof(bool), "Delivery");
        /// <summary>
        /// The default entregador code "0" is an int written as text.
        /// </summary>
        public static readonly ParametrosEnum CodigoEntregadorPadraoDelivery = new ParametrosEnum("CodigoEntregadorPadraoDelivery", "Identifica o código do entregador usado como padrão no Delivery", "0", typeof(int), "Delivery");
        /// <summary>
        /// The key says Item but the setting is a bool for closing online orders;
        /// MensagemFechamento and MotivoFechamento below are its text companions, both defaulting
        /// to empty.
        /// </summary>
        public static readonly ParametrosEnum ItemFechado = new ParametrosEnum("ItemFechado", "Estabelecimento fechado para pedidos online", "false", typeof(bool), "Delivery");
        public static readonly ParametrosEnum MensagemFechamento = new ParametrosEnum("MensagemFechamento", "Mensagem do fechamento do estabelecimento para pedidos online", "", typeof(string), "Delivery");
        public static readonly ParametrosEnum MotivoFechamento = new ParametrosEnum("MotivoFechamento", "Motivo do fechamento do estabelecimento para pedidos online", "", typeof(string), "Delivery");
        public static readonly ParametrosEnum MdPublicarCardapioQR = new ParametrosEnum("MdPublicarCardapioQR", "MeldaNia - Publicar cardápio QR na mesa", "false", typeof(bool), "Meldania");
        public static readonly ParametrosEnum MdObrigatorioGoogleMapsApiKey = new ParametrosEnum("MdObrigatorioGoogleMapsApiKey", "MeldaNia - Obrigatório o uso da chave da API do Google Maps correspondente ao estabelecimento", "false", typeof(bool), "Meldania");
        /// <summary>
        /// The publication version defaults to "1", an int as text; MdInicioPublicacaoIncrementalEm
        /// below is a DateTime with an empty default.
        /// </summary>
        public static readonly ParametrosEnum MdVersaoPublicacao = new ParametrosEnum("MdVersaoPublicacao", "MeldaNia - Versão de Publicação", "1", typeof(int), "Meldania");
        public static readonly ParametrosEnum MdInicioPublicacaoIncrementalEm = new ParametrosEnum("MdInicioPublicacaoIncrementalEm", "MeldaNia - Início da Publicação Incremental", "", typeof(DateTime), "Meldania");
        public static readonly ParametrosEnum ExigirInfoPagtoCartaoPix = new ParametrosEnum("ExigirInfoPagtoCartaoPix", "Pagamentos - Exigir informações nas Transações de Pagamento (Cartão e Pix)", "false", typeof(bool), "Pagamentos");
        /// <summary>
        /// The int default is "-1", negative unlike the other int defaults here; this class gives
        /// no meaning for that value.
        /// </summary>
        public static readonly ParametrosEnum ChatBotFuncionalidade = new ParametrosEnum("ChatBotFuncionalidade", "Chat Bot - Funcionalidade", "-1", typeof(int), "Chat Bot");
        public static readonly ParametrosEnum ChatBotTranscreverAudio = new ParametrosEnum("ChatBotTranscreverAudio", "Chat Bot - Transcrever Áudio", "false", typeof(bool), "Chat Bot");
        public static readonly ParametrosEnum ChatBotModeloTranscricaoAudio = new ParametrosEnum("ChatBotModeloTranscricaoAudio", "Chat Bot - Modelo de Transcrição de Áudio", "", typeof(string), "Chat Bot");
        /// <summary>
        /// The default is the text "Default", not an empty string.
        /// </summary>
        public static readonly ParametrosEnum ChatBotRuntimeLibraryAudio = new ParametrosEnum("ChatBotRuntimeLibraryAudio", "Chat Bot - Modelo de Biblioteca de Runtime", "Default", typeof(string), "Chat Bot");
        public static readonly ParametrosEnum ChatBotChatGptAtivo = new ParametrosEnum("ChatBotChatGptAtivo", "Chat Bot - Ativar Chat GPT", "false", typeof(bool), "Chat Bot");
        public static readonly ParametrosEnum ChatBotChatGptToken = new ParametrosEnum("ChatBotChatGptToken", "Chat Bot - Token Chat GPT", "", typeof(string), "Chat Bot");
        public static readonly ParametrosEnum ChatBotChatGptIdAssistente = new ParametrosEnum("ChatBotChatGptIdAssistente", "Chat Bot - ID do Assistente Chat GPT", "", typeof(string), "Chat Bot");
        public static readonly ParametrosEnum ChatBotConectouWhatsWeb = new ParametrosEnum("ChatBotConectouWhatsWeb", "Chat Bot - Conectou o WhatsApp Web", "false", typeof(bool), "Chat Bot");
        /// <summary>
        /// Unlike the other ChatBot text settings, which default to empty, this one has a non-empty
        /// default name.
        /// </summary>
        public static readonly ParametrosEnum ChatBotNomeAssistente = new ParametrosEnum("ChatBotNomeAssistente", "Chat Bot - Nome do Assistente", "gpt-5-mini", typeof(string), "Chat Bot");
        public static readonly ParametrosEnum ChatBotEnviarInfoRestaurante = new ParametrosEnum("ChatBotEnviarInfoRestaurante", "Chat Bot - Permite enviar dados do restaurante", "true", typeof(bool), "Chat Bot");
        public static readonly ParametrosEnum ChatBotEnviarInfoProdutos = new ParametrosEnum("ChatBotEnviarInfoProdutos", "Chat Bot - Permite enviar dados de produtos", "true", typeof(bool), "Chat Bot");
        public static readonly ParametrosEnum ChatBotEnviarInfoPrompt = new ParametrosEnum("ChatBotEnviarInfoPrompt", "Chat Bot - Permite usar prompt padrão", "true", typeof(bool), "Chat Bot");
        /// <summary>
        /// A bool that picks between the two API styles named in its description, off by default;
        /// ChatBotOpenAiFileId on the next line is tied to the Responses style by its own
        /// description.
        /// </summary>
        public static readonly ParametrosEnum ChatBotUsarResponsesApi = new ParametrosEnum("ChatBotUsarResponsesApi", "Chat Bot - Usar Responses API (em vez da Assistants API)", "false", typeof(bool), "Chat Bot");
        public static readonly ParametrosEnum ChatBotOpenAiFileId = new ParametrosEnum("ChatBotOpenAiFileId", "Chat Bot - File ID do cardápio na OpenAI (Responses API)", "", typeof(string), "Chat Bot");
        public static readonly ParametrosEnum TotemAtivo = new ParametrosEnum("TotemAtivo", "Totem - Ativar Totem", "false", typeof(bool), "Totem");
        /// <summary>
        /// The PDV user number defaults to "0", an int as text.
        /// </summary>
        public static readonly ParametrosEnum TotemUsuario = new ParametrosEnum("TotemUsuario", "Totem - Usuário PDV", "0", typeof(int), "Totem");
        /// <summary>
        /// The default colour is text beginning with "#", typed string; nothing here checks its
        /// format.
        /// </summary>
        public static readonly ParametrosEnum TotemCorDestaque = new ParametrosEnum("TotemCorDestaque", "Totem - Cor de Destaque", "#EC2121", typeof(string), "Totem");
        /// <summary>
        /// Theme, welcome screen and mode use lowercase text codes ("dark", "slider", "default") as
        /// their defaults.
        /// </summary>
        public static readonly ParametrosEnum TotemTema = new ParametrosEnum("TotemTema", "Totem - Tema", "dark", typeof(string), "Totem");
        public static readonly ParametrosEnum TotemBoasVindas = new ParametrosEnum("TotemBoasVindas", "Totem - Tela de Boas-Vindas", "slider", typeof(string), "Totem");
        public static readonly ParametrosEnum TotemModo = new ParametrosEnum("TotemModo", "Totem - Modo de uso do totem", "default", typeof(string), "Totem");
        public static readonly ParametrosEnum TotemComerAqui = new ParametrosEnum("TotemComerAqui", "Totem - Meio de consumo para consumir no local", "true", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemParaViagem = new ParametrosEnum("TotemParaViagem", "Totem - Meio de consumo para levar para viagem", "true", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemImprimirFichasConsumacao = new ParametrosEnum("TotemImprimirFichasConsumacao", "Totem - Imprimir Fichas de Consumação", "false", typeof(bool), "Totem");
        /// <summary>
        /// The list of selected card brands is one text value with an empty default; this class
        /// does not define its separator or format.
        /// </summary>
        public static readonly ParametrosEnum TotemBandeirasSelecionadas = new ParametrosEnum("TotemBandeirasSelecionadas", "Totem - Bandeiras selecionadas pelo cliente para informar quais são aceitas no ato da venda", "", typeof(string), "Totem");
        /// <summary>
        /// Payment-method switches: debit, credit and Pix default to "true"; the two voucher kinds
        /// default to "false".
        /// </summary>
        public static readonly ParametrosEnum TotemAtivarDebito = new ParametrosEnum("TotemAtivarDebito", "Totem - Ativar pagamentos via Cartão de Débito", "true", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemAtivarCredito = new ParametrosEnum("TotemAtivarCredito", "Totem - Ativar pagamentos via Cartão de Crédito", "true", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemAtivarAlimentacao = new ParametrosEnum("TotemAtivarAlimentacao", "Totem - Ativar pagamentos via Vale Alimentação", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemAtivarRefeicao = new ParametrosEnum("TotemAtivarRefeicao", "Totem - Ativar pagamentos via Vale Refeição", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemAtivarPix = new ParametrosEnum("TotemAtivarPix", "Totem - Ativar pagamentos via Pix", "true", typeof(bool), "Totem");
        /// <summary>
        /// Name, phone and document each come as a pair of bools, one to ask and one to require. By
        /// default only the document is asked for ("true") and none is required.
        /// </summary>
        public static readonly ParametrosEnum TotemSolicitarNome = new ParametrosEnum("TotemSolicitarNome", "Totem - Solicitar nome do cliente antes do pagamento", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemNomeObrigatorio = new ParametrosEnum("TotemNomeObrigatorio", "Totem - Tornar o nome do cliente obrigatório no pedido", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemSolicitarTelefone = new ParametrosEnum("TotemSolicitarTelefone", "Totem - Solicitar telefone do cliente antes do pagamento", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemTelefoneObrigatorio = new ParametrosEnum("TotemTelefoneObrigatorio", "Totem - Tornar o telefone do cliente obrigatório no pedido", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemSolicitarDocumento = new ParametrosEnum("TotemSolicitarDocumento", "Totem - Solicitar CPF/CNPJ do cliente antes do pagamento", "true", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemDocumentoObrigatorio = new ParametrosEnum("TotemDocumentoObrigatorio", "Totem - Tornar o CPF/CNPJ obrigatório no pedido", "false", typeof(bool), "Totem");
        public static readonly ParametrosEnum TotemExibirCategoriaPromo = new ParametrosEnum("TotemExibirCategoriaPromo", "Totem - Exibir categoria Promoções no cardápio", "false", typeof(bool), "Totem");
        /// <summary>
        /// The default holds named placeholders in braces, which differ from numeric
        /// composite-format indexes like "{0}". The \r\n escapes split it into three lines:
        /// product, description and price.
        /// </summary>
        public static readonly ParametrosEnum ChatBotProductTemplate = new ParametrosEnum("ChatBotProductTemplate", "Chat Bot - Template para prompt", "Produto: {tipo_produto} {nome_produto} {tamanho_produto}\r\nDescrição: {descricao_produto}\r\nPreço: {preco_venda}", typeof(string), "Chat Bot");
        /// <summary>
        /// The group label "Produtos" is a different string from "Produtos e Estoque", so this
        /// setting does not share a group with the stock settings.
        /// </summary>
        public static readonly ParametrosEnum VincularRespostasWizardItemPai = new ParametrosEnum("VincularRespostasWizardItemPai", "Wizard - Vincular as respostas (complementos e observações) no item principal", "false", typeof(bool), "Produtos");
        public static readonly ParametrosEnum MostrarAvisoLimparBase = new ParametrosEnum("MostrarAvisoLimparBase", "Limpar dados existentes", "false", typeof(bool), "Consumer");
        public static readonly ParametrosEnum ManipularNotificacoes = new ParametrosEnum("ManipularNotificacoes", "Manipulação de notificações do sistema", "true", typeof(bool), "Consumer");
        /// <summary>
        /// The default period is 90 days, written as an int in text.
        /// </summary>
        public static readonly ParametrosEnum CrmDiasCalculo = new ParametrosEnum("CrmDiasCalculo", "Dias para cálculo de valores", "90", typeof(int), "CRM");
        /// <summary>
        /// The default "0" is an int as text and sits beside the two CRM date settings below.
        /// </summary>
        public static readonly ParametrosEnum CrmUltimoClienteProcessado = new ParametrosEnum("CrmUltimoClienteProcessado", "Último cliente processado", "0", typeof(int), "CRM");
        /// <summary>
        /// DateTime.MinValue is formatted through the ToStringUniversal extension during static
        /// initialization; because MinValue never changes, this default is the same on every run.
        /// </summary>
        public static readonly ParametrosEnum CrmUltimaVerificacaoAvaliacaoEm = new ParametrosEnum("CrmUltimaVerificacaoAvaliacaoEm", "Última verificação de avaliação", DateTime.MinValue.ToStringUniversal(true), typeof(DateTime), "CRM");
        public static readonly ParametrosEnum CrmUltimaVerificacaoRecuperacaoEm = new ParametrosEnum("CrmUltimaVerificacaoRecuperacaoEm", "Última verificação de recuperação", DateTime.MinValue.ToStringUniversal(true), typeof(DateTime), "CRM");
        /// <summary>
        /// The channel is chosen by text, with default "Nenhuma"; the type is string, not an enum.
        /// </summary>
        public static readonly ParametrosEnum CrmWhatsAppTipoIntegracao = new ParametrosEnum("CrmWhatsAppTipoIntegracao", "Definir qual canal está ativo para envio de mensagens via WhatsApp", "Nenhuma", typeof(string), "CRM");
        /// <summary>
        /// With defaults of 200 messages a day and 3 minutes between sends, sending the full limit
        /// at that interval spans 200 × 3 = 600 minutes, or 10 hours.
        /// </summary>
        public static readonly ParametrosEnum CrmLimiteDiarioMensagens = new ParametrosEnum("CrmLimiteDiarioMensagens", "Número de mensagens enviadas diariamente.", "200", typeof(int), "CRM");
        public static readonly ParametrosEnum CrmIntervaloEntreEnviosEmMinutos = new ParametrosEnum("CrmIntervaloEntreEnviosEmMinutos", "Intervalo para envio de mensagens (minutos).", "3", typeof(int), "CRM");
        /// <summary>
        /// Declared Int16, so a stored value must fit between -32768 and 32767; the two NFe/NFCe
        /// counters below use Int64 instead.
        /// </summary>
        public static readonly ParametrosEnum SincFiscalUltimaEstacao = new ParametrosEnum("SincFiscalUltimaEstacao", "Última estação com arquivos fiscais em sincronização", "0", typeof(Int16), "Agent");
        public static readonly ParametrosEnum SincFiscalDiretorioXml = new ParametrosEnum("SincFiscalDiretorioXml", "Diretório para consolidação dos arquivos", "", typeof(string), "Agent");
        public static readonly ParametrosEnum SincFiscalUltimaNFCeConsolidada = new ParametrosEnum("SincFiscalUltimaNFCeConsolidada", "Última NFCe consolidada", "0", typeof(Int64), "Agent");
        public static readonly ParametrosEnum SincFiscalUltimaNFeConsolidada = new ParametrosEnum("SincFiscalUltimaNFeConsolidada", "Última NFe consolidada", "0", typeof(Int64), "Agent");
        /// <summary>
        /// DateTime.Now is read once, when the class's static fields are initialized, and formatted
        /// with ToStringUniversal. The default therefore reflects the moment the type was
        /// initialized in the running process, not when the setting is later read, and differs from
        /// run to run.
        /// </summary>
        public static readonly ParametrosEnum SincFiscalInicioGravacaoArquivoEm = new ParametrosEnum("SincFiscalInicioGravacaoArquivoEm", "Início da gravação dos arquivos XML", DateTime.Now.ToStringUniversal(true), typeof(DateTime), "Agent");
        public static readonly ParametrosEnum SincFiscalDiretorioXmlCompartilhado = new ParametrosEnum("SincFiscalDiretorioXmlCompartilhado", "Nome compartilhamento diretório xmls para consulta dos arquivos", "", typeof(string), "Agent");
        /// <summary>
        /// The retention period defaults to 180 days, an int as text.
        /// </summary>
        public static readonly ParametrosEnum SincFiscalDiasRetencaoXml = new ParametrosEnum("SincFiscalDiasRetencaoXml", "Número de dias de retenção dos arquivos XML fiscais", "180", typeof(int), "Agent");
        /// <summary>
        /// The last entry; its group label "CefSharp" is used only here, and the default is empty
        /// text.
        /// </summary>
        public static readonly ParametrosEnum CefSharpSettings = new ParametrosEnum("CefSharpSettings", "Configurações do CefSharp", "", typeof(string), "CefSharp");

    }
}
