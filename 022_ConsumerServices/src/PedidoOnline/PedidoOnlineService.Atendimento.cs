/*
 * Turns a selected online order into a local order with customer, address, delivery record,
 * payments and items, then confirms it with the provider, on a path chosen by OrigemPedido. The
 * MeldaNia path checks the provider status and the local MELDANIAPEDIDO row first, and undoes the
 * order if confirmation fails and a recheck still shows status 3 or fails. The DeliveryHub path
 * settles cancelled, cancel-requested and disputed orders early, only confirms imported ones, and
 * otherwise saves the order first and undoes it on any confirmation failure. Payment and item
 * steps have their own try blocks, so their failures add messages without undoing the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeliveryIntegration.Domain;
using DeliveryIntegration.Domain.Entities;
using CLIENTEINTEGRACAO = CALVONO.Consumer.Data.Entities.CLIENTEINTEGRACAO;
using CONTATOS = CALVONO.Consumer.Data.Entities.CONTATOS;
using DELIVERY = CALVONO.Consumer.Data.Entities.DELIVERY;
using ENDERECO = CALVONO.Consumer.Data.Entities.ENDERECO;
using ITENSPEDIDO = CALVONO.Consumer.Data.Entities.ITENSPEDIDO;
using PEDIDOS = CALVONO.Consumer.Data.Entities.PEDIDOS;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Models;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Db.Firebird;
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using Consumer.Resources.Services;
using Consumer.Services.Config;
using Consumer.Services.Geral;
using Consumer.Services.Estoque;
using Consumer.Services.Pedido;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using Consumer.Services.PedidoOnline.Extensions;
using Consumer.Services.PedidoOnline.Integracoes.Providers;
using Consumer.Services.V20;

using System.Data.Entity;
using MeldaNia.Dto;
using Newtonsoft.Json;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Common.Fiscal;
using Consumer.ServiceAbstractions.Commom;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.Utils.Extensions.Logging;
using Consumer.CommonObjects.Logging;
using Consumer.Utils.Extensions.Responses;

namespace Consumer.Services.PedidoOnline
{
    public partial class PedidoOnlineService : ServiceContext
    {
        /// <summary>
        /// Returns a response whose Model always carries the selected order. ErrorMessages collects
        /// problems that do not stop the flow. Success is assigned explicitly only on some paths,
        /// and several early returns leave it untouched and report through ErrorMessages instead.
        /// codigoCaixa is forwarded to the payment helpers. autoImprimirCozinha only decides
        /// AbrirPedido when every item went in cleanly. integrarMesmoSeJaAceito and codigoUsuario
        /// are read only on the DeliveryHub path, since the MeldaNia path creates its order with
        /// Settings.CodigoUsuario.
        /// </summary>
        public async Task<SingleResponse<PedidoOnlineAtenderViewModel>> AtenderPedido(PedidoOnlineDto pedidoSelecionado, int? codigoCaixa, int codigoUsuario, bool autoImprimirCozinha, bool integrarMesmoSeJaAceito = false)
        {
            // Built before any check so that every early return still hands the selected order
            // back to the caller inside the view model.
            var response = new SingleResponse<PedidoOnlineAtenderViewModel>()
            {
                Model = new PedidoOnlineAtenderViewModel()
                {
                    PedidoOnline = pedidoSelecionado
                }
            };

            // Loads the NFC-e configuration through its own short-lived context before either path
            // starts. The context is disposed right after, and the order work below opens new
            // ones.
            using (var dbctx = new ConsumerContext(Settings.Conexao!))
            {
                new ConfigNFCeService(null, dbctx).ObterConfigNFCe();
            }

            // Order settings from ConfiguracaoFlyweight. The null-forgiving operator assumes they
            // are loaded, so a missing config fails on the next read.
            var pedidoConfig = ConfiguracaoFlyweight.GetPedidoConfig()!;

            // Collaborator placed on the new order, chosen in priority order: a nonzero
            // CodigoEntregadorPadraoDelivery, then the logged-in contact when
            // AtribuiUsuarioNovoPedidoEntregador is set, else 0. With a default of 7 whose contact
            // is active, the order gets 7.
            int codigoEntregador = 0;

            if (pedidoConfig.CodigoEntregadorPadraoDelivery != 0)
            {
                // The default is used only while its contact is still an active delivery person.
                // An inactive one leaves the code at 0 rather than falling back to the logged-in
                // contact, because that fallback only applies when the default is 0.
                var verificacaoEntregadorAtivo = SrvFactory.CriarContatoService().VerificarEntregadorAtivo(pedidoConfig.CodigoEntregadorPadraoDelivery);
                verificacaoEntregadorAtivo.ThrowWhenFalse();

                if (verificacaoEntregadorAtivo.Model)
                {
                    codigoEntregador = pedidoConfig.CodigoEntregadorPadraoDelivery;
                }
            }
            else if (pedidoConfig.AtribuiUsuarioNovoPedidoEntregador)
            {
                codigoEntregador = clsParametros.CodigoContatoLogado;
            }

            // Summary of the MeldaNia order, its items and its outcome. It is filled as the order
            // is built and logged as JSON only when the provider accepts the order or the order is
            // undone.
            var logPedido = new vmLogPedido();

            if (pedidoSelecionado.OrigemPedido == OrigemPedidoOnline.MeldaNia)
            {
                // The stored JSON is the provider's full order. This runs outside any try block,
                // so malformed or missing JSON throws straight to the caller.
                var pedidoFromJsonMd = JsonConvert.DeserializeObject<MdPedidoDto>(pedidoSelecionado.Json!)!;

                // The live status is fetched by GUID instead of trusting the queued JSON, and it
                // decides whether the order can be attended at all.
                var statusMd = await MeldaNia.ObterPedidoStatusMeldaNia(pedidoFromJsonMd.CodigoGuid);

                // When the status cannot be read, nothing is written locally. The caller gets a
                // message and the provider's error goes to the MeldaNia logger.
                if (!statusMd.Success)
                {
                    response.ErrorMessages.Add(PedidoOnlineRes.ImpossivelConfirmarStatusDoPedido);

                    MeldaNia.Logger?.WriteError($"{pedidoFromJsonMd.CodigoGuid}: {statusMd.ErrorMessage}");

                    return response;
                }

                // Only status 3 lets the order be built. Any other status refreshes the local
                // MELDANIAPEDIDO row with that status and returns, whether or not the row exists.
                if (statusMd.Model != 3)
                {
                    using (var dbctx = new ConsumerContext(Settings.Conexao!))
                    {
                        // Matched by the provider's numeric Codigo, not by the GUID used for the
                        // status call.
                        var pedidoIntegrado = dbctx.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == pedidoFromJsonMd.Codigo);

                        if (pedidoIntegrado != null)
                        {
                            // A row already linked to a local order reports that order's code
                            // instead of the status text.
                            if (pedidoIntegrado!.CODIGOPEDIDOCONSUMER != null)
                            {
                                response.ErrorMessages.Add(
                                    string.Format(PedidoOnlineRes.PedidoJaFoiAtendido,
                                    pedidoIntegrado.CODIGOPEDIDOCONSUMER)
                                );
                            }
                            else
                            {
                                // Otherwise the operator sees the provider status as described by
                                // RetornaDescricaoStatusMeldaNia.
                                response.ErrorMessages.Add(String.Format(Consumer.Resources.Services.PedidoOnlineRes.StatusDoPedidoNaoPermiteAtendimento, Consumer.Services.PedidoOnline.Integracoes.Providers.MeldaNiaIntegracaoService.RetornaDescricaoStatusMeldaNia(statusMd.Model)));

                                // Status 9 also stamps DATADELETE on the row, which the added
                                // message presents as taking it out of the attendance queue.
                                if (statusMd.Model == 9)
                                {
                                    response.ErrorMessages.Add(PedidoOnlineRes.PedidoSeraRemovidoDaFilaDeAtendimento);

                                    pedidoIntegrado.DATADELETE = DateTime.Now;
                                }
                            }

                            // Status and update time are written on every branch above, so the
                            // local row mirrors the provider even when it is already linked.
                            pedidoIntegrado.STATUS = statusMd.Model.ToString();

                            pedidoIntegrado.DATAUPDATE = DateTime.Now;

                            dbctx.SaveChanges();
                        }
                    }

                    return response;
                }

                // Second context for the actual work. PedidoService receives this same context, so
                // the order it creates and the rows added here go through one context and its
                // SaveChanges calls.
                using (var dbctx = new ConsumerContext(Settings.Conexao!))
                {
                    var pedidoService = new PedidoService(null, dbctx);

                    var pedidoIntegradoAnterior = dbctx.MELDANIAPEDIDO.FirstOrDefault(p => p.CODIGOPEDIDOMELDANIA == pedidoFromJsonMd.Codigo);

                    // Without the local row the method returns with no message and no order, since
                    // there is nothing to link the new order to.
                    if (pedidoIntegradoAnterior == null)
                    {
                        return response;
                    }

                    // A soft-deleted row means the order was cancelled, and a row with
                    // CODIGOPEDIDOCONSUMER was already turned into a local order. Both stop here,
                    // so a second attempt does not create a second local order.
                    if (pedidoIntegradoAnterior.DATADELETE != null)
                    {
                        response.ErrorMessages.Add(PedidoOnlineRes.PedidoJaCancelado);

                        return response;
                    }

                    if (pedidoIntegradoAnterior.CODIGOPEDIDOCONSUMER != null)
                    {
                        response.ErrorMessages.Add(PedidoOnlineRes.PedidoSelecionadoJaAtendido);

                        return response;
                    }

                    // Declared outside the try so the catch can hand it to
                    // DesfazerPedidoAndAmarracoes. It is still null if the failure happens before
                    // CriarNovoPedido.
                    PEDIDOS? pedido = null;

                    try
                    {
                        CLIENTEINTEGRACAO? clienteIntegracao = null;

                        // The provider's customer code as text. It becomes CODIGOINTEGRACAO of the
                        // link row created further down.
                        var codigoClienteIntegracao = pedidoFromJsonMd.CodigoConsumidor.ToString();

                        var emailCliente = pedidoFromJsonMd.MdClienteDto.Email;

                        var telefone1Cliente = Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone01);

                        // Looks for an existing contact using the customer code, e-mail and
                        // formatted first phone. clienteIntegracao is passed by value while null,
                        // so it is still null after the call.
                        var cliente = BuscarClienteExistenteMeldaNia(dbctx,
                            clienteIntegracao,
                            codigoClienteIntegracao,
                            emailCliente,
                            telefone1Cliente);

                        if (cliente == null)
                        {
                            // A new contact gets fixed defaults: COMISSAOCOLABORADOR 10, zero
                            // SALDOATUALCONTACORRENTE and LIMITECREDITOCONTACORRENTE,
                            // BLOQUEARVENDAAPOSLIMITE "S" and ARQUIVARFIADO Nao. It is added to
                            // the context only after the origin lookup and is written at the first
                            // SaveChanges below.
                            cliente = new CONTATOS()
                            {
                                TIPO = TiposContatos.ClienteFornecedor,
                                COMISSAOCOLABORADOR = 10,
                                SALDOATUALCONTACORRENTE = 0,
                                BLOQUEARVENDAAPOSLIMITE = "S",
                                ARQUIVARFIADO = OpcoesSN.Nao,
                                LIMITECREDITOCONTACORRENTE = 0,
                                DATAINSERT = DateTime.Now
                            };

                            // Marketplace orders are told apart by a UTM source that contains
                            // MeldaNia-Marketplace in any letter case, for example
                            // "meldania-marketplace-app". A missing UTM block or source counts as
                            // the online channel.
                            var isCanalMarketPlace = pedidoFromJsonMd.MdPedidoUtmDto?.Source != null
                                && pedidoFromJsonMd.MdPedidoUtmDto.Source.IndexOf("MeldaNia-Marketplace", StringComparison.OrdinalIgnoreCase) >= 0;

                            var codigoClienteOrigem = ObterCodigoClienteOrigemSistema(
                                dbctx,
                                isCanalMarketPlace
                                    ? ClienteOrigemSistema.MeldaNiaMarketplace
                                    : ClienteOrigemSistema.MeldaNiaOnline
                            );

                            // CODIGOCLIENTEORIGEM is set only when ObterCodigoClienteOrigemSistema
                            // finds a code, so a missing origin row leaves the field unset rather
                            // than failing.
                            if (codigoClienteOrigem.HasValue)
                            {
                                cliente.CODIGOCLIENTEORIGEM = codigoClienteOrigem;
                            }

                            dbctx.CONTATOS.Add(cliente);
                        }

                        // Each incoming field overwrites the contact only when it has content. A
                        // blank value in the order never erases data already on file, for new and
                        // existing contacts alike.
                        if (!String.IsNullOrWhiteSpace(pedidoFromJsonMd.MdClienteDto.DocumentoPrincipal))
                        {
                            cliente.CNPJOUCPF = pedidoFromJsonMd.MdClienteDto.DocumentoPrincipal;
                        }

                        if (!String.IsNullOrWhiteSpace(pedidoFromJsonMd.MdClienteDto.DocumentoSecundario))
                        {
                            cliente.RGOUIE = pedidoFromJsonMd.MdClienteDto.DocumentoSecundario;
                        }

                        if (!String.IsNullOrWhiteSpace(Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone01)))
                        {
                            cliente.FONEPRINCIPAL = Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone01);
                        }

                        // The second phone is stored as FONECELULAR only when its formatted form
                        // differs from the formatted first phone, so the same number is not saved
                        // in both fields.
                        if (!String.IsNullOrWhiteSpace(Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone02)) && Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone02) != Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone01))
                        {
                            cliente.FONECELULAR = Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone02);
                        }

                        if (!String.IsNullOrWhiteSpace(pedidoFromJsonMd.MdClienteDto.Nome))
                        {
                            cliente.NOME = pedidoFromJsonMd.MdClienteDto.Nome;
                        }

                        if (!String.IsNullOrWhiteSpace(pedidoFromJsonMd.MdClienteDto.Email))
                        {
                            cliente.EMAIL = pedidoFromJsonMd.MdClienteDto.Email;
                        }

                        if (pedidoFromJsonMd.MdClienteDto.DataNascimentoAbertura != null)
                        {
                            cliente.DATANASCIMENTO = pedidoFromJsonMd.MdClienteDto.DataNascimentoAbertura;
                        }

                        // Clears any soft delete, so a previously removed contact becomes active
                        // again when it places an order.
                        cliente.DATADELETE = null;

                        // The order's delivery address wins. The customer's main address is the
                        // fallback, and when both are missing an empty DTO is used further down.
                        var enderecoEntrega = pedidoFromJsonMd.MdEnderecoEntregaDto ?? pedidoFromJsonMd.MdClienteDto.MdEnderecoPrincipalDto;
                        ENDERECO? enderecoEntregaClienteNoBdConsumer = null;

                        if (enderecoEntrega != null)
                        {
                            // Deferred query over the contact's live addresses. Any reads it again
                            // below before the new address is added, so the new one never counts
                            // towards that check.
                            var enderecosClienteValidos = cliente.ENDERECOS.Where(w => !w.DATADELETE.HasValue);

                            var enderecoJaExiste = false;

                            foreach (var item in enderecosClienteValidos)
                            {
                                // An address matches when street, number, district, city, state
                                // and postal code are equal ignoring case, with nulls treated as
                                // empty and the incoming state cut to two letters. For example, a
                                // stored "SP" matches an incoming "sp".
                                if (Helper.ToStringOrEmptyString(item.LOGRADOURO).ToLower() == Helper.ToStringOrEmptyString(enderecoEntrega.EndLogradouro).ToLower()
                                    && Helper.ToStringOrEmptyString(item.NUMERO).ToLower() == Helper.ToStringOrEmptyString(enderecoEntrega.EndNumero).ToLower()
                                    && Helper.ToStringOrEmptyString(item.BAIRRO).ToLower() == Helper.ToStringOrEmptyString(enderecoEntrega.EndBairro).ToLower()
                                    && Helper.ToStringOrEmptyString(item.CIDADE).ToLower() == Helper.ToStringOrEmptyString(enderecoEntrega.EndCidade).ToLower()
                                    && Helper.ToStringOrEmptyString(item.UF).ToLower() == Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndEstado).ToLower(), 2)
                                    && Helper.ToStringOrEmptyString(item.CEP).ToLower() == Helper.ToStringOrEmptyString(enderecoEntrega.EndCep).ToLower())
                                {
                                    // A match is refreshed with the incoming values, cut to fixed
                                    // lengths (80, 2, 150 and 250), and becomes the address linked
                                    // to the delivery.
                                    item.LOGRADOURO = Helper.Truncate(enderecoEntrega.EndLogradouro, 80);
                                    item.NUMERO = Helper.ToStringOrEmptyString(enderecoEntrega.EndNumero);
                                    item.BAIRRO = Helper.ToStringOrEmptyString(enderecoEntrega.EndBairro);
                                    item.CEP = Helper.ToStringOrEmptyString(enderecoEntrega.EndCep);
                                    item.CIDADE = Helper.ToStringOrEmptyString(enderecoEntrega.EndCidade);
                                    item.UF = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndEstado), 2);
                                    item.COMPLEMENTO = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndComplemento), 150);
                                    item.REFERENCIA = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndReferencia), 250);

                                    // Manual coordinates are used only when both are present. With
                                    // just one of them set, both values come from the provider's
                                    // Lat and Lon.
                                    if (enderecoEntrega.LatManual != null && enderecoEntrega.LonManual != null)
                                    {
                                        item.LAT = Helper.ToDoubleOrNull(enderecoEntrega.LatManual);
                                        item.LON = Helper.ToDoubleOrNull(enderecoEntrega.LonManual);
                                    }
                                    else
                                    {
                                        item.LAT = Helper.ToDoubleOrNull(enderecoEntrega.Lat);
                                        item.LON = Helper.ToDoubleOrNull(enderecoEntrega.Lon);
                                    }

                                    item.DATAUPDATE = DateTime.Now;

                                    enderecoJaExiste = true;

                                    enderecoEntregaClienteNoBdConsumer = item;

                                    // The first match ends the search, so duplicate stored
                                    // addresses are left as they are.
                                    break;
                                }
                            }

                            if (enderecoJaExiste == false)
                            {
                                // Street, number, district, state, complement and reference are
                                // cut to 80, 10, 60, 2, 150 and 250 characters. Postal code and
                                // city are stored uncut.
                                var endereco = new ENDERECO()
                                {
                                    CODIGOCONTATO = cliente.CODIGO,
                                    LOGRADOURO = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndLogradouro), 80),
                                    NUMERO = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndNumero), 10),
                                    BAIRRO = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndBairro), 60),
                                    CEP = Helper.ToStringOrEmptyString(enderecoEntrega.EndCep),
                                    CIDADE = Helper.ToStringOrEmptyString(enderecoEntrega.EndCidade),
                                    UF = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndEstado), 2),
                                    COMPLEMENTO = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndComplemento), 150),
                                    REFERENCIA = Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndReferencia), 250),
                                    DATAINSERT = DateTime.Now
                                };

                                if (enderecoEntrega.LatManual != null && enderecoEntrega.LonManual != null)
                                {
                                    endereco.LAT = Helper.ToDoubleOrNull(enderecoEntrega.LatManual);
                                    endereco.LON = Helper.ToDoubleOrNull(enderecoEntrega.LonManual);
                                }
                                else
                                {
                                    endereco.LAT = Helper.ToDoubleOrNull(enderecoEntrega.Lat);
                                    endereco.LON = Helper.ToDoubleOrNull(enderecoEntrega.Lon);
                                }

                                // O PRINCIPAL/LAT/LON do contato so e atualizado se nao houver nenhum endereco principal ainda.
                                if (enderecosClienteValidos.Any(a => a.PRINCIPAL))
                                {
                                    // When the contact already has a main address, the new one is
                                    // added as secondary and the contact's own address columns
                                    // stay unchanged.
                                    endereco.PRINCIPAL = false;
                                    endereco.DESCRICAO = "Outros - MeldaNia";
                                }
                                else
                                {
                                    // The first address of a contact becomes the main one and is
                                    // copied onto the contact's own address columns, coordinates
                                    // included.
                                    endereco.PRINCIPAL = true;
                                    endereco.DESCRICAO = "Principal";
                                    cliente.ENDERECO = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.LOGRADOURO), 80);
                                    cliente.NUMERO = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.NUMERO), 10);
                                    cliente.BAIRRO = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.BAIRRO), 60);
                                    cliente.CEP = Helper.ToStringOrEmptyString(endereco.CEP);
                                    cliente.CIDADE = Helper.ToStringOrEmptyString(endereco.CIDADE);
                                    cliente.COMPLEMENTO = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.COMPLEMENTO), 150);
                                    cliente.REFERENCIA = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.REFERENCIA), 250);
                                    cliente.UF = Helper.Truncate(Helper.ToStringOrEmptyString(endereco.UF), 2);
                                    cliente.LAT = endereco.LAT;
                                    cliente.LON = endereco.LON;
                                }

                                // Added through the contact's collection and written with the
                                // first SaveChanges. It is also the address the delivery record
                                // points to.
                                cliente.ENDERECOS.Add(endereco);

                                enderecoEntregaClienteNoBdConsumer = endereco;
                            }
                        }
                        else
                        {
                            // With no address at all, an empty DTO keeps the later field reads
                            // from failing. ToStringOrEmptyString then yields empty strings, and
                            // no address is linked to the delivery.
                            enderecoEntrega = new MdEnderecoEntregaDto();
                        }

                        // The delivery fee row is looked up by the provider's fee code. It is
                        // linked to the address only when both the row and an address exist.
                        // Otherwise, a positive fee code adds a warning to check the fees and
                        // republish the menu.
                        var taxaEntrega = dbctx.TAXAENTREGA.Find(pedidoFromJsonMd.CodigoTaxaEntrega);

                        if (taxaEntrega != null && enderecoEntregaClienteNoBdConsumer != null)
                        {
                            enderecoEntregaClienteNoBdConsumer.CODIGOTAXAENTREGA = pedidoFromJsonMd.CodigoTaxaEntrega;
                        }
                        else
                        {
                            if (pedidoFromJsonMd.CodigoTaxaEntrega > 0)
                            {
                                response.ErrorMessages.Add($"Taxa não integrada! Verifique as taxas de entrega cadastradas e publique novamente seu cardápio.");
                            }
                        }

                        // The link row ties the provider's customer code to the local contact,
                        // using the origin "meldania".
                        if (clienteIntegracao == null && codigoClienteIntegracao != "")
                        {
                            // Because clienteIntegracao is still null at this point, a link row is
                            // added whenever the customer code is non-empty.
                            clienteIntegracao = new CLIENTEINTEGRACAO()
                            {
                                CODIGOINTEGRACAO = codigoClienteIntegracao,
                                CONTATOS = cliente,
                                ORIGEM = "meldania",
                                DATAINSERT = DateTime.Now
                            };

                            dbctx.CLIENTEINTEGRACAO.Add(clienteIntegracao);
                        }

                        // First save. It writes the contact, address and link row, so the contact
                        // has its database key before CriarNovoPedido receives cliente.CODIGO.
                        dbctx.SaveChanges();

                        // Observations start from the text stored on the MELDANIAPEDIDO row. Item
                        // error text is appended later, and the result becomes the delivery
                        // record's OBSERVACAO.
                        var observacaoMdGeralDelivery = Helper.ToStringOrEmptyString(pedidoIntegradoAnterior.OBSERVACOES);

                        // A code of 0 lets the order service choose the order number. Status "D"
                        // and the MeldaNia origin mark this as an online order.
                        pedido = pedidoService.CriarNovoPedido
                        (
                            numero: 0,
                            nome: null,
                            codigoCliente: cliente.CODIGO,
                            codigoColaborador: codigoEntregador,
                            origem: PedidoOrigens.MeldaNia,
                            qtdPessoas: 1,
                            items: null,
                            codigoUsuario: Settings.CodigoUsuario,
                            tag: "D",
                            itensSemEstoque: null,
                            maquinaId: Settings.ObterIdentificadorCompletoMaquina
                        );

                        // Address fields are copied only for CodigoTipoEntrega 1 and are empty
                        // strings otherwise. Phones, name and freight are copied for every type.
                        // STATUS starts as "I", and OBSERVACAO is filled after the items are
                        // processed.
                        var delivery_record = new CALVONO.Consumer.Data.Entities.DELIVERY()
                        {
                            BAIRRO = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndBairro), 60) : "",
                            CEP = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.ToStringOrEmptyString(enderecoEntrega.EndCep) : "",
                            CIDADE = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.ToStringOrEmptyString(enderecoEntrega.EndCidade) : "",
                            CODIGOPEDIDO = pedido.CODIGO,
                            CODIGOTIPOENTREGA = pedidoFromJsonMd.CodigoTipoEntrega,
                            ENDERECO = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndLogradouro), 80) : "",
                            NUMERO = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndNumero), 10) : "",
                            COMPLEMENTO = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndComplemento), 150) : "",
                            REFERENCIA = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndReferencia), 250) : "",
                            FONEPRINCIPAL = Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone01),
                            FONECELULAR = Helper.FormatarTelefone(pedidoFromJsonMd.MdClienteDto.Telefone02),
                            FRETE = pedidoFromJsonMd.ValorEntrega,
                            NOME = pedidoFromJsonMd.MdClienteDto.Nome,
                            CODIGOCONTATO = cliente.CODIGO,
                            STATUS = "I",
                            UF = pedidoFromJsonMd.CodigoTipoEntrega == 1 ? Helper.Truncate(Helper.ToStringOrEmptyString(enderecoEntrega.EndEstado), 2) : "",
                            OBSERVACAO = "",
                            CODIGOTAXAENTREGA = taxaEntrega == null ? null : taxaEntrega.CODIGO, // Utilizar a taxa mesmo se o pedido for para "Retirar na loja"
                        };

                        // The delivery points at the stored address only for type 1, and only when
                        // an address was matched or created above.
                        if (enderecoEntregaClienteNoBdConsumer != null)
                        {
                            if (pedidoFromJsonMd.CodigoTipoEntrega == 1)
                            {
                                delivery_record.CODIGOENDERECO = enderecoEntregaClienteNoBdConsumer.CODIGO;
                            }
                        }

                        // A scheduled time wins over the provider's expected delivery time and
                        // also flags the delivery as AGENDADO.
                        DateTime? dataHoraPrevistaEntrega = null;

                        if (pedidoFromJsonMd.DataHoraAgendado != null)
                        {
                            delivery_record.AGENDADO = true;
                            dataHoraPrevistaEntrega = pedidoFromJsonMd.DataHoraAgendado!.Value;
                        }
                        else
                        {
                            dataHoraPrevistaEntrega = pedidoFromJsonMd.DataEntregaPrevista;
                        }

                        // Atualiza apenas o documento do pedido.
                        if (!string.IsNullOrEmpty(pedidoFromJsonMd.CPFNotaFiscal))
                        {
                            var identificadorNota = new IdentificacaoNota();

                            // The type follows the digit count of the value from
                            // RetornarCnpjCpfSemMascara: 14 gives CNPJ, 11 gives CPF, and any
                            // other length also falls back to CPF. So a 12-digit value is stored
                            // as a CPF.
                            var numeroDocumentoMd = pedidoFromJsonMd.CPFNotaFiscal.RetornarCnpjCpfSemMascara();

                            switch (numeroDocumentoMd.Length)
                            {
                                case 11:
                                    identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CPF;
                                    break;
                                case 14:
                                    identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CNPJ;
                                    break;
                                default:
                                    identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CPF;
                                    break;
                            }

                            identificadorNota.NumeroDocumento = numeroDocumentoMd;

                            pedidoService.AtualizarDocumentos(pedido.CODIGO, identificadorNota);
                        }

                        // Type 1 is handled as a delivery: the expected time goes to
                        // ENTREGAPREVISTAEM and Entregar is set for the caller. Any other type
                        // stores the time as pickup time, and a scheduled pickup also fills
                        // ENTREGAPREVISTAEM.
                        if (delivery_record.CODIGOTIPOENTREGA == 1)
                        {
                            delivery_record.ENTREGAPREVISTAEM = dataHoraPrevistaEntrega;

                            response.Model.Entregar = true;

                            if (string.IsNullOrEmpty(delivery_record.ENDERECO))
                            {
                                // Only logs, so an empty street does not stop the order.
                                // enderecoEntrega is not null here because of the empty DTO
                                // fallback above.
                                Logger?.WriteAlert($"Pedido {delivery_record.CODIGOPEDIDO} com endereço vazio: '{enderecoEntrega!.EndLogradouro}'.");
                            }
                        }
                        else
                        {
                            delivery_record.RETIRADAPREVISTAEM = dataHoraPrevistaEntrega;

                            if (delivery_record.AGENDADO)
                            {
                                delivery_record.ENTREGAPREVISTAEM = dataHoraPrevistaEntrega;
                            }
                        }

                        dbctx.DELIVERY.Add(delivery_record);

                        // This link is what the earlier guard checks, so once it is saved a second
                        // attempt stops with the already-attended message. STATUSITENS stays "I"
                        // until every item has been added.
                        pedidoIntegradoAnterior!.CODIGOPEDIDOCONSUMER = pedido.CODIGO;
                        pedidoIntegradoAnterior.STATUSITENS = "I";

                        // Discounts add up from cashback, delivery discount and coupon. With
                        // TOTALDESCONTO 0, cashback 5, delivery discount 3 and coupon 10, the
                        // order ends with 18. The coupon value is counted even without a CUPOM
                        // row; only CODIGOCUPOM depends on the row.
                        pedido.VALORENTREGA = pedidoFromJsonMd.ValorEntrega;
                        if (pedidoFromJsonMd.ValorCashback != null)
                        {
                            pedido.TOTALDESCONTO = pedido.TOTALDESCONTO + pedidoFromJsonMd.ValorCashback;
                        }
                        if (pedidoFromJsonMd.ValorDescontoEntrega != null)
                        {
                            pedido.TOTALDESCONTO = pedido.TOTALDESCONTO + pedidoFromJsonMd.ValorDescontoEntrega;
                        }
                        if (pedidoFromJsonMd.CodigoCupom != null && pedidoFromJsonMd.ValorCupom != null)
                        {
                            pedido.TOTALDESCONTO = pedido.TOTALDESCONTO + pedidoFromJsonMd.ValorCupom;
                            var cupom = dbctx.CUPOM.Find(pedidoFromJsonMd.CodigoCupom!);
                            if (cupom != null)
                            {
                                pedido.CODIGOCUPOM = pedidoFromJsonMd.CodigoCupom;
                            }
                        }

                        // Second save. It writes the delivery record, the link on MELDANIAPEDIDO
                        // and the order totals before any optional step runs.
                        dbctx.SaveChanges();

                        // UTM data is optional. It is saved only with a non-empty source, and any
                        // failure is just logged so the order carries on.
                        try
                        {
                            var utm = pedidoFromJsonMd.MdPedidoUtmDto;
                            if (utm != null && !string.IsNullOrEmpty(utm.Source))
                            {
                                dbctx.PEDIDOUTM.Add(new PEDIDOUTM
                                {
                                    CODIGOPEDIDO = pedido.CODIGO,
                                    SOURCE = utm.Source,
                                    MEDIUM = utm.Medium,
                                    CAMPAIGN = utm.Campaign,
                                    DATAINSERT = DateTime.Now
                                });

                                dbctx.SaveChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger?.WriteException(ex);
                        }

                        // Marketplace customers get the "MeldaNia Marketplace" tag. A missing tag
                        // is created and saved at once so its CODIGO exists before the contact
                        // link is added. An existing link is not added again, and failures are
                        // only logged.
                        try
                        {
                            if (pedidoFromJsonMd.MdPedidoUtmDto?.Source != null 
                                && pedidoFromJsonMd.MdPedidoUtmDto.Source.IndexOf("MeldaNia-Marketplace", StringComparison.OrdinalIgnoreCase) >= 0 
                                && cliente != null 
                                && cliente.CODIGO > 0)
                            {
                                var tagMkt = dbctx.TAG.FirstOrDefault(x => x.DESCRICAO == "MeldaNia Marketplace");
                                if (tagMkt == null) 
                                { 
                                    tagMkt = new TAG { COR = "0", DESCRICAO = "MeldaNia Marketplace" }; 
                                    dbctx.TAG.Add(tagMkt); 
                                    dbctx.SaveChanges(); 
                                }
                                
                                if (!cliente.CONTATOTAG.Any(w => w.CODIGOTAG == tagMkt.CODIGO))
                                {
                                    dbctx.CONTATOTAG.Add(new CONTATOTAG { CODIGOCONTATO = cliente.CODIGO, CODIGOTAG = tagMkt.CODIGO });
                                }
                                dbctx.SaveChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger?.WriteException(ex);
                        }

                        // CodigoPedidoIntegrado is set before payments and items, so the caller
                        // knows the local order even if later steps add errors.
                        response.Model.CodigoPedidoIntegrado = pedido.CODIGO;

                        logPedido.CodigoPedido = pedido.CODIGO;
                        logPedido.Origem = pedidoSelecionado.OrigemPedido.ToString();
                        logPedido.Maquina = pedido.MAQUINAIDFULL!;
                        logPedido.Versao = Settings.VersaoSistemaResumida;
                        logPedido.Status = "Não finalizado";
                        // QuantidadeItens counts the provider's top-level items. logPedido.Itens
                        // below gets one entry per line actually sent to AdicionarItemPedido.
                        logPedido.QuantidadeItens = pedidoFromJsonMd.MdItensDto.Count();

                        try
                        {
                            // Payments are added when a cash register is open or when
                            // HabilitaPrevisaoPagamentoDelivery is on. The flag is also passed to
                            // the helper, and the caixa code goes along as received.
                            var habilitarIntegracaoPagamentoAutomaticamente = new ConfiguracaoService(Logger, dbctx).RetornarConfiguracao<bool>(ParametrosEnum.HabilitaPrevisaoPagamentoDelivery).Model;

                            if (clsParametros.CodigoCaixaAberto != null || habilitarIntegracaoPagamentoAutomaticamente)
                            {
                                var formasNaoEncontradas = new List<MdPagamentoDto>();

                                // AdicionarPagamentoFromMeldaNia fills formasNaoEncontradas with
                                // the provider payments it could not map to local ones.
                                MeldaNia.AdicionarPagamentoFromMeldaNia(pedido.CODIGO, codigoCaixa, pedidoFromJsonMd, formasNaoEncontradas, habilitarIntegracaoPagamentoAutomaticamente, dbctx);

                                if (formasNaoEncontradas.Count > 0)
                                {
                                    // Each unmapped payment becomes a "Forma de Pagamento" line,
                                    // followed by a "Bandeira" line when a card brand is present,
                                    // with a blank line between payments.
                                    var formas = string.Join(Environment.NewLine + Environment.NewLine, formasNaoEncontradas.Select(f => $"Forma de Pagamento: {f.DescricaoMetodoPagto} {(f.DescricaoBandeira != null ? Environment.NewLine + "Bandeira: " + f.DescricaoBandeira : string.Empty)}"));

                                    response.ErrorMessages.Add(PedidoOnlineRes.FormasPagamentoOuBandeirasNaoEncontradas + " " + Environment.NewLine + Environment.NewLine + formas);
                                }
                            }
                        }
                        catch (Exception exPagamento)
                        {
                            // A failure here only adds a message. The order and everything saved
                            // so far are kept.
                            response.ErrorMessages.Add(PedidoOnlineRes.ImpossivelIntegrarPagamentosAutomaticamente);

                            Logger?.WriteException(exPagamento);
                        }

                        try
                        {
                            // Two separate failure lists: provider items that could not be matched
                            // or built, and items AdicionarItemPedido reports as out of stock.
                            var itensProdutoInvalidos = new List<MdPedidoItemDto>();
                            var itensSemEstoque = new List<ItemSemEstoque>();

                            // Codigo MeldaNia do item pai -> PEDIDOITENS.CODIGO lançado, usado para vincular o CODIGOPAI dos filhos.
                            var mapeamentoCodigoMd = new Dictionary<long, int>();

                            if (pedidoFromJsonMd.MdItensDto != null)
                            {
                                // Items are walked in the order returned by
                                // OrdenarPaisAntesDosFilhos, so a parent recorded in
                                // mapeamentoCodigoMd can be found when a later item cites it
                                // through CodigoPai.
                                foreach (var mdItemPrincipal in PedidoOnline.Integracoes.Providers.MeldaNiaItensHierarquia.OrdenarPaisAntesDosFilhos(pedidoFromJsonMd.MdItensDto))
                                {
                                    // Collects failures for one top-level item and its children.
                                    // Any entry here keeps the whole group from being sent, so it
                                    // does not go in with missing parts.
                                    var invalidos = new List<MdPedidoItemDto>();
                                    try
                                    {
                                        // Lista de itensPedido para um pedido inteiro - permite que os filhos sejam adicionados ao pai
                                        var itensPedidoParaPedido = new List<ITENSPEDIDO>();

                                        // LocalizarProdutoDetalheMeldaNia maps the provider item
                                        // to a local product detail. A null result, or one without
                                        // PRODUTOS, marks the item invalid and skips its children.
                                        var produtoLocalizadoPrincipal = MeldaNia.LocalizarProdutoDetalheMeldaNia(dbctx, mdItemPrincipal);

                                        var itemPrincipal = new ITENSPEDIDO();

                                        if (produtoLocalizadoPrincipal == null || produtoLocalizadoPrincipal.PRODUTOS == null)
                                        {
                                            invalidos.Add(mdItemPrincipal);
                                        }
                                        else
                                        {
                                            itemPrincipal.PRODUTODETALHE = produtoLocalizadoPrincipal;

                                            itemPrincipal.QUANTIDADE = mdItemPrincipal.Quantidade;
                                            itemPrincipal.VALORUNITARIO = mdItemPrincipal.ValorUnitario;
                                            itemPrincipal.PRECOCUSTO = mdItemPrincipal.ValorCustoUnitario;
                                            // NUL characters are removed from the main item's
                                            // notes only; children keep their notes as sent.
                                            itemPrincipal.DETALHES = mdItemPrincipal.Observacoes?.Replace("\0", "");
                                            itemPrincipal.CODIGOPEDIDOORIGEM = (int)PedidoOrigens.MeldaNia;

                                            // A child cited by CodigoPai is placed under the local
                                            // line recorded for that parent. When the parent was
                                            // not recorded, the item goes in on its own and an
                                            // alert is logged.
                                            if (mdItemPrincipal.CodigoPai != null)
                                            {
                                                if (mapeamentoCodigoMd.TryGetValue(mdItemPrincipal.CodigoPai.Value, out int codigoPaiConsumerPrincipal))
                                                {
                                                    itemPrincipal.CODIGOPAI = codigoPaiConsumerPrincipal;
                                                }
                                                else
                                                {
                                                    // Pai citado pelo CodigoPai nao foi vinculado; o item segue sem hierarquia.
                                                    Logger?.WriteAlert($"Pedido {pedido.CODIGO}: item MeldaNia {mdItemPrincipal.Codigo} ({mdItemPrincipal.NomeProduto}) aponta para o pai {mdItemPrincipal.CodigoPai} que não foi vinculado (não lançado antes, pai combo/meio a meio, pai que não é item principal ou sem código gerado); item lançado sem hierarquia.");
                                                }
                                            }
                                        }

                                        if (invalidos.Count() == 0 && mdItemPrincipal.MdItensFilhosDto != null)
                                        {
                                            var quantidadePai0MeiaAMeia = false;

                                            // Set when a zero-quantity parent of product type 5
                                            // has at least one type-5 child below quantity 1, for
                                            // example a parent of quantity 0 with two type-5
                                            // children of 0.5 each.
                                            if (itemPrincipal.QUANTIDADE == 0m &&
                                                itemPrincipal.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5 &&
                                                mdItemPrincipal.MdItensFilhosDto.Any(p => p.Quantidade < 1 && p.CodigoTipoProduto == 5))
                                            {
                                                quantidadePai0MeiaAMeia = true;
                                            }

                                            foreach (var mdSub in mdItemPrincipal.MdItensFilhosDto)
                                            {
                                                var produtoLocalizadoSub = MeldaNia.LocalizarProdutoDetalheMeldaNia(dbctx, mdSub);

                                                // A child without a local product is recorded as
                                                // invalid and the loop moves on, so every unmatched
                                                // child is reported, not only the first.
                                                if (produtoLocalizadoSub == null)
                                                {
                                                    invalidos.Add(mdSub);
                                                    continue;
                                                }

                                                // Type-3 children are attached as ITENSPEDIDOFILHOS
                                                // of the main line instead of becoming separate
                                                // lines.
                                                if (produtoLocalizadoSub.PRODUTOS.CODIGOPRODUTOTIPO == 3)
                                                {
                                                    var itemTaxa = new ITENSPEDIDO();
                                                    itemTaxa.PRODUTODETALHE = produtoLocalizadoSub;
                                                    itemTaxa.QUANTIDADE = mdSub.Quantidade;
                                                    itemTaxa.VALORUNITARIO = mdSub.ValorUnitario;
                                                    itemTaxa.PRECOCUSTO = mdSub.ValorCustoUnitario;
                                                    itemTaxa.DETALHES = mdSub.Observacoes;
                                                    itemTaxa.CODIGOPEDIDOORIGEM = (int)PedidoOrigens.MeldaNia;

                                                    itemPrincipal.ITENSPEDIDOFILHOS.Add(itemTaxa);

                                                    continue;
                                                }

                                                var itemSub = new ITENSPEDIDO();
                                                itemSub.PRODUTODETALHE = produtoLocalizadoSub;
                                                itemSub.QUANTIDADE = mdSub.Quantidade;
                                                itemSub.VALORUNITARIO = mdSub.ValorUnitario;
                                                itemSub.PRECOCUSTO = mdSub.ValorCustoUnitario;
                                                itemSub.DETALHES = mdSub.Observacoes;
                                                itemSub.CODIGOPEDIDOORIGEM = (int)PedidoOrigens.MeldaNia;

                                                // The child points to the main line unless the flag
                                                // is set; with the flag set, only fractional type-5
                                                // children do. For example, with the flag on, a
                                                // type-5 child of 0.5 is linked while a type-1 child
                                                // of 1 goes in without ITEMPEDIDOPAI.
                                                if (!quantidadePai0MeiaAMeia || (itemSub.QUANTIDADE < 1 && itemSub.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5))
                                                {
                                                    itemSub.ITEMPEDIDOPAI = itemPrincipal;
                                                }

                                                // Every child built here, linked or not, goes into
                                                // the same list, so one AdicionarItemPedido call
                                                // handles the whole group.
                                                itensPedidoParaPedido.Add(itemSub);

                                                // Subitens aninhados são adicionados como filhos do subitem.
                                                if (mdSub.MdItensFilhosDto != null && mdSub.MdItensFilhosDto.Count() > 0)
                                                {
                                                    // An unmatched third-level entry is recorded as
                                                    // invalid too, which keeps the whole group out of
                                                    // the order.
                                                    foreach (var mdSubSub in mdSub.MdItensFilhosDto)
                                                    {
                                                        var produtoLocalizadoSubSub = MeldaNia.LocalizarProdutoDetalheMeldaNia(dbctx, mdSubSub);

                                                        if (produtoLocalizadoSubSub == null)
                                                        {
                                                            invalidos.Add(mdSubSub);
                                                            continue;
                                                        }

                                                        var itemSubSub = new ITENSPEDIDO();
                                                        itemSubSub.PRODUTODETALHE = produtoLocalizadoSubSub;
                                                        itemSubSub.QUANTIDADE = mdSubSub.Quantidade;
                                                        itemSubSub.VALORUNITARIO = mdSubSub.ValorUnitario;
                                                        itemSubSub.PRECOCUSTO = mdSubSub.ValorCustoUnitario;
                                                        itemSubSub.DETALHES = mdSubSub.Observacoes;
                                                        itemSubSub.CODIGOPEDIDOORIGEM = (int)PedidoOrigens.MeldaNia;

                                                        itemSub.ITENSPEDIDOFILHOS.Add(itemSubSub);
                                                    }
                                                }
                                            }
                                        }

                                        // Nothing is sent when any part of the group failed to
                                        // match.
                                        if (invalidos.Count() == 0)
                                        {
                                            var produtoTipo = produtoLocalizadoPrincipal!.PRODUTOS.CODIGOPRODUTOTIPO;

                                            // itemPrincipalTemFilhos holds when the main line is
                                            // of type 1 or 5 with quantity above 0, and at least
                                            // one linked child in the list is also of type 1 or 5.
                                            var itemPrincipalEhPrincipalOuMeiaAMeia = (produtoTipo == 1 || produtoTipo == 5) &&
                                                                                       itemPrincipal.QUANTIDADE > 0;

                                            var itemPrincipalTemFilhos = itemPrincipalEhPrincipalOuMeiaAMeia &&
                                                                         itensPedidoParaPedido.Count(f => f.ITEMPEDIDOPAI != null && (f.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 1 || f.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5)) > 0;

                                            // Position matters: a zero-quantity main line, or one
                                            // with such children, goes ahead of its children.
                                            // Otherwise it goes after them.
                                            if (itemPrincipal.QUANTIDADE == 0 || itemPrincipalTemFilhos)
                                            {
                                                // Se não informou a quantidade, é porque foi inserido em um combo
                                                // Coloca o item pai do combo no início da fila. Importante para separação de itens no combo.
                                                itensPedidoParaPedido.Insert(0, itemPrincipal);
                                            }
                                            else
                                            {
                                                itensPedidoParaPedido.Add(itemPrincipal);
                                            }

                                            // Only the DTO is changed. itemPrincipal.QUANTIDADE
                                            // keeps 0, while the quantity passed to
                                            // AdicionarItemPedido becomes 1. A zero-quantity item
                                            // of any other type passes 0 on.
                                            if (mdItemPrincipal.Quantidade == 0 && (produtoLocalizadoPrincipal.PRODUTOS.CODIGOPRODUTOTIPO == 4 ||
                                                                                    produtoLocalizadoPrincipal.PRODUTOS.CODIGOPRODUTOTIPO == 5))
                                            {
                                                // Apenas Combo e Meio a Meio podem ter quantidade = 0: A quantidade = 0 é enviada via integração quando o produto faz parte de um combo ou meio a meio.
                                                mdItemPrincipal.Quantidade = 1;
                                            }

                                            // The whole group goes in one call with the top item's
                                            // quantity. Its Model lists out-of-stock items and is
                                            // merged into itensSemEstoque before Success is
                                            // checked.
                                            var erros = pedidoService.AdicionarItemPedido(itensPedidoParaPedido,
                                                    quantidade: mdItemPrincipal.Quantidade,
                                                    codigoPedido: pedido.CODIGO,
                                                    codigoColaborador: null,
                                                    agruparItens: clsParametros.AgruparItens == "S",
                                                    codigoUsuario: Settings.CodigoUsuario)!;

                                            itensSemEstoque.AddRange(erros.Model!);

                                            if (erros.Success)
                                            {
                                                // Registra o código lançado para vincular os filhos que citam este pai pelo CodigoPai.
                                                if (mdItemPrincipal.CodigoPai == null
                                                    && PedidoOnline.Integracoes.Providers.MeldaNiaItensHierarquia.PaiAceitaRespostaProduto(produtoLocalizadoPrincipal.PRODUTOS.CODIGOPRODUTOTIPO, itemPrincipal.QUANTIDADE))
                                                {
                                                    // Only a successful top-level parent accepted by
                                                    // PaiAceitaRespostaProduto is recorded.
                                                    // ObterCodigoItemLancado finds the saved line's key;
                                                    // a result of 0 or less leaves the map unchanged, so
                                                    // children citing that parent later go in without
                                                    // hierarchy.
                                                    var codigoPedidoitensConsumer = ObterCodigoItemLancado(dbctx, pedido.CODIGO, itemPrincipal, itensPedidoParaPedido);

                                                    if (codigoPedidoitensConsumer > 0)
                                                    {
                                                        mapeamentoCodigoMd[mdItemPrincipal.Codigo] = codigoPedidoitensConsumer;
                                                    }
                                                }
                                            }

                                            // The log gets one entry per line in the group, with
                                            // that line's complement count.
                                            foreach (var itemPedidoParaPedido in itensPedidoParaPedido)
                                            {
                                                logPedido.Itens.Add(
                                                    new vmLogItem()
                                                    {
                                                        CodigoDetalhe = itemPedidoParaPedido.PRODUTODETALHE.CODIGO,
                                                        Nome = itemPedidoParaPedido.PRODUTODETALHE.NomeExtendido,
                                                        Quantidade = itemPedidoParaPedido.QUANTIDADE,
                                                        QuantidadeComplementos = itemPedidoParaPedido.ITENSPEDIDOFILHOS.Count(),
                                                    }
                                                );
                                            }
                                        }
                                    }
                                    catch (Exception exItem)
                                    {
                                        // Any exception marks the whole top-level item invalid.
                                        // Nothing here removes lines that AdicionarItemPedido had
                                        // already added.
                                        invalidos.Add(mdItemPrincipal);
                                        MeldaNia.Logger?.WriteException(exItem);
                                    }

                                    // Itens acoplados não se adicionam ao pedido caso tenham problemas na estrutura
                                    if (invalidos.Count() > 0)
                                    {
                                        itensProdutoInvalidos.AddRange(invalidos);
                                    }
                                }
                            }

                            // All items went in: STATUSITENS becomes "A", and the order is opened
                            // only when kitchen printing is not automatic.
                            if (itensSemEstoque.Count == 0 && itensProdutoInvalidos.Count == 0)
                            {
                                pedidoIntegradoAnterior.STATUSITENS = "A";

                                dbctx.SaveChanges();

                                response.Model!.AbrirPedido = !autoImprimirCozinha;
                            }
                            else
                            {
                                // Some items failed: STATUSITENS stays "I", the order is always
                                // opened, and each failure kind adds its message and its item list
                                // to the model. The text starts with a space and is trimmed for
                                // Message, so with both kinds the two messages are joined by a
                                // space.
                                pedidoIntegradoAnterior.STATUSITENS = "I";

                                var itensComErroMsg = " ";

                                if (itensSemEstoque.Count > 0)
                                {
                                    itensComErroMsg += PedidoOnlineRes.ItensSemEstoqueNaoForamAdicionadosAutomaticamente + " ";

                                    response.Model!.ItensSemEstoque = itensSemEstoque;
                                }

                                if (itensProdutoInvalidos.Count > 0)
                                {
                                    itensComErroMsg += PedidoOnlineRes.ItensInvalidosNaoForamAdicionadosAutomaticamente + " ";

                                    response.Model!.ItensInvalidosMeldaNia = itensProdutoInvalidos;
                                }

                                response.Message = itensComErroMsg.Trim();

                                response.Model!.AbrirPedido = true;

                                // The same error text is appended to the provider row's notes and
                                // to the delivery observation, so it stays visible on the order.
                                pedidoIntegradoAnterior!.OBSERVACOES += itensComErroMsg;
                                observacaoMdGeralDelivery += itensComErroMsg;
                            }

                            // Trimmed notes are written on both rows in one save.
                            pedidoIntegradoAnterior!.OBSERVACOES = pedidoIntegradoAnterior?.OBSERVACOES?.Trim();
                            observacaoMdGeralDelivery = observacaoMdGeralDelivery?.Trim();
                            delivery_record.OBSERVACAO = observacaoMdGeralDelivery;

                            dbctx.SaveChanges();

                            // Order totals are recalculated only after items are added, so the
                            // values reflect the lines and discounts saved above. IniciarTransacao
                            // is turned off for this call.
                            var vendaHubService = SrvFactory?.CriarVendaHubService();

                            var atualizacaoValorParam = new AtualizacaoValorParam();

                            atualizacaoValorParam.IniciarTransacao = false;

                            vendaHubService.AtualizarValores(pedido.CODIGO, atualizacaoValorParam);
                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere in the item step only adds a message. The order
                            // stays, and the provider is still told it was attended.
                            response.ErrorMessages.Add(PedidoOnlineRes.ImpossivelIntegrarItensAutomaticamente);

                            Logger?.WriteException(ex);
                        }

                        // The provider is told only after the local order exists, and it receives
                        // the local order code. The call returns true or false.
                        var meldaNiaConfirmado = await MeldaNia.AtenderPedidoMeldaNia(pedidoFromJsonMd.CodigoGuid.ToString(), pedido.CODIGO);

                        // On success, the log entry is written with status Atendido, and a
                        // confirmation message is queued for the order code and GUID.
                        if (meldaNiaConfirmado)
                        {
                            logPedido.Status = "Atendido";

                            Logger?.WriteInfo("PedidoOnlineService", JsonConvert.SerializeObject(logPedido) ?? "", null, codigoEntregador.ToString());

                            var guidConfirmado = pedidoFromJsonMd.CodigoGuid;
                            SrvFactory.CriarFilaMensagemService().InserirBotConfirmacao(pedido.CODIGO, guidConfirmado);
                        }
                        else
                        {
                            // On failure, the status is read again after one second. If it cannot
                            // be read or is still 3, the local order and its links are undone and
                            // the response fails. Any other status keeps the local order without a
                            // message.
                            await Task.Delay(1000);

                            var statusRevalidado = await MeldaNia.ObterPedidoStatusMeldaNia(pedidoFromJsonMd.CodigoGuid);

                            if (!statusRevalidado.Success || statusRevalidado?.Model == 3)
                            {
                                DesfazerPedidoAndAmarracoes(dbctx, pedido, null, pedidoIntegradoAnterior);

                                logPedido.Status = "Desfeito";

                                Logger?.WriteInfo("PedidoOnlineService", JsonConvert.SerializeObject(logPedido) ?? "", null, codigoEntregador.ToString());

                                response.Success = false;

                                response.ErrorMessage = PedidoOnlineRes.ImpossivelConfirmarPedidoMeldaNiaOnLine;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error while building the order undoes it through
                        // DesfazerPedidoAndAmarracoes, which also receives the provider row.
                        // pedido is null if creation never happened.
                        Logger?.WriteException(ex);

                        DesfazerPedidoAndAmarracoes(dbctx, pedido, null, pedidoIntegradoAnterior);

                        response.Success = false;

                        response.ErrorMessage = PedidoOnlineRes.ImpossivelLancarPedidoAutomaticamente;
                    }
                }
            }
            else if (pedidoSelecionado.OrigemPedido == OrigemPedidoOnline.DeliveryHub)
            {
                // Cancelled orders are only settled in the queue; this branch never creates a
                // local order.
                if (pedidoSelecionado.Status == "Cancelado")
                {
                    // When already integrated, CodigoPedido is the local order code. The
                    // integration record is looked up by it and resolved by its own ID, and the
                    // caller gets the order back marked as cancelled and not to be opened.
                    if (pedidoSelecionado.CancelamentoStatus.ToString() == "Integrado")
                    {
                        // Pedido já foi integrado e o cancelamento é indesejado,
                        // remove da fila de cancelamento e amarra o pedido.
                        var saved = Bloco.DeliveryHubData.SelectPorPedido(Helper.ToInt32(pedidoSelecionado.CodigoPedido));

                        // Success is set to false here, while in the resolved case it mirrors the
                        // ResolverPedido result.
                        if (saved == null)
                        {
                            Logger?.WriteAlert($"Pedido Cód.Pedido: {pedidoSelecionado.CodigoPedido} não encontrado em OrderIntegration ao resolver cancelamento — provavelmente já resolvido por outro processo.");

                            response.Success = false;
                            response.ErrorMessage = "Este pedido já foi resolvido ou não está mais disponível. Atualize a fila e tente novamente.";
                            return response;
                        }

                        var resolverOrder = Bloco.DeliveryHubData.ResolverPedido(saved.ID);

                        response.Success = resolverOrder.Success;

                        Logger?.WriteAlert("Pedido já integrado Cód.Pedido: " + pedidoSelecionado.CodigoPedido.ToString() + " cancelado pelo " + saved.PROVIDERORIGIN.ToString());

                        response.Model!.AbrirPedido = false;
                        response.Model.CodigoPedidoIntegrado = Helper.ToInt32(pedidoSelecionado.CodigoPedido);
                        response.Model.PedidoCancelado = true;

                        return response;
                    }
                    else
                    {
                        // When not integrated, CodigoPedido is passed straight to ResolverPedido
                        // as the record ID, and no local order code is returned.
                        var resolverOrder = Bloco.DeliveryHubData.ResolverPedido(Helper.ToInt32(pedidoSelecionado.CodigoPedido));

                        response.Success = resolverOrder.Success;

                        Logger?.WriteAlert("Pedido não integrado Order: " + pedidoSelecionado.CodigoPedido.ToString());

                        response.Model!.AbrirPedido = false;
                        response.Model!.PedidoCancelado = true;

                        return response;
                    }
                }
                else if (pedidoSelecionado.Status == "Cancelamento Solicitado")
                {
                    // A cancellation request returns the response as built at the start; no order
                    // is created or resolved.
                    JsonConvert.DeserializeObject<PedidoModel>(pedidoSelecionado.Json!);

                    return response;
                }
                else if (pedidoSelecionado.Status == "Disputa")
                {                    
                    // A disputed order is not rebuilt. The caller is told to open the local order
                    // whose code is CodigoPedido.
                    response.Model!.AbrirPedido = true;
                    response.Model!.CodigoPedidoIntegrado = Helper.ToInt32(pedidoSelecionado.CodigoPedido);
                    return response;
                }

                // From here the Json is the DeliveryHub order model. As on the MeldaNia path, bad
                // JSON throws to the caller.
                var pedidoFromJsonDeliveryHub = JsonConvert.DeserializeObject<PedidoModel>(pedidoSelecionado.Json!)!;

                using (var dbctx = new ConsumerContext(Settings.Conexao!))
                {
                    // The integration record comes from the Bloco data layer by ID, separately
                    // from the local context opened here.
                    var order = Bloco.DeliveryHubData.SelectWithIncludes(Helper.ToInt32(pedidoSelecionado.CodigoPedido));                       
                    var pedidoService = new PedidoService(null, dbctx);

                    // A missing record returns silently, a deleted one was cancelled, and an
                    // integrated one was already turned into a local order.
                    if (order is null)
                        return response;

                    if (order.DELETEDAT.HasValue)
                    {
                        response.ErrorMessages.Add(PedidoOnlineRes.PedidoSelecionadoFoiCancelado);
                        return response;
                    }

                    if (order.ISINTEGRATED)
                    {
                        response.ErrorMessages.Add(PedidoOnlineRes.PedidoJaAtendido);
                        return response;
                    }

                    // Declared outside the try so every undo call can receive it. It stays null
                    // for imported orders and for failures before creation.
                    PEDIDOS? orderConsumer = null;

                    try
                    {
                        // Read from configuration only for non-imported orders. It later decides
                        // whether provider payment methods are skipped.
                        var habilitarTaxaAdicionalIfood = false;

                        // Somente para pedidos não importados
                        if (!order.ISIMPORTED)
                        {
                            // Opened by default; the item step may change this to follow
                            // autoImprimirCozinha.
                            response.Model!.AbrirPedido = true;

                            // Cliente
                            CLIENTEINTEGRACAO? clienteIntegracao = null;
                            CONTATOS? contato = null;
                            ENDERECO? enderecoEntrega = null;
                            // Address parts are cut to fixed lengths (80, 10, 60, 150, 250, 50,
                            // 2), but a missing part stays null rather than becoming empty. The
                            // postal code keeps only its digits, so "12345-678" becomes
                            // "12345678".
                            var deliveryAddress = pedidoFromJsonDeliveryHub.DeliveryDetails?.DeliveryAddress;
                            string? nomeCliente = pedidoFromJsonDeliveryHub.Customer == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(pedidoFromJsonDeliveryHub.Customer.Name), 80);
                            string? enderecoCustomer = deliveryAddress?.StreetName == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.StreetName), 80);
                            string? numeroCustomer = deliveryAddress?.StreetNumber == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.StreetNumber), 10);
                            string? bairroCustomer = deliveryAddress?.Neighborhood == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.Neighborhood), 60);
                            string? complementoCustomer = deliveryAddress?.Complement == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.Complement), 150);
                            string? referenciaCustomer = deliveryAddress?.Reference == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.Reference), 250);
                            string? cidadeCustomer = deliveryAddress?.City == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.City), 50);
                            string? ufCustomer = deliveryAddress?.State == null ? null : Helper.Truncate(Helper.ToStringOrEmptyString(deliveryAddress.State), 2);
                            string? cepCustomer = deliveryAddress?.PostalCode == null ? null : Helper.SelecionarDigitosNumericos(deliveryAddress.PostalCode);

                            // Tipo documento destinatario por provedor
                            TiposDocumentoDestinatario tipoDocDestinatario;

                            // Document type for a new contact: DocumentType "idEstrangeiro" wins,
                            // then 14 unmasked digits give CNPJ, and everything else, including no
                            // document, gives CPF.
                            if (pedidoFromJsonDeliveryHub.Customer?.DocumentType == "idEstrangeiro")
                            {
                                tipoDocDestinatario = TiposDocumentoDestinatario.EstrangeiroSemDocumento;
                            }
                            else if (pedidoFromJsonDeliveryHub.Customer?.DocumentNumber != null
                                && pedidoFromJsonDeliveryHub.Customer?.DocumentNumber?.RetornarCnpjCpfSemMascara().Length == 14)
                            {
                                tipoDocDestinatario = TiposDocumentoDestinatario.CNPJ;
                            }
                            else
                            {
                                tipoDocDestinatario = TiposDocumentoDestinatario.CPF;
                            }

                            if (pedidoFromJsonDeliveryHub.Customer != null)
                            {
                                // No LocalId means the customer is unknown locally, so a contact
                                // is created. The phone is kept only when TelefoneValido accepts
                                // it and is otherwise stored empty.
                                if(pedidoFromJsonDeliveryHub.Customer.LocalId == null)
                                {
                                    // Criar cliente
                                    contato = new CONTATOS()
                                    {
                                        CNPJOUCPF = pedidoFromJsonDeliveryHub.Customer.DocumentNumber,
                                        NOME = nomeCliente,
                                        EMAIL = pedidoFromJsonDeliveryHub.Customer.Email,
                                        FONEPRINCIPAL = pedidoFromJsonDeliveryHub.Customer.Phone?.TelefoneValido() == true ? Helper.FormatarTelefone(pedidoFromJsonDeliveryHub.Customer.Phone) : "",
                                        DATAINSERT = DateTime.Now,
                                        TIPO = TiposContatos.ClienteFornecedor,
                                        COMISSAOCOLABORADOR = 10,
                                        SALDOATUALCONTACORRENTE = 0,
                                        BLOQUEARVENDAAPOSLIMITE = "S",
                                        ARQUIVARFIADO = OpcoesSN.Nao,
                                        LIMITECREDITOCONTACORRENTE = 0,
                                        CODIGOTIPODOCUMENTODESTINATARIO = (short)tipoDocDestinatario
                                    };

                                    // With delivery details, the address is copied onto the
                                    // contact and also stored as its main ENDERECO, coordinates
                                    // included.
                                    if (pedidoFromJsonDeliveryHub.DeliveryDetails != null)
                                    {
                                        contato.BAIRRO = bairroCustomer;
                                        contato.CEP = cepCustomer;
                                        contato.CIDADE = cidadeCustomer;
                                        contato.ENDERECO = enderecoCustomer;
                                        contato.NUMERO = numeroCustomer;
                                        contato.COMPLEMENTO = complementoCustomer;
                                        contato.REFERENCIA = referenciaCustomer;
                                        contato.UF = ufCustomer;
                                        contato.LAT = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Latitude.ToDoubleOrNull();
                                        contato.LON = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Longitude.ToDoubleOrNull();
                                        enderecoEntrega = new ENDERECO()
                                        {
                                            PRINCIPAL = true,
                                            DESCRICAO = "Principal",
                                            LOGRADOURO = enderecoCustomer,
                                            NUMERO = numeroCustomer,
                                            BAIRRO = bairroCustomer,
                                            CEP = cepCustomer,
                                            CIDADE = cidadeCustomer,
                                            UF = ufCustomer,
                                            COMPLEMENTO = complementoCustomer,
                                            REFERENCIA = referenciaCustomer,
                                            LAT = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Latitude.ToDoubleOrNull(),
                                            LON = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Longitude.ToDoubleOrNull(),
                                            DATAINSERT = DateTime.Now,
                                        };

                                        contato.ENDERECOS.Add(enderecoEntrega);
                                    }

                                    // Origin 4 and origin 9 each map to their own origin code, and
                                    // any other origin maps to the remaining one. The code is set
                                    // only if the lookup finds it.
                                    var codigoClienteOrigem = pedidoFromJsonDeliveryHub.Origin == 4 ? ClienteOrigemSistema.IfoodDelivery
                                    : pedidoFromJsonDeliveryHub.Origin == 9 ? ClienteOrigemSistema.NoventaNoveFoodDelivery
                                    : ClienteOrigemSistema.DidiFood;

                                    var codigoClienteOrigem99Food = ObterCodigoClienteOrigemSistema(dbctx, codigoClienteOrigem);

                                    if (codigoClienteOrigem99Food.HasValue)
                                    {
                                        contato.CODIGOCLIENTEORIGEM = codigoClienteOrigem99Food;
                                    }

                                    dbctx.CONTATOS.Add(contato);

                                    // The link row uses the provider's ExternalId and the numeric
                                    // origin as text, so origin 9 is stored as "9".
                                    clienteIntegracao = new CLIENTEINTEGRACAO()
                                    {
                                        CODIGOINTEGRACAO = pedidoFromJsonDeliveryHub.Customer.ExternalId,
                                        CONTATOS = contato,
                                        ORIGEM = pedidoFromJsonDeliveryHub.Origin.ToString().ToLower(),
                                        DATAINSERT = DateTime.Now
                                    };

                                    dbctx.CLIENTEINTEGRACAO.Add(clienteIntegracao);

                                    // Salvar informações do cliente integrado
                                    dbctx.SaveChanges();
                                }
                                else
                                {
                                    // Buscar informações do cliente para atualizar o cadastro
                                    contato = dbctx.CONTATOS.FirstOrDefault(x => x.CODIGO == pedidoFromJsonDeliveryHub.Customer.LocalId);

                                    RenomearContatoMascaradoDidi(contato!, pedidoFromJsonDeliveryHub, nomeCliente);

                                    // Atualizar endereco se o mesmo tiver
                                    // Verificar se o endereco do pedido ja existe
                                    // se nao existe criar um novo.
                                    var contatoEnderecoClienteValidos = contato!.ENDERECOS.Where(w => !w.DATADELETE.HasValue);

                                    var enderecoJaExiste = false;

                                    if (pedidoFromJsonDeliveryHub.DeliveryDetails != null)
                                    {
                                        // The provider's CustomerAddressId is tried first as a
                                        // local address key. The address fields are compared only
                                        // when it finds nothing.
                                        if (pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.CustomerAddressId != null)
                                        {
                                            enderecoEntrega = contatoEnderecoClienteValidos.Where(w => w.CODIGO == pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress.CustomerAddressId).FirstOrDefault();

                                            if (enderecoEntrega != null)
                                                enderecoJaExiste = true;
                                        }

                                        if (!enderecoJaExiste)
                                        {
                                            foreach (var item in contatoEnderecoClienteValidos)
                                            {
                                                // Fields are compared ignoring case, with the stored
                                                // postal code reduced to digits first, so a stored
                                                // "12345-678" matches an incoming "12345678". Two
                                                // nulls compare as equal.
                                                if (string.Compare(item.LOGRADOURO, enderecoCustomer, true) == 0
                                                && string.Compare(Helper.ToStringOrEmptyString(item.NUMERO), numeroCustomer, true) == 0
                                                && string.Compare(Helper.ToStringOrEmptyString(item.BAIRRO), bairroCustomer, true) == 0
                                                && string.Compare(Helper.ToStringOrEmptyString(item.CIDADE), cidadeCustomer, true) == 0
                                                && string.Compare(item.UF, ufCustomer, true) == 0
                                                && string.Compare(item.CEP == null ? null : Helper.ToStringOrEmptyString(Helper.SelecionarDigitosNumericos(item.CEP)), cepCustomer, true) == 0)
                                                {
                                                    enderecoJaExiste = true;

                                                    // A match takes the incoming values, including nulls
                                                    // for missing parts, and becomes the delivery
                                                    // address.
                                                    item.LOGRADOURO = enderecoCustomer;
                                                    item.NUMERO = numeroCustomer;
                                                    item.BAIRRO = bairroCustomer;
                                                    item.CEP = cepCustomer;
                                                    item.CIDADE = cidadeCustomer;
                                                    item.UF = ufCustomer;
                                                    item.COMPLEMENTO = complementoCustomer;
                                                    item.REFERENCIA = referenciaCustomer;
                                                    item.LAT = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Latitude.ToDoubleOrNull();
                                                    item.LON = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Longitude.ToDoubleOrNull();
                                                    item.DATAUPDATE = DateTime.Now;

                                                    enderecoEntrega = item;
                                                    break;
                                                }
                                            }
                                        }

                                        if (!enderecoJaExiste)
                                        {
                                            var endereco = new ENDERECO()
                                            {
                                                CODIGOCONTATO = contato.CODIGO,
                                                LOGRADOURO = enderecoCustomer,
                                                NUMERO = numeroCustomer,
                                                BAIRRO = bairroCustomer,
                                                CEP = cepCustomer,
                                                CIDADE = cidadeCustomer,
                                                UF = ufCustomer,
                                                COMPLEMENTO = complementoCustomer,
                                                REFERENCIA = referenciaCustomer,
                                                LAT = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Latitude.ToDoubleOrNull(),
                                                LON = pedidoFromJsonDeliveryHub.DeliveryDetails.DeliveryAddress?.Coordinates?.Longitude.ToDoubleOrNull(),
                                                DATAINSERT = DateTime.Now,
                                            };

                                            // O PRINCIPAL/LAT/LON do contato so e atualizado se nao houver nenhum endereco principal ainda.
                                            if (contatoEnderecoClienteValidos.Any(a => a.PRINCIPAL))
                                            {
                                                // A secondary address gets a description naming the
                                                // provider by origin, or the custom provider's
                                                // configured name, or "Custom Api" when none is set.
                                                endereco.PRINCIPAL = false;

                                                var integracaoConfig = ConfiguracaoFlyweight.GetIntegracaoConfig();
                                                endereco.DESCRICAO = pedidoFromJsonDeliveryHub.Origin switch
                                                {
                                                    4 => "Outros - iFood",
                                                    9 => "Outros - 99Food",
                                                    _ => $"Outros - {integracaoConfig!.DeliveryCustomProvider?.Name ?? "Custom Api"}",
                                                };
                                            }
                                            else
                                            {
                                                // The first address becomes the main one and is
                                                // copied onto the contact's own address columns.
                                                endereco.PRINCIPAL = true;
                                                endereco.DESCRICAO = "Principal";
                                                contato.ENDERECO = endereco.LOGRADOURO;
                                                contato.NUMERO = endereco.NUMERO;
                                                contato.BAIRRO = endereco.BAIRRO;
                                                contato.CEP = endereco.CEP;
                                                contato.CIDADE = endereco.CIDADE;
                                                contato.COMPLEMENTO = endereco.COMPLEMENTO;
                                                contato.REFERENCIA = endereco.REFERENCIA;
                                                contato.UF = endereco.UF;
                                                contato.LAT = endereco.LAT;
                                                contato.LON = endereco.LON;
                                            }

                                            contato.ENDERECOS.Add(endereco);

                                            enderecoEntrega = endereco;
                                        }
                                    }

                                    // Reactivates a soft-deleted contact, as on the MeldaNia path.
                                    contato.DATADELETE = null;
                                }
                            }

                            // The customer's Segmentation is kept as a tag. A missing tag is
                            // created and saved at once so it has a CODIGO, then linked to the
                            // contact unless already linked. The value only comes from a Customer,
                            // so contato is set whenever this runs.
                            var tagiFood = pedidoFromJsonDeliveryHub.Customer?.Segmentation;
                            if (!string.IsNullOrEmpty(tagiFood))
                            {                              
                                var tag = dbctx.TAG.FirstOrDefault(x => x.DESCRICAO == tagiFood);
                                if (tag == null)
                                {
                                    tag = new TAG { COR = "0", DESCRICAO = tagiFood };
                                    dbctx.TAG.Add(tag);
                                    dbctx.SaveChanges();
                                }

                                var contatoTags = contato!.CONTATOTAG.Where(w => w.CODIGOTAG == tag.CODIGO);

                                if(contatoTags == null || contatoTags.Count() == 0)
                                {
                                    dbctx.CONTATOTAG.Add(new CONTATOTAG()
                                    {
                                        CODIGOCONTATO = contato!.CODIGO,
                                        CODIGOTAG = tag.CODIGO
                                    });
                                }
                            }

                            // Table orders with a numeric table number are attached to a table
                            // instead of getting a delivery record. An open order for that table
                            // is reused; otherwise a new order numbered with the table is created.
                            if (pedidoFromJsonDeliveryHub.Indoor?.Mode == INDOOR_TABLE && 
                                (!string.IsNullOrEmpty(pedidoFromJsonDeliveryHub.Indoor?.Table) && int.TryParse(pedidoFromJsonDeliveryHub.Indoor.Table, out int mesaIndoor)))
                            {
                                response.Model!.IntegrarComoMesa = true;

                                // RetornaPedidoEmAberto runs through a new ServiceFactory. A Model
                                // above 0 is the open order's code, which is then loaded with
                                // SelecionarPedido.
                                var mesa = await new ServiceFactory(Logger, DbSettings).CriarVendaHubService().RetornaPedidoEmAberto(mesaIndoor);

                                mesa.ThrowWhenFalse();

                                if (mesa != null && mesa.Model > 0)
                                {
                                    var pedidoCriado = pedidoService.SelecionarPedido(mesa.Model!.Value);

                                    pedidoCriado.ThrowWhenFalse();

                                    orderConsumer = pedidoCriado.Model!;
                                }
                                else
                                {
                                    // id lançado não é um número de mesa em aberto, será criado
                                    orderConsumer = pedidoService.CriarNovoPedido(
                                        numero: mesaIndoor,
                                        nome: null,
                                        codigoCliente: pedidoFromJsonDeliveryHub.Customer?.LocalId ?? contato?.CODIGO,
                                        codigoColaborador: codigoEntregador,
                                        origem: PedidoOrigens.DeliveryHub,
                                        qtdPessoas: 1,
                                        items: null,
                                        codigoUsuario: Settings.CodigoUsuario,
                                        tag: "D",
                                        itensSemEstoque: null,
                                        maquinaId: Settings.ObterIdentificadorCompletoMaquina
                                    );
                                }

                                // The indoor observations become the order name, cut to 50
                                // characters, or null when absent.
                                orderConsumer.NOME = pedidoFromJsonDeliveryHub.Indoor?.Observations == null ? null : Helper.Truncate(pedidoFromJsonDeliveryHub.Indoor.Observations, 50);
                            }

                            // Every order not attached to a table is created here with its own
                            // delivery record. Table orders skip this block and get no DELIVERY
                            // row.
                            if (orderConsumer == null)
                            {
                                orderConsumer = pedidoService.CriarNovoPedido(
                                        numero: 0,
                                        nome: null,
                                        codigoCliente: pedidoFromJsonDeliveryHub.Customer?.LocalId ?? contato?.CODIGO,
                                        codigoColaborador: codigoEntregador,
                                        origem: PedidoOrigens.DeliveryHub,
                                        qtdPessoas: 1,
                                        items: null,
                                        codigoUsuario: Settings.CodigoUsuario,
                                        tag: "D",
                                        itensSemEstoque: null,
                                        maquinaId: Settings.ObterIdentificadorCompletoMaquina
                                );

                                // Delivery do pedido
                                DELIVERY deliveryPedido = new()
                                {
                                    CODIGOPEDIDO = orderConsumer.CODIGO,
                                    NOME = nomeCliente,
                                    CODIGOCONTATO = contato?.CODIGO,
                                    STATUS = "I",
                                    FONEPRINCIPAL = contato?.FONEPRINCIPAL,
                                    FONERECADOS = contato?.FONERECADOS,
                                    OBSERVACAO = "",
                                    CODIGOENDERECO = enderecoEntrega == null ? null : CALVONO.Common.Helper.ToInt32OrNull(enderecoEntrega.CODIGO),
                                };

                                // Observation text starts from ExtraInfo. Each order type folds in
                                // its own notes through ConcatenarObservacoes, and the result is
                                // cut to 255 characters.
                                var deliveryObservation = pedidoFromJsonDeliveryHub?.ExtraInfo ?? "";

                                switch (pedidoFromJsonDeliveryHub!.OrderType)
                                {
                                    // Indoor orders are stored as store pickup. The notes get a
                                    // "Mesa:" prefix with the table in table mode, or a "Retirada
                                    // no balcão" prefix otherwise.
                                    case OrderType.INDOOR:
                                        deliveryPedido.CODIGOTIPOENTREGA = (int)TiposEntregaConsumer.RetirarLoja;
                                        deliveryPedido.ENTREGAPREVISTAEM = GetDateNullable(pedidoFromJsonDeliveryHub.Indoor!.DeliveryDateTime);

                                        var obsMdInIndoor = PedidoOnlineService.ConcatenarObservacoes(pedidoFromJsonDeliveryHub.Indoor?.Observations, deliveryObservation);

                                        deliveryObservation = pedidoFromJsonDeliveryHub.Indoor!.Mode == INDOOR_TABLE
                                            ? $"Mesa: {pedidoFromJsonDeliveryHub.Indoor.Table} | {obsMdInIndoor}"
                                            : $"Retirada no balcão | {obsMdInIndoor}";

                                        deliveryPedido.OBSERVACAO = Helper.Truncate(deliveryObservation, 255);
                                        break;
                                    // Dine-in keeps its expected time but adds no notes of its
                                    // own.
                                    case OrderType.DINE_IN:
                                        deliveryPedido.CODIGOTIPOENTREGA = (int)TiposEntregaConsumer.RetirarLoja;
                                        deliveryPedido.ENTREGAPREVISTAEM = GetDateNullable(pedidoFromJsonDeliveryHub.DineIn!.DeliveryDateTime);
                                        break;
                                    // Takeout stores its time as pickup time, not delivery time.
                                    case OrderType.TAKEOUT:
                                        deliveryPedido.CODIGOTIPOENTREGA = (int)TiposEntregaConsumer.RetirarBalcao;
                                        deliveryPedido.RETIRADAPREVISTAEM = GetDateNullable(pedidoFromJsonDeliveryHub.Takeout!.TakeoutDateTime);
                                        deliveryObservation = PedidoOnlineService.ConcatenarObservacoes(pedidoFromJsonDeliveryHub.Takeout?.Observations, deliveryObservation);
                                        deliveryPedido.OBSERVACAO = Helper.Truncate(deliveryObservation, 255);
                                        break;
                                    // Any other type is a delivery: address parts, freight (0 when
                                    // DeliveryFee is null) and delivery time are copied, and
                                    // Entregar is set for the caller.
                                    default:
                                        response.Model!.Entregar = true;
                                        deliveryPedido.CODIGOTIPOENTREGA = (int)TiposEntregaConsumer.Entregar;
                                        deliveryPedido.ENTREGAPREVISTAEM = GetDateNullable(pedidoFromJsonDeliveryHub.DeliveryDetails!.DeliveryDateTime);
                                        deliveryPedido.BAIRRO = bairroCustomer;
                                        deliveryPedido.CEP = cepCustomer;
                                        deliveryPedido.CIDADE = cidadeCustomer;
                                        deliveryPedido.ENDERECO = enderecoCustomer;
                                        deliveryPedido.NUMERO = numeroCustomer;
                                        deliveryPedido.COMPLEMENTO = complementoCustomer;
                                        deliveryPedido.REFERENCIA = referenciaCustomer;
                                        deliveryPedido.FRETE = pedidoFromJsonDeliveryHub.Total.DeliveryFee ?? 0;
                                        deliveryPedido.UF = ufCustomer;
                                        deliveryObservation = PedidoOnlineService.ConcatenarObservacoes(pedidoFromJsonDeliveryHub.DeliveryDetails?.Observations, deliveryObservation);
                                        break;
                                }
                                
                                // The preparation start is stored only when the provider sends
                                // one.
                                if (pedidoFromJsonDeliveryHub.PreparationStartDateTime != null)
                                    deliveryPedido.PREPAROPREVISTOEM = GetDateNullable(pedidoFromJsonDeliveryHub.PreparationStartDateTime.Value);

                                // For a contact number starting with 0800, the number and the
                                // customer's localizer are appended on a new line, for example
                                // "0800 000 0000 ID: 1234".
                                if (!string.IsNullOrEmpty(pedidoFromJsonDeliveryHub.Customer?.Phone) && pedidoFromJsonDeliveryHub.Customer.Phone.StartsWith("0800"))
                                {
                                    var idCliente = $"{pedidoFromJsonDeliveryHub.Customer.Phone.Trim()} ID: {pedidoFromJsonDeliveryHub.Customer.Localizer?.Trim()}";
                                    deliveryObservation = string.IsNullOrWhiteSpace(deliveryObservation) ? idCliente : $"{deliveryObservation}{Environment.NewLine}{idCliente}";
                                }

                                // Notes already stored by the switch are merged with the running
                                // text once more before the final 255-character cut.
                                deliveryObservation = PedidoOnlineService.ConcatenarObservacoes(deliveryObservation, deliveryPedido.OBSERVACAO);
                                deliveryPedido.OBSERVACAO = Helper.Truncate(deliveryObservation, 255);

                                // agendamento do pedido
                                if (pedidoFromJsonDeliveryHub.Schedule != null)
                                {
                                    // A schedule overrides the expected delivery time set by the
                                    // switch, for every order type.
                                    deliveryPedido.AGENDADO = true;
                                    deliveryPedido.ENTREGAPREVISTAEM = GetDateNullable(pedidoFromJsonDeliveryHub.Schedule.DeliveryDateTimeStart);
                                }

                                //Alerta caso pedido entrega venha com endereço em branco
                                if (deliveryPedido.CODIGOTIPOENTREGA == (int)TiposEntregaConsumer.Entregar && string.IsNullOrEmpty(deliveryPedido.ENDERECO))
                                {
                                    // Only logged; an empty street does not stop a delivery order.
                                    Logger?.WriteAlert($"Pedido {deliveryPedido.CODIGOPEDIDO} com endereço vazio: '{enderecoCustomer}'.");
                                }

                                dbctx.DELIVERY.Add(deliveryPedido);
                            }

                            // Atualiza o documento (CPF/CNPJ) no pedido.
                            if (!string.IsNullOrEmpty(pedidoFromJsonDeliveryHub.Customer?.DocumentNumber))
                            {
                                // Same rule as on the MeldaNia path: 14 digits give CNPJ, and 11
                                // or any other length give CPF. This also applies to table orders.
                                var identificadorNota = new IdentificacaoNota();

                                var numeroDocumento = pedidoFromJsonDeliveryHub.Customer.DocumentNumber.RetornarCnpjCpfSemMascara();

                                switch (numeroDocumento.Length)
                                {
                                    case 11:
                                        identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CPF;
                                        break;
                                    case 14:
                                        identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CNPJ;
                                        break;
                                    default:
                                        identificadorNota.TipoDocumento = TiposDocumentoDestinatario.CPF;
                                        break;
                                }

                                identificadorNota.NumeroDocumento = numeroDocumento;

                                pedidoService.AtualizarDocumentos(orderConsumer.CODIGO, identificadorNota);
                            }

                            // Freight is set on the order for table and pickup orders too, as 0
                            // when the provider sends none.
                            orderConsumer.VALORENTREGA = pedidoFromJsonDeliveryHub.Total.DeliveryFee ?? 0;

                            // Extra fees become TOTALSERVICO only when IntegrarTaxaAdicionalIfood
                            // is on and the fee is positive. The same flag later decides whether
                            // payments are skipped.
                            habilitarTaxaAdicionalIfood = new ConfiguracaoService(Logger, dbctx).RetornarConfiguracao<bool>(ParametrosEnum.IntegrarTaxaAdicionalIfood).Model;
                            if (pedidoFromJsonDeliveryHub.Total.AdditionalFees != null && pedidoFromJsonDeliveryHub.Total.AdditionalFees > 0 && habilitarTaxaAdicionalIfood)
                            {
                                orderConsumer.TOTALSERVICO = Helper.ToDecimal(pedidoFromJsonDeliveryHub.Total.AdditionalFees);
                            }

                            // Everything above is saved before the provider is asked to confirm,
                            // so a confirmation failure has a saved order to undo.
                            dbctx.SaveChanges();
                        }
                        else
                        {
                            // Pedido já importado: somente confirma no provedor
                            try
                            {
                                // An imported order is only confirmed with the provider, with no
                                // local order code. It fails only when the call neither succeeds
                                // nor reports AceitaIntegracao; an AceitaIntegracao answer still
                                // returns success.
                                var retornoImportado = await Bloco.DeliveryHub.ConfirmarPedido(order.ID, null, codigoUsuario, Settings.ObterIdentificadorCompletoMaquina);

                                if (!retornoImportado.Success && !retornoImportado.AceitaIntegracao)
                                {
                                    ContemErros = true;
                                    response.ErrorMessages.Add("Ocorreu um erro ao confirmar o pedido. Possivelmente o pedido já foi atendido.");
                                    Logger?.WriteError($"AtenderPedido: falha ao confirmar o pedido importado {order.ID}. StatusCode={retornoImportado.StatusCode}, ErrorCode={retornoImportado.ErrorCode}, Mensagem={retornoImportado.Message}");
                                    return response;
                                }

                                response.Model!.AbrirPedido = false;
                                response.Success = true;
                                return response;
                            }
                            catch (Exception ex)
                            {
                                ContemErros = true;
                                // The undo receives a null order and the integration ID.
                                DesfazerPedidoAndAmarracoes(dbctx, orderConsumer, null, null, order.ID);
                                response.ErrorMessages.Add("Ocorreu um erro ao confirmar o pedido. Possivelmente o pedido já foi atendido.");
                                Logger?.WriteException(ex);
                                return response;
                            }
                        }

                        try
                        {
                            // Aceitar o pedido no provedor. Se a confirmação falhar, o pedido é desfeito.
                            StatusChangeResult retornoConfirmar;

                            // With integrarMesmoSeJaAceito, the provider is not called again. The
                            // record is closed locally and the result becomes a
                            // StatusChangeResult. A failure is marked AceitaIntegracao, so it
                            // takes the already-accepted branch below.
                            if (integrarMesmoSeJaAceito)
                            {
                                // Pedido já aceito no provider: conclui o atendimento localmente sem reenviar a confirmação.
                                var confirmadoLocalmente = Bloco.DeliveryHubData.ConfirmarPedidoSemNotificarProvider(
                                    order.ID,
                                    orderConsumer!.CODIGO,
                                    codigoUsuario,
                                    Settings.ObterIdentificadorCompletoMaquina
                                );

                                retornoConfirmar = confirmadoLocalmente
                                    ? DeliveryIntegration.Domain.Models.StatusChangeResult.Ok()
                                    : DeliveryIntegration.Domain.Models.StatusChangeResult.Falha(null, null, "Não foi possível concluir o atendimento localmente.", aceitaIntegracao: true);

                                if (confirmadoLocalmente)
                                {
                                    Logger?.WriteInfo($"Pedido {order.ID} já aceito no provider; atendimento concluído no Consumer por confirmação do operador, sem reenviar a confirmação.");
                                }
                            }
                            else
                            {
                                // The normal path sends the local order code to the provider
                                // together with the user and the machine identifier.
                                retornoConfirmar = await Bloco.DeliveryHub.ConfirmarPedido(order.ID, orderConsumer!.CODIGO, codigoUsuario, Settings.ObterIdentificadorCompletoMaquina);
                            }

                            // Every failed confirmation undoes the local order. An
                            // AceitaIntegracao failure sets PedidoJaAceitoExternamente for the
                            // caller with no error message. Any other failure adds the generic
                            // message and logs the provider's codes.
                            if (!retornoConfirmar.Success)
                            {
                                if (retornoConfirmar.AceitaIntegracao)
                                {
                                    // Pedido já aceito por fora: desfaz localmente e aguarda decisão do operador.
                                    ContemErros = true;
                                    DesfazerPedidoAndAmarracoes(dbctx, orderConsumer, null, null, order.ID);
                                    response.Model!.PedidoJaAceitoExternamente = true;
                                    Logger?.WriteInfo($"Pedido {order.ID} recusado pelo provider por já ter sido aceito por fora. StatusCode={retornoConfirmar.StatusCode}. Aguardando decisão do operador.");
                                    return response;
                                }

                                // Falha técnica (erro de comunicação ou status inesperado): desfaço localmente.
                                ContemErros = true;
                                DesfazerPedidoAndAmarracoes(dbctx, orderConsumer, null, null, order.ID);
                                response.ErrorMessages.Add("Ocorreu um erro ao confirmar o pedido. Possivelmente o pedido já foi atendido.");
                                Logger?.WriteError($"AtenderPedido.Pedido: falha ao confirmar o pedido {order.ID}. StatusCode={retornoConfirmar.StatusCode}, ErrorCode={retornoConfirmar.ErrorCode}, Mensagem={retornoConfirmar.Message}");
                                return response;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception during confirmation undoes the order the same way and
                            // adds the generic message.
                            ContemErros = true;
                            DesfazerPedidoAndAmarracoes(dbctx, orderConsumer, null, null, order.ID);
                            response.ErrorMessages.Add("Ocorreu um erro ao confirmar o pedido. Possivelmente o pedido já foi atendido.");
                            Logger?.WriteException(ex, "AtenderPedido.Pedido");
                            return response;
                        }

                        // Reached only after a successful confirmation, so on this path the caller
                        // gets the local order code only for confirmed orders.
                        response.Model!.CodigoPedidoIntegrado = orderConsumer!.CODIGO;

                        try
                        {                         
                            // Payments follow the same gate as on the MeldaNia path: an open cash
                            // register or HabilitaPrevisaoPagamentoDelivery.
                            var habilitarIntegracaoPagamentoAutomaticamente = new ConfiguracaoService(Logger, dbctx).RetornarConfiguracao<bool>(ParametrosEnum.HabilitaPrevisaoPagamentoDelivery).Model;

                            if (clsParametros.CodigoCaixaAberto != null || habilitarIntegracaoPagamentoAutomaticamente)
                            {
                                // Todas as formas de pagamento sem local id serão ignoradas! todas precisam ter no consumer.
                                var formasSemLocalId = pedidoFromJsonDeliveryHub.Payments?.Methods?.Where(x => x.LocalId == null)?.ToList();

                                // Com taxa adicional não integrada, as formas de pagamento não são lançadas.
                                var ignorarFormasPagamento = habilitarTaxaAdicionalIfood == false &&
                                    pedidoFromJsonDeliveryHub.Total != null && Helper.ToDecimalOrNull(pedidoFromJsonDeliveryHub.Total.AdditionalFees) > decimal.Zero;

                                // When extra fees are present but not integrated, all provider
                                // payment methods are skipped; for example, fees of 2.00 with the
                                // flag off skip them. Vouchers from benefits below are still
                                // added.
                                if (!ignorarFormasPagamento && pedidoFromJsonDeliveryHub.Payments?.Methods != null)
                                {
                                    // Only methods with a positive value and a LocalId are sent.
                                    // Ones the helper rejects join formasSemLocalId, which already
                                    // holds the methods without a LocalId.
                                    foreach (var r in pedidoFromJsonDeliveryHub.Payments.Methods.Where(r => (r.Value > decimal.Zero) && (r.LocalId != null)))
                                    {
                                        if (!IFood.AdicionarPagamentoFromDeliveryHub(orderConsumer!.CODIGO, codigoCaixa, r, habilitarIntegracaoPagamentoAutomaticamente, dbctx))
                                        {
                                            formasSemLocalId!.Add(r);
                                        }
                                    }

                                    dbctx.SaveChanges();
                                }

                                // Benefits are split by sponsor: MERCHANT values add up into a
                                // discount, and any other positive sponsorship becomes a prepaid
                                // voucher payment.
                                if (pedidoFromJsonDeliveryHub.Benefits?.Count > 0)
                                {
                                    var descontoBeneficios = default(decimal);
                                    foreach (var beneficio in pedidoFromJsonDeliveryHub.Benefits)
                                    {
                                        foreach (var sponsorshipValue in beneficio.SponsorshipValues)
                                        {
                                            // Apenas o desconto em cupom deverá ser armazenado na base de dados
                                            if (sponsorshipValue.Name == "MERCHANT" && sponsorshipValue.Value > 0)
                                            {
                                                descontoBeneficios += sponsorshipValue.Value;
                                            }
                                            else if (sponsorshipValue.Value > 0)
                                            {
                                                // Aqui precisamos setar o pagamento para o Voucher
                                                int voucherFormaPagamentoLocalId = 14; //VOUCHER IFOOD

                                                if (pedidoFromJsonDeliveryHub.Origin == 4)
                                                {
                                                    voucherFormaPagamentoLocalId = 14; //VOUCHER IFOOD
                                                }
                                                if (pedidoFromJsonDeliveryHub.Origin == 9)
                                                {
                                                    voucherFormaPagamentoLocalId = 22; //VOUCHER 99FOOD
                                                }
                                                if (pedidoFromJsonDeliveryHub.Origin == 11)
                                                {
                                                    voucherFormaPagamentoLocalId = 23;
                                                }

                                                var voucherMethod = new DeliveryIntegration.Domain.Models.Method
                                                {
                                                    Type = "ONLINE",
                                                    Prepaid = true,
                                                    LocalId = voucherFormaPagamentoLocalId,
                                                    Card = new Card { Brand = "Voucher" },
                                                    Value = sponsorshipValue.Value
                                                };

                                                // A voucher the helper cannot add is reported with
                                                // the other unmapped methods.
                                                if (!IFood.AdicionarPagamentoFromDeliveryHub(orderConsumer!.CODIGO, codigoCaixa, voucherMethod, habilitarIntegracaoPagamentoAutomaticamente, dbctx))
                                                {
                                                    formasSemLocalId!.Add(voucherMethod);
                                                }
                                            }
                                        }
                                    }

                                    // The merchant total replaces TOTALDESCONTO rather than adding
                                    // to it. Two benefits of 3 and 4 set it to 7, whatever it held
                                    // before.
                                    if (descontoBeneficios > 0)
                                    {
                                        orderConsumer.TOTALDESCONTO = descontoBeneficios;
                                    }

                                    dbctx.SaveChanges();
                                }

                                // The unmapped-methods message is built by
                                // IFood.ObterMensagemFormasNaoEncontradasDeliveryHub from the list
                                // and the origin.
                                if (formasSemLocalId?.Count > 0)
                                {
                                    response.ErrorMessages.Add(IFood.ObterMensagemFormasNaoEncontradasDeliveryHub(formasSemLocalId, pedidoFromJsonDeliveryHub.Origin));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Payment failures only add a message; the confirmed order stays.
                            response.ErrorMessages.Add(PedidoOnlineRes.ImpossivelIntegrarPagamentosAutomaticamente);

                            Logger?.WriteException(ex, "AtenderPedido.Pagamento");
                        }

                        // Itens acoplados
                        try
                        {
                            // Invalid entries are kept as provider Item objects and returned in
                            // ItensInvalidosDeliveryHub.
                            var itensProdutoInvalidos = new List<DeliveryIntegration.Domain.Models.Item>();
                            var itensSemEstoque = new List<ItemSemEstoque>();

                            if (pedidoFromJsonDeliveryHub.Items != null)
                            {
                                foreach (var item in pedidoFromJsonDeliveryHub.Items)
                                {
                                    try
                                    {
                                        var itensPedido = new List<ITENSPEDIDO>();
                                        
                                        // An item without a LocalId has no local product and is
                                        // reported invalid as a whole.
                                        if (item.LocalId != null)
                                        {
                                            // The main line is built first, with PRODUTODETALHE
                                            // loaded by LocalId through the same context.
                                            var itemPrincipal = new ITENSPEDIDO()
                                            {
                                                QUANTIDADE = item.Quantity,
                                                VALORUNITARIO = item.UnitPrice,
                                                CODIGOPRODUTODETALHE = item.LocalId,
                                                PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == item.LocalId),
                                                ITEMPEDIDOPAI = null,
                                                DETALHES = item.Observations,
                                                CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                            };

                                            // The main line enters the list only with a positive
                                            // LocalId and a known type. For UNKNOWN items, only
                                            // their ITEM sub-items become lines.
                                            if (item.LocalId > 0 && item.ItemTypeForConsumer != DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.UNKNOWN)
                                            {
                                                itensPedido.Insert(0, itemPrincipal);
                                            }

                                            switch (item.ItemTypeForConsumer)
                                            {
                                                // Combo: each COMBO sub-item becomes its own line
                                                // under the main one, with its complements placed
                                                // under it. COMPLEMENTO sub-items go under the main
                                                // line, and sub-items without a LocalId are invalid.
                                                case DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMBO:

                                                    foreach (var subitem in item.SubItens)
                                                    {
                                                        if (subitem.LocalId != null && subitem.Quantity > 0 && subitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMBO)
                                                        {
                                                            itensPedido.Add(new ITENSPEDIDO()
                                                            {
                                                                QUANTIDADE = subitem.Quantity,
                                                                VALORUNITARIO = subitem.UnitPrice,
                                                                CODIGOPRODUTODETALHE = subitem.LocalId,
                                                                PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitem.LocalId),
                                                                ITEMPEDIDOPAI = itemPrincipal,
                                                                DETALHES = subitem.Observations,
                                                                CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                            });

                                                            // Compatibilidade com o provider que não envia os subitens do Combo> Meia a Meia> Itens

                                                            if (subitem.SubItens == null)
                                                            {
                                                                subitem.SubItens = new List<DeliveryIntegration.Domain.Models.Item>();
                                                            }

                                                            foreach (var subsubitem in subitem.SubItens)
                                                            {
                                                                if (subsubitem.LocalId != null && subsubitem.Quantity > 0 && subsubitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMPLEMENTO)
                                                                {
                                                                    // itensPedido.Last() is the combo sub-item just
                                                                    // added, so its complements attach to it.
                                                                    itensPedido.Last().ITENSPEDIDOFILHOS.Add(new()
                                                                    {
                                                                        QUANTIDADE = subsubitem.Quantity,
                                                                        VALORUNITARIO = subsubitem.UnitPrice,
                                                                        CODIGOPRODUTODETALHE = subsubitem.LocalId,
                                                                        PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subsubitem.LocalId),
                                                                        ITEMPEDIDOPAI = itensPedido.Last(),
                                                                        DETALHES = subsubitem.Observations,
                                                                        CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                                    });
                                                                }
                                                                else if (subsubitem.LocalId == null)
                                                                {
                                                                    itensProdutoInvalidos.Add(subsubitem);
                                                                }
                                                            }
                                                        }
                                                        else if (subitem.LocalId != null && subitem.Quantity > 0 && subitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMPLEMENTO)
                                                        {
                                                            itemPrincipal.ITENSPEDIDOFILHOS.Add(new()
                                                            {
                                                                QUANTIDADE = subitem.Quantity,
                                                                VALORUNITARIO = subitem.UnitPrice,
                                                                CODIGOPRODUTODETALHE = subitem.LocalId,
                                                                PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitem.LocalId),
                                                                ITEMPEDIDOPAI = itemPrincipal,
                                                                DETALHES = subitem.Observations,
                                                                CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                            });
                                                        }
                                                        else if (subitem.LocalId == null)
                                                        {
                                                            itensProdutoInvalidos.Add(subitem);
                                                        }
                                                    }
                                                    break;
                                                // Regular item: COMPLEMENTO sub-items go under the
                                                // main line, and MEIA_A_MEIA sub-items become their
                                                // own lines under it, carrying their complements.
                                                case DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.ITEM:
                                                    foreach (var subitem in item.SubItens)
                                                    {
                                                        if (subitem.LocalId != null && subitem.Quantity > 0)
                                                        {
                                                            if (subitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMPLEMENTO)
                                                            {
                                                                itemPrincipal.ITENSPEDIDOFILHOS.Add(new()
                                                                {
                                                                    QUANTIDADE = subitem.Quantity,
                                                                    VALORUNITARIO = subitem.UnitPrice,
                                                                    CODIGOPRODUTODETALHE = subitem.LocalId,
                                                                    PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitem.LocalId),
                                                                    DETALHES = subitem.Observations,
                                                                    CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                                });
                                                            }
                                                            else if (subitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.MEIA_A_MEIA)
                                                            {
                                                                itensPedido.Add(new()
                                                                {
                                                                    QUANTIDADE = subitem.Quantity,
                                                                    VALORUNITARIO = subitem.UnitPrice,
                                                                    CODIGOPRODUTODETALHE = subitem.LocalId,
                                                                    PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitem.LocalId),
                                                                    ITEMPEDIDOPAI = itemPrincipal,
                                                                    DETALHES = subitem.Observations,
                                                                    CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                                });

                                                                foreach (var subitemAux in subitem.SubItens)
                                                                {
                                                                    if(subitemAux.LocalId != null)
                                                                    {
                                                                        if (subitemAux.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.COMPLEMENTO)
                                                                        {
                                                                            // LastOrDefault is the MEIA_A_MEIA line just added,
                                                                            // so its complements stay with that part. Nested
                                                                            // entries without a LocalId are skipped without
                                                                            // being reported.
                                                                            var itensUltimo = itensPedido.LastOrDefault();

                                                                            if (itensUltimo != null)
                                                                            {
                                                                                itensUltimo.ITENSPEDIDOFILHOS.Add(new()
                                                                                {
                                                                                    QUANTIDADE = subitemAux.Quantity,
                                                                                    VALORUNITARIO = subitemAux.UnitPrice,
                                                                                    CODIGOPRODUTODETALHE = subitemAux.LocalId,
                                                                                    PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitemAux.LocalId),
                                                                                    DETALHES = subitemAux.Observations,
                                                                                    CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                                                });
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (item.Quantity > 0)
                                                        {
                                                            itensProdutoInvalidos.Add(subitem);
                                                        }
                                                    }

                                                    break;
                                                // UNKNOWN items add only their ITEM sub-items, as
                                                // independent lines with no parent.
                                                case DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.UNKNOWN:
                                                    foreach (var subitem in item.SubItens)
                                                    {
                                                        if (subitem.LocalId != null && subitem.Quantity > 0 && subitem.ItemTypeForConsumer == DeliveryIntegration.Domain.Enumerators.ItemTypeForConsumer.ITEM)
                                                        {
                                                            itensPedido.Add(new()
                                                            {
                                                                QUANTIDADE = subitem.Quantity,
                                                                VALORUNITARIO = subitem.UnitPrice,
                                                                CODIGOPRODUTODETALHE = subitem.LocalId,
                                                                PRODUTODETALHE = dbctx.PRODUTODETALHE.FirstOrDefault(x => x.CODIGO == subitem.LocalId),
                                                                ITEMPEDIDOPAI = null,
                                                                DETALHES = subitem.Observations,
                                                                CODIGOPEDIDOORIGEM = (int)PedidoOrigens.DeliveryHub,
                                                            });
                                                        }
                                                    }

                                                    break;
                                                // Other types add no sub-items, leaving just the
                                                // main line.
                                                default:
                                                    break;
                                            }

                                            // An empty list means nothing mappable was found, so
                                            // the whole item is reported invalid.
                                            if (itensPedido?.Count > 0)
                                            {
                                                // The group's quantity comes from its first line,
                                                // with 0 read as 1: a first line of quantity 2 sends
                                                // 2, and one of 0 sends 1.
                                                var valorUnico = itensPedido!.FirstOrDefault()?.QUANTIDADE == 0 ? 1 : CALVONO.Common.Helper.ToDecimal(itensPedido!.FirstOrDefault()!.QUANTIDADE);

                                                itensSemEstoque.AddRange(pedidoService.AdicionarItemPedido(
                                                    itensPedido, 
                                                    quantidade: valorUnico, 
                                                    codigoPedido: orderConsumer.CODIGO, 
                                                    codigoColaborador: null, 
                                                    agruparItens: clsParametros.AgruparItens == "S", 
                                                    codigoUsuario: Settings.CodigoUsuario)!.Model!);
                                            }
                                            else
                                            {
                                                itensProdutoInvalidos.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            itensProdutoInvalidos.Add(item);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception marks the provider item invalid, and the
                                        // loop continues with the next item.
                                        itensProdutoInvalidos.Add(item);
                                        Logger?.WriteException(ex);
                                    }
                                }
                            }

                            // Unlike the MeldaNia path, there is no provider row status to update;
                            // only the response and AbrirPedido change.
                            if (itensSemEstoque.Count == 0 && itensProdutoInvalidos.Count == 0)
                            {
                                dbctx.SaveChanges();

                                response.Model!.AbrirPedido = !autoImprimirCozinha;
                            }
                            else
                            {
                                // Builds the message the same way as the MeldaNia path, using the
                                // DeliveryHub texts. The order is always opened when something
                                // failed.
                                var itensComErroMsg = " ";

                                if (itensSemEstoque.Count > 0)
                                {
                                    itensComErroMsg += PedidoOnlineRes.ItensSemEstoqueNaoForamAdicionados + " ";

                                    response.Model!.ItensSemEstoque = itensSemEstoque;
                                }

                                if (itensProdutoInvalidos.Count > 0)
                                {
                                    itensComErroMsg += PedidoOnlineRes.ItensInvalidosNaoForamAdicionados + " ";

                                    response.Model!.ItensInvalidosDeliveryHub = itensProdutoInvalidos;
                                }

                                response.Message = itensComErroMsg.Trim();

                                response.Model!.AbrirPedido = true;
                            }

                            // Saved and recalculated in both outcomes, with IniciarTransacao off
                            // as on the MeldaNia path.
                            dbctx.SaveChanges();

                            var vendaHubService = SrvFactory?.CriarVendaHubService();

                            var atualizacaoValorParam = new AtualizacaoValorParam();

                            atualizacaoValorParam.IniciarTransacao = false;

                            vendaHubService.AtualizarValores(orderConsumer.CODIGO, atualizacaoValorParam);
                        }
                        catch (Exception ex)
                        {
                            // Item failures add a message, but the order, already confirmed with
                            // the provider, stays.
                            response.ErrorMessages.Add(PedidoOnlineRes.ImpossivelIntegrarItensAutomaticamente);

                            Logger?.WriteException(ex, "AtenderPedido.Itens");
                        }

                        // Success is true even when payment or item messages were added.
                        response.Success = true;
                    }
                    catch (Exception ex)
                    {
                        // Any exception not caught by an inner step undoes the local order, which
                        // may still be null, using the integration ID, and fails the response.
                        ContemErros = true;

                        Logger?.WriteAlert($"Pedido integrado: {response?.Model?.CodigoPedidoIntegrado}");

                        Logger?.WriteException(ex, "AtenderPedido.Geral");

                        DesfazerPedidoAndAmarracoes(dbctx, orderConsumer, null, null, order.ID);

                        response!.Success = false;

                        response.ErrorMessage = PedidoOnlineRes.ImpossivelLancarPedidoAutomaticamente;
                    }
                }
            }
            // MeldaNia outcomes and the DeliveryHub flow end here. An origin other than MeldaNia
            // or DeliveryHub returns the response as built at the start.
            return response;
        }
    }
}
