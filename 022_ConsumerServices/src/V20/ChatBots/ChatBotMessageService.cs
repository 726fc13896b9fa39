/*
 * Builds WhatsApp bot messages for a customer: an order confirmation, an order status update and a
 * CRM campaign text. Each result is a ListResponse of MessageBotInfo drawn from a message queue
 * addressed by phone or WhatsApp id. Inicializar must run first, because it creates the text
 * service, the formatter and the menu link that the other methods read. Campaign messages take
 * customer data from RetornarDadosInternal, whose fields fill a placeholder dictionary that is
 * substituted into the campaign text. Each public method catches every exception, logs it and
 * returns an unsuccessful response instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Consumer.Common.Db;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Services.PedidoOnline.Extensions;
using Consumer.Services.Utils.Formatadores;
using Consumer.Services.V20.Crm;
using Consumer.ServiceAbstractions.Services.ChatBots;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;
using Consumer.ServiceAbstractions.Services.Crm.Filas;
using Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.ChatBots;

public class ChatBotMessageService : ServiceUnit, IChatBotMessageService
{
    /// <summary>
    /// Menu link built from the MeldaNia configuration address in Inicializar; it is copied into
    /// DadosMensagem.LinkCardapio for campaign placeholders.
    /// </summary>
    private string enderecomd;
    private ITextMessageService srvmessage;
    private FormatadorWhatsApp formatador;

    public override void Inicializar()
    {
        base.Inicializar();
        // Produces the confirmation and status texts using the merchant and work-day data held by
        // ChatDataFlyweigth.
        this.srvmessage = new SystemTextMessageService(ChatDataFlyweigth.Merchant, ChatDataFlyweigth.WorkDays);
        this.formatador = new FormatadorWhatsApp();
        // With throwWhenNull false, a missing configuration does not stop initialization; the
        // null-conditional then passes a null address to RetornarLinkCardapio.
        var mdConfig = ConfiguracaoFlyweight.GetMeldaNiaConfig(throwWhenNull: false);
        this.enderecomd = (mdConfig?.Endereco).RetornarLinkCardapio();
    }

    /// <summary>
    /// Queues two messages, a greeting by first name and then the formatted order summary; a
    /// failure after the first AddMessage discards the queue and returns only the error.
    /// </summary>
    public ListResponse<MessageBotInfo> CriarMensagensConfirmacao(FilaPedidoConfirmacao mensagem)
    {
        ListResponse<MessageBotInfo> response;
        try
        {
            var contatoPedido = Options.Unit.Contato.SelecionarPorPedido(mensagem.CodigoPedido);
            if (contatoPedido == null)
                DBKeyNotFoundException.Throw("Cliente-Pedido", mensagem.CodigoPedido);

            // Only the digits of the main phone are kept here, while the status path passes
            // FONEPRINCIPAL as stored.
            var responsePhone = contatoPedido.FONEPRINCIPAL.SelecionarApenasNumeros();
            // First name is the text before the first space, so "Ana Maria Souza" gives "Ana"; a
            // null NOME gives null.
            var nome = contatoPedido.NOME?.Split(' ')[0];

            var textoConfirmacao = srvmessage.CreateConfirmationMessage(nome);

            var msgQueue = MessageQueueService.CreateFromPhoneOrId(responsePhone, contatoPedido.WHATSAPPID);
            msgQueue.AddMessage(textoConfirmacao);

            var responsePedido = SrvFactory.CriarVendaHubService().SelecionarResumoImpressao(mensagem.CodigoPedido);
            // ThrowWhenFalse raises a ResponseException, which the first catch turns back into a
            // list response from the failed response itself.
            responsePedido.ThrowWhenFalse();

            var responseText = formatador.Formatar(responsePedido.Model);
            responseText.ThrowWhenFalse();

            // The variable is reused so that the formatted order summary becomes the second queued
            // message.
            textoConfirmacao = responseText.Model;
            msgQueue.AddMessage(textoConfirmacao);

            response = new ListResponse<MessageBotInfo>(msgQueue.GetList());
        }
        catch (ResponseException ex)
        {
            Logger?.WriteResponse(ex.Response);
            response = ex.Response.ToListResponse<MessageBotInfo>();
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ListResponse<MessageBotInfo>(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new ListResponse<MessageBotInfo>(ex);
        }

        return response;
    }

    /// <summary>
    /// Builds one message made of the status text, a blank line and the standard footer.
    /// </summary>
    public ListResponse<MessageBotInfo> CriarMensagensStatus(FilaPedidoStatus mensagem)
    {
        ListResponse<MessageBotInfo> response;
        try
        {
            var contatoPedido = Options.Unit.Contato.SelecionarPorPedido(mensagem.CodigoPedido);
            if (contatoPedido == null)
                DBKeyNotFoundException.Throw("Cliente-Pedido", mensagem.CodigoPedido);

            // Status messages need the MeldaNia order because its GUID goes into the status text.
            var mdPedido = Options.Unit.MeldaNiaPedido.SelecionarPedido(mensagem.CodigoPedido);
            if (mdPedido == null)
                DBKeyNotFoundException.Throw("MeldaNiaPedido", mensagem.CodigoPedido);

            var responsePhone = contatoPedido.FONEPRINCIPAL;
            var nome = contatoPedido.NOME?.Split(' ')[0];
            // A null or empty GUID becomes Guid.Empty; a non-empty malformed value makes
            // Guid.Parse throw, which the general catch turns into an error response.
            var guidPedido = string.IsNullOrEmpty(mdPedido.GUIDPEDIDOMELDANIA) ? Guid.Empty : Guid.Parse(mdPedido.GUIDPEDIDOMELDANIA);

            var msgQueue = MessageQueueService.CreateFromPhoneOrId(responsePhone, contatoPedido.WHATSAPPID);

            var sb = new StringBuilder();
            var textoAdicional = srvmessage.CreateStatusMessage(guidPedido, mensagem.Status, nome, responsePhone);
            sb.Append(textoAdicional);
            // Two line breaks leave a blank line between the status text and the footer.
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            textoAdicional = SystemTextMessageService.CreateFooterMessage();
            sb.Append(textoAdicional);

            var textoConfirmacao = sb.ToString();
            msgQueue.AddMessage(textoConfirmacao);
            response = new ListResponse<MessageBotInfo>(msgQueue.GetList());
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ListResponse<MessageBotInfo>(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new ListResponse<MessageBotInfo>(ex);
        }

        return response;
    }

    /// <summary>
    /// Returns the first entry that passes ValidarCelular, otherwise the first non-empty entry,
    /// otherwise null; if only the second entry passes the check, it wins even when the first is
    /// non-empty.
    /// </summary>
    private string SelecionarPrimeiroCelular(string[] telefones)
    {
        string telefoneEncontrado = null;
        foreach (var telefone in telefones)
        {
            if (telefone.ValidarCelular())
            {
                telefoneEncontrado = telefone;
                break;
            }
        }

        if (telefoneEncontrado == null)
        {
            // Fallback for when no entry looks like a mobile number: any non-empty number is
            // better than none.
            telefoneEncontrado = telefones.Where(r => !string.IsNullOrEmpty(r)).FirstOrDefault();
        }

        return telefoneEncontrado;
    }

    /// <summary>
    /// Collects the campaign data for a customer and throws when the customer is missing or has
    /// neither a usable phone nor a WhatsApp id; callers catch these exceptions.
    /// </summary>
    private DadosMensagem RetornarDadosInternal(int codCliente)
    {
        var dados = new DadosMensagem();

        var cliente = Options.Unit.Contato.SelecionarCliente(codCliente, true);
        if (cliente == null) DBKeyNotFoundException.Throw<int>("Cliente", codCliente);


        // Array order sets priority: the main phone is tested before the cell phone.
        string[] telefones = [cliente.FONEPRINCIPAL, cliente.FONECELULAR];
        dados.Telefone = SelecionarPrimeiroCelular(telefones);

        // A customer is reachable when either a phone or a WhatsApp id exists; only when both are
        // missing is the request rejected.
        if (dados.Telefone == null && string.IsNullOrEmpty(cliente.WHATSAPPID))
        {
            throw new RuleValidationException($"Cliente {cliente.CODIGO} com número de celular vazio e sem identificador.");
        }

        dados.WhatsAppId = cliente.WHATSAPPID;
        dados.NomeCliente = cliente.NOME;
        dados.PrimeiroNome = cliente.NOME?.Split(' ')[0];
        // These defaults remain when there is no CRM record, no preferred product or no loyalty
        // campaign.
        dados.ProdutoPreferido = Siglas.NaoDefinido;
        dados.UltimaCompra = default(DateTime?);
        dados.LinkCardapio = enderecomd;
        dados.SaldoCashBackConsumer = 0;

        var crmCliente = Options.Unit.CrmCliente.Find(codCliente);
        if (crmCliente != null)
        {
            dados.UltimaCompra = crmCliente.ULTIMOPEDIDOEM;
        }

        if (crmCliente?.CODIGOPRODUTODETALHEPREFERIDO != null)
        {
            var detalheProduto = Options.Unit.ProdutoDetalhe.Selecionar(crmCliente.CODIGOPRODUTODETALHEPREFERIDO.Value);
            dados.ProdutoPreferido = detalheProduto.NomeExtendido;
        }

        var campanhaService = SrvFactory.CriarCampanhaService();
        var responseCampanhas = campanhaService.SelecionarResumosPorTipo(codCliente,
            ServiceAbstractions.Services.Promocoes.TiposCampanhaFidelidade.Fidelidade);
        responseCampanhas.ThrowWhenFalse();
        // Only the first loyalty campaign summary supplies the balance; a null Model or an empty
        // list leaves it at 0.
        var campanha = responseCampanhas.Model?.FirstOrDefault();
        if (campanha != null)
        {
            dados.SaldoCashBackConsumer = campanha.Saldo;
        }

        return dados;
    }

    /// <summary>
    /// Public wrapper that turns lookup and validation exceptions into a failed SingleResponse.
    /// </summary>
    public SingleResponse<DadosMensagem> RetornarDados(int codCliente)
    {
        try
        {
            return new SingleResponse<DadosMensagem>(RetornarDadosInternal(codCliente));
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            return new SingleResponse<DadosMensagem>(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            return new SingleResponse<DadosMensagem>(ex);
        }
    }

    /// <summary>
    /// Replaces every occurrence of each key in dictionary enumeration order, so text inserted by
    /// one replacement is still searched by the keys that follow.
    /// </summary>
    private string FormatarMensagem(string mensagem, Dictionary<string, string> variaveis)
    {
        var mensagemFormatada = mensagem;
        foreach (var kvp in variaveis)
        {
            mensagemFormatada = mensagemFormatada.Replace(kvp.Key, kvp.Value);
        }
        return mensagemFormatada;
    }

    /// <summary>
    /// Resolves the customer's placeholders, loads the campaign, checks that a required menu link
    /// exists, substitutes the values and appends the footer and exit texts as one message.
    /// </summary>
    public ListResponse<MessageBotInfo> CriarMensagemCrmCampanha(InfoCrmMensagemCampanha mensagem)
    {
        ListResponse<MessageBotInfo> response;
        try
        {
            var dados = RetornarDadosInternal(mensagem.CodigoCliente);
            // One entry per available variable, keyed by NomeQrCode; duplicate names would make
            // ToDictionary throw.
            var variaveis = CampanhaVariaveis.Disponiveis.ToDictionary(v => v.NomeQrCode, v => ResolvedorVariavelCampanha.Resolver(v, dados));

            //Valores preferencialmente calculados aqui.
            variaveis.Add(CampanhaVariaveis.UltimaCompra, dados.UltimaCompra.ToStringBrDate("/", Siglas.NaoDefinido));
            // Add is used rather than the indexer, so these keys must not already come from
            // Disponiveis, or the resulting ArgumentException ends in the general catch.
            variaveis.Add(CampanhaVariaveis.SaldoCashbackConsumer, dados.SaldoCashBackConsumer.ConverterComCasasDecimaisBr());

            if (mensagem.CodigoPedido.HasValue)
            {
                // Without an order code the order-code placeholder is never replaced and stays
                // literally in the text.
                variaveis.Add(CampanhaVariaveis.CodigoPedido, mensagem.CodigoPedido.ToString());
            }

            // The WhatsApp id is passed first and the phone second, the reverse of the argument
            // order in the order-message methods.
            var msgQueue = MessageQueueService.CreateFromIdOrPhone(dados.WhatsAppId, dados.Telefone);

            var campanha = Options.Unit.CrmCampanha.Find(mensagem.CodigoCampanha);

            if (campanha == null)
                DBKeyNotFoundException.Throw<int>("CRMCampanha", mensagem.CodigoCampanha);

            // A campaign text containing the menu placeholder is rejected when the resolved link
            // is null or empty, rather than sent with a blank link; a null MENSAGEM makes the
            // comparison false, so that check is skipped.
            if (campanha.MENSAGEM?.IndexOf(CampanhaVariaveis.LinkCardapio, StringComparison.Ordinal) >= 0
                && string.IsNullOrEmpty(variaveis[CampanhaVariaveis.LinkCardapio]))
            {
                throw new RuleValidationException(
                    $"Campanha {campanha.CODIGO}: a mensagem usa {CampanhaVariaveis.LinkCardapio}, " +
                    "mas o cardápio MeldaNia não está configurado.");
            }

            var textoConfirmacao = FormatarMensagem(campanha.MENSAGEM, variaveis);

            // The footer and then the exit text follow the campaign text, each after a blank line.
            var sb = new StringBuilder(textoConfirmacao);

            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            var textoAdicional = SystemTextMessageService.CreateFooterMessage();
            sb.Append(textoAdicional);

            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            textoAdicional = SystemTextMessageService.CreateExitMessage();
            sb.Append(textoAdicional);

            textoConfirmacao = sb.ToString();
            msgQueue.AddMessage(textoConfirmacao);
            response = new ListResponse<MessageBotInfo>(msgQueue.GetList());
        }
        catch (DBKeyNotFoundException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ListResponse<MessageBotInfo>(ex);
        }
        catch (RuleValidationException ex)
        {
            Logger?.WriteError(ex.Message);
            response = new ListResponse<MessageBotInfo>(ex);
        }
        catch (NullReferenceException ex)
        {
            Logger?.WriteException(ex);
            response = new ListResponse<MessageBotInfo>(ex);
        }
        catch (Exception ex)
        {
            Logger?.WriteException(ex);
            response = new ListResponse<MessageBotInfo>(ex);
        }

        // Every failure also logs an alert naming the customer code, even when the failure came
        // from the campaign lookup.
        if (!response.Success) Logger?.WriteAlert($"Ocorreu um erro ao selecionar os dados do cliente: {mensagem.CodigoCliente}");

        return response;
    }
}
