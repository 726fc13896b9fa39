/*
 * Converts orders in both directions between the local order tables and the Open Delivery model.
 * Outbound, GetOrderDetail finds the OrderIntegration for a provider and original id, and
 * GetOrderInternal reads the local order, its delivery record, item tree, payments and contact
 * through the repositories built in the constructor to assemble an OrderDetail. Inbound,
 * ConverterPedidoOpenDeliveryEmPedidoConsumer turns an OrderDetail into a PedidoModel: customer,
 * address and payment ids are resolved through IConsumerDataService, and each item is expanded by
 * MapearItemOpenDelivery. CriarPedido then stores an OrderIntegration that records every item or
 * direct sub-item left without a LocalId as a fault, together with one event and both JSON
 * payloads. The public PermitirItemOpenDeliveryAgrupador flag is instance state and affects every
 * later standard-item conversion on the same instance.
 */
using DeliveryIntegration.Domain;
using DeliveryIntegration.Domain.Entities;
using DeliveryIntegration.Domain.EnumsConsumer;
using DeliveryIntegration.Domain.Enumerators;
using DeliveryIntegration.Domain.Interfaces.Repositories;
using DeliveryIntegration.Domain.Interfaces.Services;
using DeliveryIntegration.Domain.Models;
using DeliveryIntegration.Domain.Models.OpenDelivery;
using DeliveryIntegration.Service.OpenDelivery.Services;
using DeliveryIntegration.Infra.CrossCutting.ExtensionMethods;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Utils.Extensions.Logging;
using System;
using System.Linq;
using System.Collections.Generic;
using Consumer.Utils.Extensions;
using DeliveryIntegration.Infra.CrossCutting.Extensions;
using static System.Collections.Specialized.BitVector32;
using System.Text;
using WizardOpcoes = DeliveryIntegration.Domain.Entities.WIZARDOPCOES;


namespace DeliveryIntegration.Service.OpenDelivery
{
    /// <summary>
    /// Holds one repository per table it touches, created once per instance from the factory, plus
    /// the consumer data service used for lookups on the inbound path.
    /// </summary>
    public class OpenDeliveryDataService : BaseService, IOpenDeliveryDataService
    {
        #region Inicialização
        /// <summary>
        /// Used only on the inbound path, for customer, customer address and payment method lookups
        /// and for counting converted items.
        /// </summary>
        private readonly IConsumerDataService _consumerDataService;

        protected readonly IOrderIntegrationRepositorio _orderIntegrationRepositorio;
        protected readonly IOrderIntegrationEventsRepositorio _orderIntegrationEventsRepositorio;
        protected readonly IOrderIntegrationLocalLinkRepositorio _orderIntegrationLocalLinkRepositorio;

        private readonly IClienteIntegracaoRepositorio _clienteIntegracaoRepositorio;
        private readonly IContatoRepositorio _contatoRepositorio;
        private readonly IFormaPagamentoRepositorio _formaPagamentoRepositorio;
        private readonly IEnderecoRepositorio _enderecoRepositorio;
        private readonly IProdutoRepositorio _produtoRepositorio;
        private readonly IProdutoDetalheRepositorio _produtoDetalheRepositorio;
        private readonly IComboItemOpcaoRepositorio _comboItemOpcaoRepositorio;
        private readonly IComboItemRepositorio _comboItemRepositorio;
        private readonly IWizardRepositorio _wizardRepositorio;
        private readonly IWizardPerguntasRepositorio _wizardPerguntasRepositorio;
        private readonly IWizardOpcoesRepositorio _wizardOpcoesRepositorio;

        private readonly IFormaPagamentoPrazoRepositorio _formaPagamentoPrazoRepositorio;
        private readonly IOperadoraCartaoRepositorio _operadoraCartaoRepositorio;
        protected readonly IOrderShippingRepositorio _orderShippingRepositorio;
        protected readonly IDeliveryHubProviderRepositorio _deliveryHubProviderRepositorio;
        private readonly IDeliveryRepositorio _deliveryRepositorio;
        private readonly IPagamentoRepositorio _pagamentoRepositorio;
        private readonly IPedidosRepositorio _pedidosRepositorio;
        private readonly IPedidoItemRepositorio _pedidoItemRepositorio;
        private readonly IUnidadeComercializacaoRepositorio _unidadeComercializacaoRepositorio;
        /// <summary>
        /// Set by OpenDeliveryParaConsumerProdutoPadrao to the item it is converting, so it holds
        /// the last item handed to that method on this instance.
        /// </summary>
        private OrderItem? getItemOpenDelivery { get; set; } = null;

        /// <summary>
        /// When true, OpenDeliveryParaConsumerProdutoPadrao clears the ExternalCode of every item
        /// it receives, so no product is matched and the item ends up with a null LocalId. The
        /// value persists across calls on the same instance.
        /// </summary>
        public bool PermitirItemOpenDeliveryAgrupador { get; set; } = false;
        /// <summary>
        /// Every repository comes from the same factory call sequence, so all of them share
        /// whatever context that factory gives out. The service name passed to the base class
        /// labels its logging.
        /// </summary>
        public OpenDeliveryDataService(ILogger logger,
            IDHRepositoryFactory repFactory,
            IConsumerDataService consumerDataService
            ) : base(logger, "OpenDeliveryDataService")
        {
            _consumerDataService = consumerDataService;

            _orderIntegrationRepositorio = repFactory.CreateOrderIntegrationRepositorio();
            _orderIntegrationEventsRepositorio = repFactory.CreateOrderIntegrationEventsRepositorio();
            _orderIntegrationLocalLinkRepositorio = repFactory.CreateOrderIntegrationLocalLinkRepositorio();
            _orderShippingRepositorio = repFactory.CreateOrderShippingRepositorio();

            _clienteIntegracaoRepositorio = repFactory.CreateClienteIntegracaoRepositorio();
            _contatoRepositorio = repFactory.CreateContatoRepositorio();
            _formaPagamentoRepositorio = repFactory.CreateFormaPagamentoRepositorio();
            _enderecoRepositorio = repFactory.CreateEnderecoRepositorio();
            _produtoRepositorio = repFactory.CreateProdutoRepositorio();
            _produtoDetalheRepositorio = repFactory.CreateProdutoDetalheRepositorio();
            _comboItemRepositorio = repFactory.CreateComboItemRepositorio();
            _comboItemOpcaoRepositorio = repFactory.CreateComboItemOpcaoRepositorio();
            _wizardRepositorio = repFactory.CreateWizardRepositorio();
            _wizardPerguntasRepositorio = repFactory.CreateWizardPerguntasRepositorio();
            _wizardOpcoesRepositorio = repFactory.CreateWizardOpcoesRepositorio();
            _formaPagamentoPrazoRepositorio = repFactory.CreateFormaPagamentoPrazoRepositorio();
            _operadoraCartaoRepositorio = repFactory.CreateOperadoraCartaoRepositorio();
            _deliveryHubProviderRepositorio = repFactory.CreateDeliveryHubProviderRepositorio();
            _operadoraCartaoRepositorio = repFactory.CreateOperadoraCartaoRepositorio();
            _deliveryHubProviderRepositorio = repFactory.CreateDeliveryHubProviderRepositorio();
            _deliveryRepositorio = repFactory.CreateDeliveryRepositorio();
            _pagamentoRepositorio = repFactory.CreatePagamentoRepositorio();
            _pedidosRepositorio = repFactory.CreatePedidosRepositorio();
            _pedidoItemRepositorio = repFactory.CreatePedidoItemRepositorio();
            _unidadeComercializacaoRepositorio = repFactory.CreateUnidadeComercializacaoRepositorio();
        }
        #endregion

        #region Pedido -> DeliveryIntegration

        /// <summary>
        /// Converte um item de pedido do Consumer no formato aceito pelo DeliveryIntegration
        /// </summary>
        /// <param name="item">Item do pedido no formato do Consumer</param>
        /// <returns>Item do pedido no formato do DeliveryIntegration</returns>
        private OrderItem GetOrderItem(ITENSPEDIDO item)
        {
            // Options price is the complement value plus the child value, with a missing value
            // counted as 0. For example, complements 2.50 and children 4.00 give 6.50.
            decimal preco = item.VALORCOMPLEMENTO.GetValueOrDefault() + item.VALORFILHO.GetValueOrDefault();

            // The product detail code is required, because .Value throws InvalidOperationException
            // when it is null. The chain detail → product → unit of sale supplies the EAN and the
            // unit abbreviation.
            var produtoDetalhe = _produtoDetalheRepositorio.Select(item.CODIGOPRODUTODETALHE.Value);
            var produto = _produtoRepositorio.Select(produtoDetalhe.CODIGOPRODUTO);
            var unidade = _unidadeComercializacaoRepositorio.Select(produto.CODIGOUNIDADECOMERCIAL.Value);

            // The Open Delivery item id is a serialized ConsumerItemInfo that carries the local
            // item code, its parent code and its source description, rather than a bare number, so
            // the local identity travels with the item.
            string id = new ConsumerItemInfo()
            {
                ItemID = item.CODIGO,
                Type = "Product",
                ParentItemID = item.CODIGOPAI,
                ItemSource = item.PEDIDOORIGEM?.DESCRICAO
            }.SerializeToString(true);

            // Options starts as an empty list so that GetItems can AddRange into it.
            // ScalePriceApplied is always false, and the unit abbreviation is upper-cased.
            OrderItem orderItem = new()
            {
                Id = id,
                Name = item.NOMEPRODUTO,
                ExternalCode = item.CODIGOPRODUTODETALHE.ToString(),
                Unit = unidade.SIGLA.ToUpper(),
                Ean = produtoDetalhe.CODIGOBARRA,
                Quantity = item.QUANTIDADE.Value,
                UnitPrice = new PriceCurrency(item.VALORUNITARIO.Value),
                ScalePriceApplied = false,
                OptionsPrice = new PriceCurrency(preco),
                SubtotalPrice = new PriceCurrency(item.VALORITEM.GetValueOrDefault()),
                TotalPrice = new PriceCurrency(item.VALORTOTAL.GetValueOrDefault()),
                SpecialInstructions = item.DETALHES,
                Options = new List<OrderItemOption>()
            };

            return orderItem;
        }
        /// <summary>
        /// Same lookups and id scheme as GetOrderItem, but it builds an option, which has no
        /// options price. The serialized id is marked as a complement instead of a product when the
        /// item type code is 2.
        /// </summary>
        private OrderItemOption GetOrderItemOption(ITENSPEDIDO item)
        {
            var produtoDetalhe = _produtoDetalheRepositorio.Select(item.CODIGOPRODUTODETALHE.Value);
            var produto = _produtoRepositorio.Select(produtoDetalhe.CODIGOPRODUTO);
            var unidade = _unidadeComercializacaoRepositorio.Select(produto.CODIGOUNIDADECOMERCIAL.Value);

            ConsumerItemInfo info = new()
            {
                ItemID = item.CODIGO,
                Type = "Product",
                ParentItemID = item.CODIGOPAI,
                ItemSource = item.PEDIDOORIGEM?.DESCRICAO
            };
            // The type is switched before serialization, so the change is part of the id string.
            if (item.CODIGOITEMPEDIDOTIPO.GetValueOrDefault() == 2) //TIPOITEMPEDIDO.Complemento
            {
                info.Type = "Complement";
            }
            // Serialization happens after the type check, so the Type the id ends up with is
            // either "Product" or "Complement".
            string id = info.SerializeToString(true);

            OrderItemOption orderItemOption = new()
            {
                Id = id,
                Name = item.NOMEPRODUTO,
                ExternalCode = item.CODIGOPRODUTODETALHE.ToString(),
                Unit = unidade.SIGLA.ToUpper(),
                Ean = produtoDetalhe.CODIGOBARRA,
                Quantity = item.QUANTIDADE.Value,
                UnitPrice = new PriceCurrency(item.VALORUNITARIO.Value),
                SubtotalPrice = new PriceCurrency(item.VALORITEM.GetValueOrDefault()),
                TotalPrice = new PriceCurrency(item.VALORTOTAL.GetValueOrDefault()),
                SpecialInstructions = item.DETALHES
            };

            return orderItemOption;
        }

        /// <summary>
        /// Retorna uma lista com todos os itens do pedido (fail-fast, utiliza a função "GetOrderItem")
        /// </summary>
        /// <param name="localOrderId">Código do pedido no Consumer</param>
        /// <returns>Lista com todos os itens do pedido</returns>
        private List<OrderItem> GetItems(int localOrderId)
        {
            // Walks the item tree two levels deep. Each root item gets its complements first, then
            // each child followed immediately by that child's own complements, all flattened into
            // a single options list.
            List<OrderItem> items = new();

            // index numbers the root items from 0. idx is never reset between roots, so option
            // indexes are unique across the whole order: root A with two options gets 0 and 1, and
            // the first option of root B gets 2.
            int index = 0, idx = 0;
            foreach (var itemRaiz in _pedidoItemRepositorio.SelecionarRaizPorPedido(localOrderId))
            {
                OrderItem item = GetOrderItem(itemRaiz);
                item.Index = index++;
                List<OrderItemOption> itemOptions = new();

                // Complements of the root are added before any child, so they come first in the
                // options list.
                foreach (var itemComplemento in _pedidoItemRepositorio.SelecionarComplementos(itemRaiz.CODIGO))
                {
                    OrderItemOption itemOption = GetOrderItemOption(itemComplemento);
                    itemOption.Index = idx++;
                    itemOptions.Add(itemOption);
                }

                // A child and its complements stay next to each other in the flat list. Nesting
                // deeper than child-complement is not read.
                foreach (var itemFilho in _pedidoItemRepositorio.SelecionarFilhos(itemRaiz.CODIGO))
                {
                    OrderItemOption itemFilhoOption = GetOrderItemOption(itemFilho);
                    itemFilhoOption.Index = idx++;
                    itemOptions.Add(itemFilhoOption);

                    foreach (var itemFilhoComplemento in _pedidoItemRepositorio.SelecionarComplementos(itemFilho.CODIGO))
                    {
                        OrderItemOption itemFilhoComplementoOption = GetOrderItemOption(itemFilhoComplemento);
                        itemFilhoComplementoOption.Index = idx++;
                        itemOptions.Add(itemFilhoComplementoOption);
                    }
                }

                // Roots with no complements or children keep the empty list created in
                // GetOrderItem.
                if (itemOptions.Any())
                {
                    item.Options.AddRange(itemOptions);
                }

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Retorna uma lista com as taxas do pedido (compatível com o "OPEN DELIVERY")
        /// </summary>
        /// <param name="deliveryFee">Valor da taxa de entrega</param>
        /// <param name="serviceFee">Valor da taxa de serviço</param>
        /// <returns>Lista de taxas do pedido</returns>
        private List<Fee> GetFees(decimal deliveryFee, decimal serviceFee)
        {
            // Only positive amounts produce an entry, so with zero or negative fees the list is
            // empty. Both fees are marked as received by the merchant.
            List<Fee> fees = new();

            // For example, delivery 5.00 and service 0 give a list with only the TaxaEntrega fee.
            if (deliveryFee > 0)
            {
                Fee feeD = new()
                {
                    Name = "TaxaEntrega",
                    Type = FeeTypes.DeliveryFee,
                    ReceivedBy = FeeReceivedByTypes.Merchant,
                    Price = new PriceCurrency(deliveryFee)
                };

                fees.Add(feeD);
            }

            if (serviceFee > 0)
            {
                Fee feeS = new()
                {
                    Name = "TaxaServico",
                    Type = FeeTypes.ServiceFee,
                    ReceivedBy = FeeReceivedByTypes.Merchant,
                    Price = new PriceCurrency(serviceFee)
                };

                fees.Add(feeS);
            }

            return fees;
        }

        /// <summary>
        /// Retorna uma lista com os descontos do pedido (compatível com o "OPEN DELIVERY")
        /// </summary>
        /// <param name="discountValue">Valor de desconto</param>
        /// <returns>Lista de descontos do pedido</returns>
        private List<Domain.Models.OpenDelivery.Discount> GetDiscounts(decimal discountValue)
        {
            // At most one discount is produced, applied to the whole cart. An amount of zero or
            // less gives an empty list.
            List<Domain.Models.OpenDelivery.Discount> discounts = new();

            if (discountValue > 0)
            {
                Domain.Models.OpenDelivery.Discount discount = new()
                {
                    Amount = new PriceCurrency(discountValue),
                    Target = DiscountTargets.Cart
                };

                discounts.Add(discount);
            }

            return discounts;
        }

        /// <summary>
        /// Returns a pair of the Open Delivery method key and free text info. A null code gives the
        /// default (Other, "N/D") with no repository lookup.
        /// </summary>
        private KeyValuePair<string, string> GetPaymentMethod(int? codFormaPagamento)
        {
            KeyValuePair<string, string> method = new(PaymentMethds.Other, "N/D");
            string? methodKey = null;
            if (codFormaPagamento == null)
            {
                return method;
            }

            // The int code is cast to short and then to the enum, so a value with no matching case
            // falls to default and leaves methodKey null.
            switch ((FormasPagamento)(short)codFormaPagamento)
            {
                case FormasPagamento.Dinheiro:
                    methodKey = PaymentMethds.Cash;
                    break;
                case FormasPagamento.Outros:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.Credito:
                    methodKey = PaymentMethds.Credit;
                    break;
                case FormasPagamento.Debito:
                    methodKey = PaymentMethds.Debit;
                    break;
                case FormasPagamento.CreditoViaPOS:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.ReceberNoSistemaDoRestaurante:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.CreditoNaEntrega:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.DebitoNaEntrega:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.DebitoViaPOS:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.Credito99food:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.Pix:
                    methodKey = PaymentMethds.Pix;
                    break;
                case FormasPagamento.Pago:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.VoucherPeloRestaurante:
                    methodKey = PaymentMethds.Other;
                    break;
#pragma warning disable U2U1101 // Do not have empty statement blocks
                // These four cases share one break and leave methodKey null, so they take the same
                // lookup path as unknown codes below and end up as Other.
                case FormasPagamento.PontosPeloRestaureante:
                case FormasPagamento.Voucher:
                case FormasPagamento.Ticket:
                case FormasPagamento.TicketRefeicao:
                    break;
#pragma warning restore U2U1101 // Do not have empty statement blocks
                case FormasPagamento.VoucherPaoAlimentacao:
                    methodKey = PaymentMethds.FoodVoucher;
                    break;
                case FormasPagamento.VouchervrTradicional:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.Online:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.Desconhecido:
                    methodKey = PaymentMethds.Other;
                    break;
                case FormasPagamento.VRCaju:
                    methodKey = PaymentMethds.MealVoucher;
                    break;
                default:
                    break;
            }

            // Generic or unmapped methods carry the local payment form's description as info, and
            // a null key is turned into Other. For example, Pix gives (Pix, ""), and Ticket gives
            // (Other, description of that form).
            if (methodKey == null || methodKey == PaymentMethds.Other)
            {
                var metodoConsumer = _formaPagamentoRepositorio.Select(codFormaPagamento.Value);
                // If the payment form row does not exist, the default (Other, "N/D") is returned
                // even though a key may have been mapped.
                if (metodoConsumer == null)
                {
                    return method;
                }

                method = new(methodKey ?? PaymentMethds.Other, metodoConsumer.DESCRICAO);
            }
            else
            {
                // Specifically mapped methods carry empty info, which GetPayment uses to decide
                // whether to prefix the brand text.
                method = new(methodKey, string.Empty);
            }

            return method;
        }

        /// <summary>
        /// Brands only apply to credit, debit, credit/debit and meal or food voucher methods. Any
        /// other method gets an empty pair, so GetPayment adds no brand text.
        /// </summary>
        private KeyValuePair<string, string> GetPaymentBrand(short? codOperadoraCartao, string paymentMethod)
        {
            KeyValuePair<string, string> paymentBrand = new(string.Empty, string.Empty);

            if (!new[] { PaymentMethds.Credit, PaymentMethds.Debit, PaymentMethds.CreditDebit, PaymentMethds.MealVoucher, PaymentMethds.FoodVoucher }.Contains(paymentMethod))
            {
                return paymentBrand;
            }

            // Default for a card method whose operator is missing or unknown.
            paymentBrand = new(PaymentBrands.Other, "N/D");

            if (codOperadoraCartao == null)
            {
                return paymentBrand;
            }

            OPERADORACARTAO? operadora = _operadoraCartaoRepositorio.Select((int)codOperadoraCartao);
            if (operadora == null)
            {
                return paymentBrand;
            }

            // The operator name is compared against the known brand keys ignoring case. A match
            // gives (brandKey, ""). No match gives (Other, operator name), so the local name still
            // reaches the method info.
            var brandKey = PaymentBrands.GetBrands().Where(r => r.Equals(operadora.NOME, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            if (brandKey == null)
            {
                paymentBrand = new(PaymentBrands.Other, operadora.NOME);
            }
            else
            {
                paymentBrand = new(brandKey, string.Empty);
            }

            return paymentBrand;
        }

        /// <summary>
        /// Retorna as informações de pagamento do pedido (compatível com o "OPEN DELIVERY")
        /// </summary>
        /// <param name="localOrderId">Código do pedido no Consumer</param>
        /// <param name="totalValue">Valor total do pedido (validação p/ pagamentos pendentes)</param>
        /// <returns>Informações de pagamento do pedido</returns>
        private Payment GetPayment(int localOrderId, decimal totalValue)
        {
            // Each local payment row becomes one method, always typed Prepaid in Brazilian reais.
            // Card brand and authorization code come from the same row.
            var pagamentos = _pagamentoRepositorio.SelecionarPorPedido(localOrderId);

            Payment payment = new()
            {
                Methods = new List<PaymentMethod>()
            };

            decimal valorPago = 0;

            foreach (var item in pagamentos)
            {
                // VALOR is read with .Value, so a payment row with a null value throws.
                valorPago += item.VALOR.Value;

                var method = GetPaymentMethod(item.CODIGOFORMAPAGAMENTO);
                var brand = GetPaymentBrand(item.OPERADORACARTAO, method.Key);

                PaymentMethod pm = new()
                {
                    Value = item.VALOR.Value,
                    Currency = Currencies.BrasilianReal,
                    Type = PaymentTypes.Prepaid,
                    Method = method.Key,
                    MethodInfo = method.Value,
                    Brand = brand.Key
                };

                // Brand text is appended after existing info with " - ", or used alone when the
                // info is empty. For example, info "A" and brand text "B" give "A - B".
                if (brand.Value != string.Empty)
                {
                    if (pm.MethodInfo != string.Empty)
                        pm.MethodInfo += " - " + brand.Value;
                    else pm.MethodInfo = brand.Value;
                }

                // The acquirer document slot carries the local payment row code.
                pm.Transaction = new PaymentTransaction()
                {
                    AuthorizationCode = item.NUMEROAUTORIZACAOCARTAO,
                    AcquirerDocument = item.CODIGO.ToString()
                };

                payment.Methods.Add(pm);
            }

            // Pending is the order total minus the sum of payments. For example, a total of 100
            // with payments 60 and 30 gives 10, and an overpayment gives a negative value.
            payment.Pending = totalValue - valorPago;

            return payment;
        }

        /// <summary>
        /// Retorna o cliente do pedido (compatível com o "OPEN DELIVERY")
        /// </summary>
        /// <param name="providerID">Provider ID do pedido (origem)</param>
        /// <param name="customerID">Código do cliente do pedido (Consumer)</param>
        /// <returns>Informações do cliente do pedido</returns>
        private Domain.Models.OpenDelivery.Customer GetCustomer(short providerID, int? customerID)
        {
            // Returns null when there is no contact id or the contact row is missing. The phone
            // falls back from main, to mobile, to the ND constant.
            if (customerID == null)
            {
                return null;
            }

            int codigoContato = customerID.Value;

            var contato = _contatoRepositorio.Select(codigoContato);
            if (contato == null)
            {
                return null;
            }

            Domain.Models.OpenDelivery.Customer customer = new()
            {
                Id = contato.CODIGO.ToString(),
                Name = contato.NOME,
                Phone = new PhoneInfo
                {
                    Number = contato.FONEPRINCIPAL ?? contato.FONECELULAR ?? Constantes.ND
                }
            };

            // When the provider record exists, an active ClienteIntegracao for the same contact
            // whose origin matches the provider name (ignoring case) replaces the local contact
            // code with that provider's own customer id. Otherwise the local code stays as the id.
            var integracao = _deliveryHubProviderRepositorio.Select(providerID);
            var ci = (integracao != null) ? _clienteIntegracaoRepositorio.Search(r => r.CODIGOCONTATO == codigoContato && //o contato consumer que está integrando o pedido deve ter retornado 1 cliente integracao
                    r.DATADELETE == null && // não pode estar deleted
                    r.ORIGEM.Equals(integracao.NAME, StringComparison.OrdinalIgnoreCase)) // tem q ser a mesma origem "iFood"
                : null;

            if (ci != null)
            {
                customer.Id = ci.CODIGOINTEGRACAO;
            }

            return customer;
        }

        /// <summary>
        /// Retorna a referência do pedido no formato do DeliveryIntegration (compatível com o "OPEN DELIVERY")
        /// </summary>
        /// <param name="order">Pedido do Consumer</param>
        /// <returns>Informações do pedido</returns>
        private OrderDetail GetOrderInternal(OrderIntegration order)
        {
            // LOCALLINK must be loaded on the order, and the local order is not null-checked, so a
            // missing row throws here and GetOrderDetail turns that into a failure response. The
            // delivery record is optional.
            var pedido = _pedidosRepositorio.Select(order.LOCALLINK.LOCALORDERID);
            var delivery = _deliveryRepositorio.SelectPorPedido(pedido.CODIGO);

            // Type, last event and timing start as indoor, created and instant. DisplayId starts
            // as the local order code and is replaced below by SENHA, or by NUMERO when NUMERO is
            // above 0.
            OrderDetail orderDetail = new()
            {
                Id = order.ORIGINALID,
                Type = OrderTypes.Indoor,    // Padrão
                DisplayId = $"{pedido.CODIGO}",
                SourceAppId = $"{pedido.CODIGO}",
                SalesChannel = "DeliveryHub",
                VirtualBrand = order.DELIVERYHUBPROVIDER.NAME,
                LastEvent = OrderEvents.Created,    // Padrão
                OrderTiming = OrderTimings.Instant, // Padrão
                SendPreparing = false,
                SendDelivered = false,
                SendPickedUp = false,
                SendTracking = false,
            };

            //NOTE: É utilizado o NUMERO como DisplayID para atender os casos de pedidos antigos do consumer...
            //...sem a senha para mesa(despacho), mas com o NUMERO preenchido (que significa o n°DA mesa)
            if (pedido.SENHA is not null)
            {
                orderDetail.DisplayId = $"{pedido.SENHA}";
            }
            else if (pedido.NUMERO is not null && pedido.NUMERO > 0)
            {
                orderDetail.DisplayId = $"{pedido.NUMERO}";
            }

            // Creation time and preparation start both begin as the opening time. Preparation
            // start is overwritten when the delivery record has its own start time.
            orderDetail.CreatedAt = pedido.DATAABERTURA.ToUniversalIso8601();
            orderDetail.PreparationStartDateTime = pedido.DATAABERTURA.ToUniversalIso8601();
            orderDetail.ExtraInfo = pedido.NOME;

            if (delivery != null)
            {
                // Delivery type 1 gives Delivery and 2 gives Takeout. Any other value, or no
                // delivery record, keeps Indoor.
                if (delivery.CODIGOTIPOENTREGA == 1) //entrega (delivery)
                {
                    orderDetail.Type = OrderTypes.Delivery;
                }
                else if (delivery.CODIGOTIPOENTREGA == 2) //retirada (takeout)
                {
                    orderDetail.Type = OrderTypes.Takeout;
                }

                if (delivery.PREPAROINICIADOEM != null)
                {
                    orderDetail.PreparationStartDateTime = delivery.PREPAROINICIADOEM.Value.ToUniversalIso8601();
                }

                // The delivery observation replaces the order name as ExtraInfo whenever a
                // delivery record exists, even if the observation is null.
                orderDetail.ExtraInfo = delivery.OBSERVACAO;
            }

            // Merchant is always present. Its id and the ND placeholder name are filled only when
            // the integration has a merchant id.
            orderDetail.Merchant = new Domain.Models.OpenDelivery.Merchant();
            if (order.MERCHANTID != null)
            {
                orderDetail.Merchant.Id = order.MERCHANTID;
                orderDetail.Merchant.Name = Constantes.ND;
            }

            orderDetail.Items = GetItems(pedido.CODIGO);

            // Fee entries are built from the same delivery and service values summed into
            // OtherFees below, so when both are positive the total equals the sum of the entries.
            orderDetail.OtherFees = GetFees(pedido.VALORENTREGA, pedido.TOTALSERVICO.GetValueOrDefault());
            orderDetail.Discounts = GetDiscounts(pedido.TOTALDESCONTO.GetValueOrDefault());

            // Totals are taken from the stored order columns and not recomputed from the item
            // list, with missing values read as 0.
            decimal totalItensPrice = pedido.VALORTOTALITENS.GetValueOrDefault();
            decimal totalOtherFees = pedido.VALORENTREGA + pedido.TOTALSERVICO.GetValueOrDefault();
            decimal totalDiscount = pedido.TOTALDESCONTO.GetValueOrDefault();
            decimal totalOrderAmount = pedido.VALORTOTAL.GetValueOrDefault();

            orderDetail.Total = new OrderTotal
            {
                ItemsPrice = new PriceCurrency(totalItensPrice),
                OtherFees = new PriceCurrency(totalOtherFees),
                Discount = new PriceCurrency(totalDiscount),
                OrderAmount = new PriceCurrency(totalOrderAmount)
            };

            //PAYMENT
            orderDetail.Payments = GetPayment(pedido.CODIGO, pedido.VALORTOTAL.GetValueOrDefault());

            //CUSTOMER
            orderDetail.Customer = GetCustomer(order.PROVIDERORIGIN, pedido.CODIGOCONTATOCLIENTE);

            // Type is Delivery only when a delivery record was found, so delivery is non-null in
            // this branch. The delivery contact is preferred, and the order contact is kept when
            // it yields no customer.
            if (orderDetail.Type == OrderTypes.Delivery) //delivery
            {
                orderDetail.Customer = GetCustomer(order.PROVIDERORIGIN, delivery.CODIGOCONTATO) ?? orderDetail.Customer;

                if (orderDetail.Customer == null)
                {
                    // Only an alert is logged. The order is still returned without a customer.
                    _logger?.WriteAlert($"OpenDelivery: pedido DELIVERY sem cliente vinculado - o padrão exige customer para type=DELIVERY. " +
                        $"Pedido local {pedido.CODIGO}, OrderIntegration {order.ID}, originalId {order.ORIGINALID}, provider {order.DELIVERYHUBPROVIDER?.NAME}.");
                }

                // A missing estimated delivery time is sent as DateTime's default value converted
                // by ToUniversalIso8601.
                orderDetail.Delivery = new Domain.Models.OpenDelivery.Delivery
                {
                    DeliveredBy = DeliveredByTypes.Merchant,
                    EstimatedDeliveryDateTime = delivery.ENTREGAPREVISTAEM.GetValueOrDefault().ToUniversalIso8601()
                };

                if (delivery.ENTREGUEEM.HasValue)
                {
                    orderDetail.Delivery.DeliveryDateTime = delivery.ENTREGUEEM.Value.ToUniversalIso8601();
                }

                // Coordinates are sent as 0,0 because the delivery record supplies none.
                // FormattedAddress is filled just below.
                orderDetail.Delivery.DeliveryAddress = new Address
                {
                    Country = "BR",
                    State = delivery.UF,
                    City = delivery.CIDADE,
                    District = delivery.BAIRRO,
                    Street = delivery.ENDERECO,
                    Number = delivery.NUMERO,
                    Complement = delivery.COMPLEMENTO,
                    Reference = delivery.REFERENCIA,
                    PostalCode = delivery.CEP,
                    FormattedAddress = string.Empty,
                    Coordinates = new Coordinate
                    {
                        Latitude = 0.0F,
                        Longitude = 0.0F
                    }
                };

                // Builds "street, number, [complement, ]district - city, state - Brazil", where
                // the complement part is left out when it is empty. For example S, N, C, B, T, U
                // gives "S, N, C, B - T, U - Brazil".
                StringBuilder sbFormattedAddress = new();
                sbFormattedAddress.Append(delivery.ENDERECO + ", " + delivery.NUMERO + ", ");
                if (!string.IsNullOrEmpty(delivery.COMPLEMENTO))
                {
                    sbFormattedAddress.Append(delivery.COMPLEMENTO + ", ");
                }
                sbFormattedAddress.Append(delivery.BAIRRO + " - " + delivery.CIDADE + ", " + delivery.UF + " - Brazil");
                orderDetail.Delivery.DeliveryAddress.FormattedAddress = sbFormattedAddress.ToString();
            }
            else if (orderDetail.Type == OrderTypes.Takeout)
            {
                // A takeout order with no expected pickup time sends DateTime's default value.
                orderDetail.Takeout = new Domain.Models.OpenDelivery.Takeout
                {
                    Mode = TakeoutModes.Default, // IFOOD STANDARD
                    TakeoutDateTime = delivery.RETIRADAPREVISTAEM.GetValueOrDefault().ToUniversalIso8601()
                };
            }
            else if (orderDetail.Type == OrderTypes.Indoor)
            {
                // Indoor mode becomes Tab with SENHA, or Place with NUMERO above 0, following the
                // same priority as DisplayId. Otherwise it stays Default with only the opening
                // time.
                orderDetail.Indoor = new Domain.Models.OpenDelivery.Indoor
                {
                    Mode = IndoorModes.Default, // IFOOD STANDARD
                    IndoorDateTime = pedido.DATAABERTURA.ToUniversalIso8601()
                };

                //IFOOD STANDARD: Enviar o n° da mesa no Tab
                if (pedido.SENHA is not null)
                {
                    orderDetail.Indoor.Mode = IndoorModes.Tab;
                    orderDetail.Indoor.Tab = $"{pedido.SENHA}";

                }
                else if (pedido.NUMERO is not null && pedido.NUMERO > 0)
                {
                    orderDetail.Indoor.Mode = IndoorModes.Place;
                    orderDetail.Indoor.Place = $"{pedido.NUMERO}";
                }
            }

            return orderDetail;
        }

        /// <summary>
        /// Retorna o pedido do Consumer, solicitado pelo DeliveryIntegration, no formato do "OPEN DELIVERY"
        /// </summary>
        /// <param name="providerID">Provider ID do pedido</param>
        /// <param name="originalID">Código original do pedido (Provider)</param>
        /// <returns>Informações do pedido (SUCESSO)</returns>
        /// <exception cref="KeyNotFoundException">Pedido não encontrado (FALHA)</exception>
        public SingleResponse<OrderDetail> GetOrderDetail(short providerID, string originalID)
        {
            // Never throws. Both the not-found case and any conversion error are logged and
            // returned as a failure response carrying the exception and a fixed message.
            SingleResponse<OrderDetail> response;

            try
            {
                // Loads the integration with its includes, which GetOrderInternal needs for
                // LOCALLINK and DELIVERYHUBPROVIDER.
                var order = _orderIntegrationRepositorio.SelectWithIncludesPorOriginalId(providerID, originalID);
                if (order == null)
                {
                    throw new KeyNotFoundException($"ProviderId: {providerID} - OriginalID: {originalID}");
                }

                response = new(GetOrderInternal(order));
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                response = new(ex, "Ocorreu um erro ao selecionar os detalhes do pedido.");
            }

            return response;
        }
        #endregion

        #region DeliveryIntegration -> Pedido
        public IList<Item> OpenDeliveryParaConsumerProdutoPadrao(OrderItem itemOpenDelivery)
        {
            // Converts one standard Open Delivery item into a single local item with its
            // sub-items, reached from MapearItemOpenDelivery for every non-wizard item.
            getItemOpenDelivery = itemOpenDelivery;
            List<OrderItem> listandoItemOpenDelivery = new();
            IList<Item> items = new List<Item>();
            var externalCode = ExternalCodeBuilder.Create(itemOpenDelivery.ExternalCode);

            // Clearing ExternalCode changes the caller's OrderItem. With no code,
            // CriarItemConsumer finds no product, so the item keeps a null LocalId and is recorded
            // as a fault by CriarPedido.
            if (PermitirItemOpenDeliveryAgrupador || (externalCode is not null && externalCode.Tipo == ExternalCodeTipoEnum.ProdutoAgrupador))
            {
                itemOpenDelivery.ExternalCode = null;
            }

            listandoItemOpenDelivery.Add(itemOpenDelivery);

            Item consumerItem = null;
            // The list always holds exactly the one item added above, so this loop runs once.
            foreach (var openDeliveryItem in listandoItemOpenDelivery)
            {
                consumerItem = CriarItemConsumer(openDeliveryItem);

                foreach (var OpenDeliveryOption in openDeliveryItem.Options ?? [])
                {
                    // Rules are tested in order and the first whose condition holds runs: product
                    // (type 1 or 5), complement (type 3), then wizard option. Conditions run here,
                    // outside FuncoesSubitem's try.
                    var funcao = FuncoesSubitem(consumerItem, OpenDeliveryOption)?.Find(a => a.Item1());
                    if (funcao?.Item2 != null)
                    {
                        funcao?.Item2();
                    }
                    else
                    {
                        // Reached when no rule matched or when FuncoesSubitem caught an exception
                        // and returned null. The option becomes a sub-item with a null LocalId.
                        consumerItem.SubItens.Add(CriarSubItemConsumerErroDeIntegracao(OpenDeliveryOption));
                    }
                }
                items.Insert(items.Count, consumerItem);
            }
            // Item counting runs on the unsorted list. The caller gets a new list ordered by name,
            // which MapearItemOpenDelivery casts back to List<Item>.
            _consumerDataService.AdicionarQuantidadeDeItens(items);
            return items.OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Parses the option's external code and loads its non-deleted product detail once, and the
        /// three closures share both. An exception while building returns null, which the caller
        /// treats as "no rule".
        /// </summary>
        private List<(Func<bool> condicao, Action acao)> FuncoesSubitem(Item consumerItem, OrderItemOption OpenDeliveryOption)
        {
            try
            {
                var externalCodeOpenDeliveryOption = ExternalCodeBuilder.Create(OpenDeliveryOption.ExternalCode);
                var optionProduto = _produtoDetalheRepositorio.SelectFirstOrDeFault(pd => pd.CODIGO == externalCodeOpenDeliveryOption.CodigoProdutoDetalhe && pd.DATADELETE == null);

                var listaFuncoes = new List<(Func<bool> condicao, Action acao)>();

                // Types 1 and 5 become combo-item children of the main item.
                listaFuncoes.Add((
               condicao: () => (optionProduto?.PRODUTOS?.CODIGOPRODUTOTIPO == 1 || optionProduto?.PRODUTOS?.CODIGOPRODUTOTIPO == 5),
               acao: () =>
               {
                   CriarSubItemConsumerProduto(consumerItem, OpenDeliveryOption);
               }
                    ));

                // Type 3 becomes a complement, nested under the last resolved combo item when one
                // exists.
                listaFuncoes.Add((
                condicao: () => (optionProduto?.PRODUTOS?.CODIGOPRODUTOTIPO == 3),
                acao: () =>
                {
                    CriarSubItemConsumerComplemento(consumerItem, OpenDeliveryOption);
                }
                    ));

                // Wizard options carry no product row and only change observation text.
                listaFuncoes.Add((
                condicao: () => (externalCodeOpenDeliveryOption.Tipo == ExternalCodeTipoEnum.WizardOpcao),
                acao: () =>
                {
                    CriarSubItemConsumerWizardOpcoes(consumerItem, OpenDeliveryOption, externalCodeOpenDeliveryOption);
                }
                    ));
                return listaFuncoes;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Looks up a product only when the code carries a product detail code. It matches either
        /// that detail code or the product code in CodigoPK, restricted to product types 1, 4 or 5
        /// and not deleted. A product of type 4 makes the item a combo.
        /// </summary>
        private Item CriarItemConsumer(OrderItem OpenDeliveryItem)
        {
            var externalCodeOpenDeliveryItem = ExternalCodeBuilder.Create(OpenDeliveryItem.ExternalCode);
            PRODUTODETALHE produtoDetalhe = null;
            if (externalCodeOpenDeliveryItem?.CodigoProdutoDetalhe.HasValue == true)
            {
                produtoDetalhe = _produtoDetalheRepositorio.SelectFirstOrDeFault(pd => (pd.CODIGO == externalCodeOpenDeliveryItem.CodigoProdutoDetalhe || pd.CODIGOPRODUTO == externalCodeOpenDeliveryItem.CodigoPK) && (pd.PRODUTOS.CODIGOPRODUTOTIPO == 1 || pd.PRODUTOS.CODIGOPRODUTOTIPO == 4 || pd.PRODUTOS.CODIGOPRODUTOTIPO == 5) && !pd.DATADELETE.HasValue);
            }

            // OriginalPrice and TotalPrice are dereferenced with ! and .Value, so either being
            // null throws. ItemPrice is unit price times quantity, for example 10 × 2 = 20.
            // LocalId is null when no product matched.
            Item consumerItem = new()
            {
                ExternalId = OpenDeliveryItem.ExternalCode,
                ItemTypeForConsumer = produtoDetalhe?.PRODUTOS?.CODIGOPRODUTOTIPO == 4 ? ItemTypeForConsumer.ProdutoCombo: ItemTypeForConsumer.Produto,
                Name = OpenDeliveryItem.Name,
                Quantity = OpenDeliveryItem.Quantity,
                UnitPrice = OpenDeliveryItem.OriginalPrice!.Value,
                ItemPrice = (OpenDeliveryItem.OriginalPrice!.Value) * OpenDeliveryItem.Quantity,
                SubItensPrice = (OpenDeliveryItem.OriginalPrice!.Value) - (OpenDeliveryItem.OriginalPrice!.Value) * OpenDeliveryItem.Quantity,
                Observations = OpenDeliveryItem.SpecialInstructions,
                SubItens = new List<Item>(),
                LocalId = produtoDetalhe?.CODIGO,
                TotalPrice = OpenDeliveryItem.TotalPrice!.Value
            };

            return consumerItem;
        }
        /// <summary>
        /// Adds the option as a ComboItem child whose LocalId is the detail code parsed from its
        /// own external code. ItemPrice is unit price times quantity.
        /// </summary>
        private void CriarSubItemConsumerProduto(Item consumerItem, OrderItemOption OpenDeliveryOption)
        {
            var externalCodeOpenDeliveryOption = ExternalCodeBuilder.Create(OpenDeliveryOption.ExternalCode);

            Item subItemConsumer = new()
            {
                ExternalId = OpenDeliveryOption.ExternalCode,
                Name = OpenDeliveryOption.Name,
                Quantity = OpenDeliveryOption.Quantity,
                SubItensPrice = (OpenDeliveryOption.OriginalPrice!.Value) -(OpenDeliveryOption.OriginalPrice!.Value) * OpenDeliveryOption.Quantity,
                ItemPrice = (OpenDeliveryOption.OriginalPrice!.Value) * OpenDeliveryOption.Quantity,
                UnitPrice = OpenDeliveryOption.OriginalPrice!.Value,
                SubItens = new List<Item>(),
                ItemTypeForConsumer = ItemTypeForConsumer.ComboItem,
                LocalId = externalCodeOpenDeliveryOption.CodigoProdutoDetalhe,
            };

            consumerItem.SubItens.Add(subItemConsumer);
        }
        /// <summary>
        /// Builds a complement and attaches it to the most recent resolved combo item, or to the
        /// main item when there is none. Option order therefore decides which product a complement
        /// belongs to.
        /// </summary>
        private void CriarSubItemConsumerComplemento(Item consumerItem, OrderItemOption OpenDeliveryOption)
        {
            var externalCodeOpenDeliveryOption = ExternalCodeBuilder.Create(OpenDeliveryOption.ExternalCode);

            Item complementoConsumer = new()
            {
                ExternalId = OpenDeliveryOption.ExternalCode,
                Name = OpenDeliveryOption.Name,
                Quantity = OpenDeliveryOption.Quantity,
                UnitPrice = OpenDeliveryOption.OriginalPrice!.Value,
                ItemTypeForConsumer = ItemTypeForConsumer.Complemento,
                SubItens = new List<Item>(),
                LocalId = externalCodeOpenDeliveryOption.CodigoProdutoDetalhe
            };

            // LastOrDefault picks the nearest preceding product option, since sub-items are
            // appended in option order.
            Item itemPai = consumerItem.SubItens.LastOrDefault(x => x.LocalId.HasValue && x.ItemTypeForConsumer == ItemTypeForConsumer.ComboItem);
            if (itemPai is not null)
            {
                itemPai.SubItens.Add(complementoConsumer);
            }
            else
            {
                consumerItem.SubItens.Add(complementoConsumer);
            }
        }
        /// <summary>
        /// A wizard option adds no sub-item of its own. It only adds text to an observation.
        /// </summary>
        private void CriarSubItemConsumerWizardOpcoes(Item consumerItem, OrderItemOption OpenDeliveryOption, ExternalCode externalCodeOpenDeliveryOption)
        {
            // A non-numeric parent ExternalId leaves the code at 0, which matches no wizard, so
            // the option name is used.
            int.TryParse(consumerItem.ExternalId, out int codigoProdutoDetalhe);
            // Uses the coupon text of the wizard option with the code's CodigoPK that belongs to a
            // wizard of this product detail. It falls back to the option name when no row is found
            // or the text is null.
            string observacao = _wizardOpcoesRepositorio.Search(o => o.CODIGO == externalCodeOpenDeliveryOption.CodigoPK && o.WIZARDPERGUNTAS.WIZARD.Any(w => w.CODIGOPRODUTODETALHE == codigoProdutoDetalhe))?.OBSERVACAOCUPOM
                ?? OpenDeliveryOption.Name;

            // When a resolved product sub-item exists, the option name is appended to its
            // observation. Otherwise the coupon text, prefixed with the quantity when it is above 1, is
            // put in front of the item's existing observations.
            Item wizardOpcoes = consumerItem.SubItens.LastOrDefault(x => x.LocalId.HasValue && x.ItemTypeForConsumer != ItemTypeForConsumer.Complemento && x.ItemTypeForConsumer != ItemTypeForConsumer.WizardOpcao);
            if (wizardOpcoes is not null)
            {
                // Joined with a comma and no space, for example "A" plus "B" gives "A,B".
                wizardOpcoes.Observations = string.IsNullOrEmpty(wizardOpcoes.Observations) ? OpenDeliveryOption.Name : string.Join(",", wizardOpcoes.Observations, OpenDeliveryOption.Name); //ATUALIZANDO A OBSERVAÇÃO
            }
            else
            {
                if (OpenDeliveryOption.Quantity > 1)
                {
                    // For example, quantity 3 and text "X" give "3x X".
                    observacao = $"{OpenDeliveryOption.Quantity}x {observacao}";
                }

                //agrupa as observações.
                if (consumerItem.Observations is null)
                {
                    consumerItem.Observations = observacao;
                }
                else
                {
                    // The new text goes in front, so existing "A" with new "B" gives "B,A".
                    consumerItem.Observations = string.Join(",", observacao, consumerItem.Observations);
                }
            }
        }

        /// <summary>
        /// Builds a placeholder sub-item with a null LocalId, so CriarPedido records it as a fault
        /// item with the option's code, name and quantity.
        /// </summary>
        private Item CriarSubItemConsumerErroDeIntegracao(OrderItemOption OpenDeliveryOption)
        {
            return new()
            {
                ExternalId = OpenDeliveryOption.ExternalCode,
                Name = OpenDeliveryOption.Name,
                Quantity = OpenDeliveryOption.Quantity,
                UnitPrice = OpenDeliveryOption.OriginalPrice!.Value,
                LocalId = null
            };
        }
        /// <summary>
        /// Collects the positive product detail codes of the item and, through the option overload,
        /// those of its options. A null code fails the &gt; 0 test and is skipped.
        /// </summary>
        private IEnumerable<int> GetAllExternalCodes(OrderItem subItem)
        {
            var externalCodes = new List<int>();

            var codigo = ExternalCodeBuilder.Create(subItem.ExternalCode).CodigoProdutoDetalhe;

            if(codigo > 0)
                externalCodes.Add(codigo.GetValueOrDefault(0));

            if (subItem.Options?.Any() == true)
            {
                foreach (var option in subItem.Options)
                {
                    externalCodes.AddRange(GetAllExternalCodes(option));
                }
            }

            return externalCodes;
        }
        /// <summary>
        /// Options have no nested options here, so this returns at most one code.
        /// </summary>
        private IEnumerable<int> GetAllExternalCodes(OrderItemOption subItem)
        {
            var externalCodes = new List<int>();

            var codigo = ExternalCodeBuilder.Create(subItem.ExternalCode).CodigoProdutoDetalhe;

            if (codigo > 0)
                externalCodes.Add(codigo.GetValueOrDefault(0));

            return externalCodes;
        }

        /// <summary>
        /// Depth-first, pre-order search for the first local item whose ExternalId equals the Open
        /// Delivery item's ExternalCode. The start item is tested before its sub-items.
        /// </summary>
        private Item? FindCorrespondingConsumerItem(Item currentConsumerItem, OrderItem OpenDeliveryItemToFind)
        {
            if (currentConsumerItem.ExternalId == OpenDeliveryItemToFind.ExternalCode)
            {
                return currentConsumerItem;
            }

            foreach (var subItem in currentConsumerItem.SubItens)
            {
                var found = FindCorrespondingConsumerItem(subItem, OpenDeliveryItemToFind);
                if (found != null) return found;
            }

            return null;
        }

        /// <summary>
        /// Items whose code is of wizard type go down the per-size path below. All others go
        /// through OpenDeliveryParaConsumerProdutoPadrao.
        /// </summary>
        public List<Item> MapearItemOpenDelivery(OrderItem itemOpenDelivery)
        {
            List<Item> listaCompleta = new();

            var itemExternalCode = ExternalCodeBuilder.Create(itemOpenDelivery.ExternalCode);
            if (itemExternalCode?.Tipo == ExternalCodeTipoEnum.Wizard) //Wizard Tamanho...
            {
                // The quantity is cast to int, which truncates, so 2.5 becomes 2. One local item
                // is then built per unit in the loop.
                var quantidade = (int)(itemOpenDelivery.Quantity > 0 ? itemOpenDelivery.Quantity : 1);

                // One local item is built per unit of quantity, and each copy carries a quantity of
                // 1 and the unit price. A quantity of zero or less is treated as 1.
                for (int i = 1; i <= quantidade; i++)
                {
                    Item itemConsumer = new()
                    {
                        ExternalId = itemOpenDelivery.ExternalCode,
                        Name = itemOpenDelivery.Name,
                        Quantity = 1,
                        ItemPrice = itemOpenDelivery.OriginalPrice!.Value,
                        Observations = itemOpenDelivery.SpecialInstructions,
                        SubItens = new List<Item>(),
                        TotalPrice = itemOpenDelivery.OriginalPrice!.Value,
                        ImageUrl = "",
                        ItemTypeForIfood = ""
                    };

                    //RETURN: Nenhum ExternalCode foi fornecido
                    if (itemOpenDelivery.ExternalCode is null)
                    {
                        // Returning inside the loop yields a single item whatever the quantity.
                        itemConsumer.LocalId = null;
                        listaCompleta.Add(itemConsumer);
                        return listaCompleta;
                    }

                    // Lista de todos os ExternalCodes nas opções (considerando hierarquia)...
                    var externalsCodesList = itemOpenDelivery.Options?
                        .Where(si => si.OriginalPrice!.Value >= 0) // Filtro de OriginalPrice
                        .SelectMany(si => GetAllExternalCodes(si)) // Pega todos os códigos, incluindo filhos
                        .Distinct() // Remove duplicados globais
                        .ToList();

                    // RETURN: Nenhuma OrderItemOption foi fornecida
                    if (externalsCodesList is null)
                    {
                        // Also returns on the first pass with one item, so an item with no options
                        // is never multiplied.
                        itemConsumer.LocalId = null;
                        listaCompleta.Add(itemConsumer);
                        return listaCompleta;
                    }

                    // Loads in one query all non-deleted product details named by options priced
                    // at 0 or more.
                    List<PRODUTODETALHE> produtoDetalheList = _produtoDetalheRepositorio.SearchAll(pd => externalsCodesList.Contains(pd.CODIGO) && pd.DATADELETE == null)
                                                                                        .ToList();

                    // A size part is type 5 with a size matching the wizard code's CodigoPK. Type
                    // 3 is a complement. Everything else loaded is invalid and later causes the
                    // item to be marked unresolved. These are deferred queries over the loaded
                    // list.
                    var porTamanhoList = produtoDetalheList
                        .Where(p => p.PRODUTOS.CODIGOPRODUTOTIPO == 5 && p.CODIGOPRODUTOTAMANHO == itemExternalCode.CodigoPK);

                    var complementoList = produtoDetalheList
                        .Where(p => p.PRODUTOS.CODIGOPRODUTOTIPO == 3);

                    // Exclusão dos produtos que não são tamanho TCM || complementos
                    var invalidList = produtoDetalheList
                        .Where(p => !porTamanhoList.Contains(p) &&
                                    !complementoList.Contains(p));

                    /************************************
                     * 
                     * Ajuste na conversão do decimal: 
                     * Problemas na DLL (Divisão retornando .pedido!).
                     * 
                     *************************************/

                    var somaQuantidade = itemOpenDelivery.Options?
                        .Where(si => porTamanhoList.Select(t => t.CODIGO).Contains(ExternalCodeBuilder.Create(si.ExternalCode).CodigoProdutoDetalhe ?? 0))
                        .Sum(si => si.Quantity);
                    // Sums the quantities of options that are size parts, truncated to int. For
                    // example, two half flavours of quantity 1 each give 2, which selects the
                    // split branch below.
                    int? quantitte = somaQuantidade.HasValue ? (int)somaQuantidade.Value : null;
                    // Reset so the first part in the split branch can claim the item.
                    itemConsumer.LocalId = null;

                    foreach (var parte in porTamanhoList)
                    {
                        itemConsumer.ItemTypeForConsumer = ItemTypeForConsumer.Wizard;

                        OrderItemOption? si = itemOpenDelivery.Options.FirstOrDefault(si => (ExternalCodeBuilder.Create(si.ExternalCode).CodigoProdutoDetalhe ?? 0) == parte.CODIGO);

                        // With more than one part, the item takes the first part's code with
                        // quantity 0, price 0 and no observation, and every part becomes
                        // fractional sub-items. Otherwise the item itself becomes the single part.
                        if (quantitte is not null && quantitte > 1)
                        {
                            if (itemConsumer.LocalId is null)
                            {
                                itemConsumer.LocalId = parte.CODIGO;
                                itemConsumer.Quantity = 0;
                                itemConsumer.UnitPrice = 0;
                                itemConsumer.Observations = null;
                            }

                            // When an option says quantity 1, the quantities of all options with
                            // the same code are summed instead, so a flavour listed twice with
                            // quantity 1 yields 2 sub-items.
                            int qtdParte = (int)si.Quantity;

                            //Forma antiga - Pedidos antigos aceitam qtd = 1...
                            if (qtdParte == 1)
                            {
                                qtdParte = (int)itemOpenDelivery.Options!.
                                            Where(si => (ExternalCodeBuilder.Create(si.ExternalCode).CodigoProdutoDetalhe ?? 0) == parte.CODIGO)
                                            .Sum(q => q.Quantity);
                            }

                            for (int x = 0; x < qtdParte; x++)
                            {
                                // Each sub-item gets quantity 1/parts rounded to 4 places. For
                                // example, with 2 parts, a price of 10 and quantity 1 give
                                // quantity 0.5, unit price (10/1)×2 = 20, and Addition 10 − 20 =
                                // −10.
                                itemConsumer.SubItens.Add(new()
                                {
                                    ExternalId = si.ExternalCode,
                                    Name = si.Name,
                                    Quantity = (1M / quantitte!.Value).ToDecimalRound(4).GetValueOrDefault(),
                                    UnitPrice = ((si.OriginalPrice!.Value / si.Quantity) * quantitte!.Value).ToDecimalRound(2).GetValueOrDefault(),
                                    Addition = (si.OriginalPrice!.Value - ((si.OriginalPrice!.Value / si.Quantity) * quantitte!.Value)).ToDecimalRound(2).GetValueOrDefault(),
                                    LocalId = parte.CODIGO,
                                    ItemTypeForConsumer = ItemTypeForConsumer.Wizard,
                                    SubItens = new List<Item>(), // Lista vazia para sub-itens
                                    ItemTypeForIfood = ""
                                });
                            }
                        }
                        else
                        {
                            // Only one part, so the item carries that option's name, quantity and
                            // price directly.
                            itemConsumer.LocalId = parte.CODIGO;
                            itemConsumer.Name = si.Name;
                            itemConsumer.Quantity = si.Quantity;
                            itemConsumer.UnitPrice = si.OriginalPrice!.Value;
                            itemConsumer.ItemTypeForConsumer = ItemTypeForConsumer.Wizard;
                            itemConsumer.ItemTypeForIfood = "";
                        }
                    }

                    // Normalizes a null or empty observation to "".
                    if (string.IsNullOrEmpty(itemConsumer.Observations))
                    {
                        itemConsumer.Observations = "";
                    }

                    //Complementos...
                    foreach (var complemento in complementoList)
                    {
                        // Finds the first option whose detail code equals the complement,
                        // searching only the item's direct options.
                        var complementoOption = FindComplementoInHierarchy(itemOpenDelivery.Options, complemento.CODIGO);
                        if (complementoOption != null)
                        {
                            // Maps the complement's Open Delivery parent to the local item with
                            // the same external id, and the complement is attached there.
                            var tamanhoParent = FindParentInConsumerHierarchy(itemConsumer, itemOpenDelivery, complementoOption);
                            var itemAdicionar = new Item
                            {
                                ExternalId = complementoOption.ExternalCode,
                                Name = complementoOption.Name,
                                Quantity = complementoOption.Quantity,
                                UnitPrice = complementoOption.OriginalPrice!.Value,
                                LocalId = complemento.CODIGO,
                                ItemTypeForConsumer = ItemTypeForConsumer.Complemento,
                                SubItens = new List<Item>()
                            };

                            if (tamanhoParent != null)
                            {
                                tamanhoParent.SubItens.Add(itemAdicionar);
                            }
                            else
                            {
                                itemConsumer.SubItens.Add(itemAdicionar);
                                // Processing continues after logging. The complement stays as a
                                // direct child of the item.
                                _logger?.WriteError($"Complemento {complemento.CODIGO} adicionado como item geral. " +
                                    $"Pai não encontrado (99 Food ExternalCode: {complementoOption.ExternalCode})");
                            }
                        }
                    }

                    //Itens que não fazem parte do formato wizard:
                    var optionsParaItensNotWizard = itemOpenDelivery.Options?
                        .Where(opt => !itemConsumer.SubItens
                            .Any(si => si.LocalId == opt.ExternalCode.ToInt32OrNull()) &&
                          (!produtoDetalheList
                            .Any(pd => pd.CODIGO == opt.ExternalCode.ToInt32OrNull()) ||
                          invalidList
                            .Any(pd => pd.CODIGO == opt.ExternalCode.ToInt32OrNull())))
                        .ToList();

                    //Itens que não fazem parte do formato wizard
                    foreach (var option in optionsParaItensNotWizard)
                    {
                        // Each option that is neither already a sub-item nor a valid size or
                        // complement is added with a null LocalId.
                        itemConsumer.SubItens.Add(new()
                        {
                            ExternalId = option.ExternalCode,
                            Name = option.Name,
                            Quantity = option.Quantity,
                            UnitPrice = option.OriginalPrice!.Value,
                            LocalId = null,
                            Observations = option.SpecialInstructions,
                            SubItens = new List<Item>(),
                            ItemTypeForIfood = ""
                        });

                        // One such option makes the whole item and all its sub-items unresolved,
                        // so CriarPedido records them all as faults.
                        itemConsumer.LocalId = null;

                        //Limpar o código de todos os sub-itens
                        itemConsumer.SubItens.ForEach(sub => sub.LocalId = null);
                    }

                    // Added once per unit of the outer quantity loop.
                    listaCompleta.Add(itemConsumer);

                    /*********************************
                     * Aqui chega ao resultado final:
                     * ========================================================================================
                     * Pizza                                                                               20
                     *  ├ Meia Calabresa                                                                    1 x 10,00
                     *  │   ├ Borda recheada - cheddar                                                        1 x 2,00
                     *  │   ├ Queijos extras - mussarela + cheddar                                           1 x 3,00
                     *  │   └ Recheios - bacon                                                               1 x 4,00
                     *  ├ Calabresa                                                                         1 x 0,00
                     *  ├ Borda recheada - cheddar                                                          1 x 0,00
                     *  └ Queijos extras - mussarela + cheddar                                              1 x 0,00
                     **********************************/

                }
            }
            else
            {
                // The cast holds because the standard path returns a List<Item> built by ToList.
                listaCompleta = (List<Item>)OpenDeliveryParaConsumerProdutoPadrao(itemOpenDelivery);
            }

            return listaCompleta;
        }

        /// <summary>
        /// Builds and inserts an OrderIntegration for an already converted order and returns its
        /// id. Any exception is logged and rethrown.
        /// </summary>
        public int? CriarPedido(OrderDetail pedidoOpenDelivery, PedidoModel pedidoConsumer, CriarPedidoParam param)
        {
            try
            {
                //**********************************************************
                //************************** Pedido ************************
                //**********************************************************

                OrderIntegration pedidoIntegracao = new()
                {
                    ORIGINALID = pedidoOpenDelivery.Id.ToString(),
                    PROVIDERORIGIN = param.ProviderID,
                    INTEGRATIONEVENTID = param.EventID,
                    STATUSORDER = StatusOrderIntegration.NotUsed,
                    ISINTEGRATED = false,
                    ISIMPORTED = false,
                    INSERTEDAT = DateTime.Now,
                    ISSHIPPABLE = !string.Equals(pedidoOpenDelivery.Delivery?.DeliveredBy, "MARKETPLACE", StringComparison.OrdinalIgnoreCase)
                };

                // Merchant is dereferenced without a check, so the OrderDetail must carry one.
                if (!string.IsNullOrEmpty(pedidoOpenDelivery.Merchant.Id))
                {
                    pedidoIntegracao.MERCHANTID = pedidoOpenDelivery.Merchant.Id;
                }

                if (!string.IsNullOrEmpty(pedidoOpenDelivery.DisplayId))
                {
                    pedidoIntegracao.DISPLAYID = pedidoOpenDelivery.DisplayId;
                }

                // Faults are checked only for items and their direct sub-items. Deeper sub-items,
                // such as complements under a size part, are not inspected.
                foreach (var itemConsumer in pedidoConsumer.Items)
                {
                    if (itemConsumer.LocalId == null ) //Item de integração não encontrado (LocalId == null)
                    {
                        pedidoIntegracao.FAULTITEMS.Add(new()
                        {
                            ORDERINTEGRATIONID = pedidoIntegracao.ID,
                            INTEGRATIONITEMID = itemConsumer.ExternalId ?? "",
                            INTEGRATIONTOPITEMID = "",
                            LOCALREFERENCEID = itemConsumer.LocalId?.ToString(),
                            NAME = itemConsumer.Name,
                            QUANTITY = itemConsumer.Quantity,
                            PRICE = itemConsumer.ItemPrice,
                            FAULTDETAILS = itemConsumer.Observations,
                            REVIEWED = false,
                            INSERTEDAT = DateTime.Now
                        });
                    }

                    foreach (var itemConsumerSubItem in itemConsumer.SubItens)
                    {
                        if (itemConsumerSubItem.LocalId == null) //SubItem de integração não encontrado (LocalId == null)
                        {
                            // The top item id is the parent's external id only when the parent
                            // itself was resolved. When the parent is also a fault, it is empty.
                            pedidoIntegracao.FAULTITEMS.Add(new()
                            {
                                ORDERINTEGRATIONID = pedidoIntegracao.ID,
                                INTEGRATIONITEMID = itemConsumerSubItem.ExternalId ?? "",
                                INTEGRATIONTOPITEMID = itemConsumer.LocalId == null ? "" : itemConsumer.ExternalId,
                                LOCALREFERENCEID = itemConsumerSubItem.LocalId?.ToString(),
                                NAME = itemConsumerSubItem.Name,
                                QUANTITY = itemConsumerSubItem.Quantity,
                                PRICE = itemConsumerSubItem.ItemPrice,
                                FAULTDETAILS = itemConsumerSubItem.Observations,
                                REVIEWED = false,
                                INSERTEDAT = DateTime.Now
                            });
                        }
                    }
                }

                // Any single fault marks the whole order as having item issues.
                pedidoIntegracao.STATUSITEMS = (pedidoIntegracao.FAULTITEMS.Count > 0 ? StatusItemsOrderIntegration.Issues : StatusItemsOrderIntegration.Ok);

                //**********************************************************
                //********************** Eventos do Pedido *****************
                //**********************************************************
                pedidoIntegracao.EVENTS.Add(new OrderIntegrationEvents
                {
                    ORDERINTEGRATIONID = pedidoIntegracao.ID,
                    ORDEREVENTID = param.EventID,
                    STATUSORDER = StatusOrderIntegration.NotUsed,
                    DETAILS = "",
                    INSERTEDAT = DateTime.Now
                });

                //**********************************************************
                //*************************** Jsons ************************
                //**********************************************************
                pedidoIntegracao.JSON = new OrderIntegrationJson()
                {
                    ORDERINTEGRATIONID = pedidoIntegracao.ID,
                    ORIGINALJSON = pedidoOpenDelivery.SerializeToString(false),
                    PROCESSEDJSON = pedidoConsumer.SerializeToString(false),
                    INSERTEDAT = DateTime.Now
                };

                // The faults, event and JSON travel inside the OrderIntegration object, so one
                // Insert call writes them together with it.
                _orderIntegrationRepositorio.Insert(pedidoIntegracao);

                // The id is read after Insert.
                return pedidoIntegracao.ID;
            }
            catch (Exception ex)
            {
                _logger?.WriteException(ex);
                // Rethrown after logging, so callers see the original failure.
                throw;
            }
        }

        /// <summary>
        /// Maps an OrderDetail to the local PedidoModel. Any exception is logged with the full
        /// original JSON and rethrown.
        /// </summary>
        public PedidoModel ConverterPedidoOpenDeliveryEmPedidoConsumer(OrderOriginProvider provider, OrderDetail orderDetails)
        {
            try
            {
                PedidoModel pedidoConsumer = new()
                {
                    Origin = (int)provider, //DELIVERYOHUB
                    ExternalId = orderDetails.Id,
                    DisplayId = orderDetails.DisplayId,
                    CreatedAt = orderDetails.CreatedAt.ToDateTime(),
                    ImportedAt = DateTime.Now,
                    PreparationStartDateTime = orderDetails.PreparationStartDateTime.ToDateTimeOrNull(),
                    ExtraInfo = "",       //PREENCHIDO POR FORA
                    CustomerObservations = "", //PREENCHIDO POR FORA
                };

                //EXCLUSIVO PARA TRATAMENTO DO ENDEREÇO NO CASO DO AIRBORNE
                string pedidoConsumerDeliveryAddress_Rua = "";
                // The street and number kept here are reused for the second customer lookup below.
                string pedidoConsumerDeliveryAddress_Numero = "";

                // A takeout or indoor order has no Delivery, so the customer is looked up without
                // an address and the order keeps its own type, with no delivery details.
                int? pedidoConsumerCustomerLocalId = orderDetails.Customer == null ? null : _consumerDataService.PesquisaCliente((int)provider, orderDetails.Customer!.Id, customer__documentNumber__globalConfigurations: default, orderDetails.Customer.Name, orderDetails.Delivery?.DeliveryAddress.Street, orderDetails.Delivery?.DeliveryAddress.Number);
                // Called even when the customer id is null, and with null street and number for
                // non-delivery orders.
                int? customerAddressID = _consumerDataService.PesquisaClienteEndereco(pedidoConsumerCustomerLocalId, customerAddress__neighborhood__globalConfigurations: "",
                    orderDetails.Delivery?.DeliveryAddress.Street, orderDetails.Delivery?.DeliveryAddress.Number, "");

                //TRATAMENTO PARA INTEGRAÇÃO DO TIPO AIRBORNE...
                pedidoConsumerDeliveryAddress_Rua = orderDetails.Delivery?.DeliveryAddress.Street;
                pedidoConsumerDeliveryAddress_Numero = orderDetails.Delivery?.DeliveryAddress.Number;

                // Anything other than Takeout or Indoor, including an unknown type, becomes a
                // local delivery order.
                pedidoConsumer.OrderType = orderDetails.Type == OrderTypes.Takeout ? OrderType.TAKEOUT : orderDetails.Type == OrderTypes.Indoor ? OrderType.INDOOR : OrderType.Delivery;
                pedidoConsumer.Takeout = orderDetails.Takeout == null ? null : new() { Mode = orderDetails.Takeout.Mode, TakeoutDateTime = orderDetails.Takeout.TakeoutDateTime.ToDateTimeOrNull() };
                // Only Place is copied into Table. A Tab value is not carried over.
                pedidoConsumer.Indoor = orderDetails.Indoor == null ? null : new() { Mode = orderDetails.Indoor.Mode, Table = orderDetails.Indoor.Place, DeliveryDateTime = orderDetails.Indoor.IndoorDateTime.ToDateTimeOrNull() };

                // Built only when Delivery exists. MARKETPLACE or MERCHANT as DeliveredBy both map
                // to "Merchant", and any other value, including null, maps to the fixed
                // alternative string. Coordinates are converted from float to decimal.
                pedidoConsumer.DeliveryDetails = orderDetails.Delivery == null ? null : new()
                {
                    Mode = orderDetails.Type,
                    Description = "", //PREENCHIDO POR FORA
                    DeliveryDateTime = orderDetails == null ? null : orderDetails.Delivery!.EstimatedDeliveryDateTime.ToDateTimeOrNull(),
                    PickupCode = "", //PREENCHIDO POR FORA
                    DeliveredBy = orderDetails.Delivery?.DeliveredBy == "MARKETPLACE" || orderDetails.Delivery?.DeliveredBy == "MERCHANT" ? "Merchant" : "Keeta",
                    DeliveryAddress = new DeliveryAddress()
                    {
                        CustomerAddressAlreadyExists = customerAddressID.HasValue,
                        CustomerAddressId = customerAddressID,
                        Reference = orderDetails.Delivery.DeliveryAddress.Reference,
                        Country = orderDetails.Delivery.DeliveryAddress.Country,
                        StreetName = orderDetails.Delivery.DeliveryAddress.Street,
                        StreetNumber = orderDetails.Delivery.DeliveryAddress.Number,
                        City = orderDetails.Delivery.DeliveryAddress.City,
                        PostalCode = orderDetails.Delivery.DeliveryAddress.PostalCode,
                        Coordinates = new()
                        {
                            Latitude = (decimal)orderDetails.Delivery.DeliveryAddress.Coordinates.Latitude,
                            Longitude = (decimal)orderDetails.Delivery.DeliveryAddress.Coordinates.Longitude,
                        },
                        Neighborhood = orderDetails.Delivery.DeliveryAddress.District,
                        State = orderDetails.Delivery.DeliveryAddress.State,
                        Complement = orderDetails.Delivery.DeliveryAddress.Complement
                    },
                    Observations = "" //PREENCHIDO POR FORA
                };

                // Scheduled orders are not mapped, and Schedule is always null.
                pedidoConsumer.Schedule = null;

                // Merchant must be present, since its Id and Name are read without a check.
                pedidoConsumer.Merchant = new()
                {
                    Id = orderDetails.Merchant.Id,
                    Name = orderDetails.Merchant.Name,
                };

                //CUSTOMER
                if (orderDetails.Customer != null)
                {
                    // Customer lookup runs a second time with an empty document. Street and number
                    // are null for takeout and indoor orders.
                    pedidoConsumer.Customer = new()
                    {
                        ExternalId = orderDetails.Customer.Id,
                        LocalId = _consumerDataService.PesquisaCliente((int)provider, orderDetails.Customer!.Id, customer__documentNumber__globalConfigurations: "", orderDetails.Customer.Name, pedidoConsumerDeliveryAddress_Rua, pedidoConsumerDeliveryAddress_Numero),
                        Phone = orderDetails.Customer.Phone?.Number,
                        Localizer = "",
                        DocumentType = "CPF",
                        DocumentNumber = "",
                        Name = orderDetails.Customer.Name,
                        OrdersCountOnMerchant = null,
                        Segmentation = ""
                    };
                }

                pedidoConsumer.Payments = new()
                {
                    Methods = new()
                };

                // Pending and Prepaid are copied as given and not recomputed from the methods.
                pedidoConsumer.Payments.Pending = orderDetails.Payments.Pending;
                pedidoConsumer.Payments.Prepaid = orderDetails.Payments.Prepaid;

                foreach (var method in orderDetails.Payments.Methods)
                {
                    // A method counts as prepaid when its type is "ONLINE" or the prepaid type,
                    // ignoring case. Prepaid methods are stored with type "ONLINE", and the local
                    // method id is resolved from method, brand, prepaid flag and provider.
                    bool isPrepaid = string.Equals(method.Type, "ONLINE", StringComparison.OrdinalIgnoreCase) || string.Equals(method.Type, PaymentTypes.Prepaid, StringComparison.OrdinalIgnoreCase); ;

                    Method consumerMethod = new()
                    {
                        Description = method.Method,
                        Prepaid = isPrepaid,
                        Currency = "",
                        Type = isPrepaid ? "ONLINE" : method.Type,
                        Value = method.Value,
                        Cash = new()
                        {
                            ChangeFor = method.ChangeFor
                        },
                        Card = new()
                        {
                            Brand = method.Brand
                        }
                    };

                    consumerMethod.LocalId = _consumerDataService.PesquisaMetodoPagamento(method.Method, method.Brand, isPrepaid, provider);

                    pedidoConsumer.Payments.Methods.Add(consumerMethod);
                }

                // Items are expanded one by one, and a wizard item may add several local items.
                pedidoConsumer.Items = new();

                // DESESTRUTURANDO O ITEM DO OPEN DELIVERY
                foreach (var orderItem in orderDetails.Items)
                {
                    List<Item> listaItem = MapearItemOpenDelivery(orderItem);
                    pedidoConsumer.Items.AddRange(listaItem);
                }

                //Benefits...
                pedidoConsumer.Benefits = new();

                // A null discount list is skipped and leaves Benefits empty.
                if (orderDetails.Discounts != null)
                {
                    //Iterando cada desconto
                    foreach (var discount in orderDetails.Discounts)
                    {
                        var benefit = new Benefit()
                        {
                            TargetId = "",
                            Target = "",
                            SponsorshipValues = new(),
                            Value = discount.Amount!.Value
                        };

                        // SponsorshipValues is iterated without a null check, so each discount
                        // must carry a list.
                        foreach (var sponsor in discount.SponsorshipValues)
                        {
                            benefit.SponsorshipValues.Add(new()
                            {
                                Name = sponsor.Name,
                                Value = sponsor.Amount!.Value
                            });
                        }

                        pedidoConsumer.Benefits.Add(benefit);
                    }
                }

                // Discount maps to Benefits and OtherFees to DeliveryFee, with AdditionalFees
                // fixed at 0. All four totals are read with .Value and must be present.
                pedidoConsumer.Total = new() {
                    Benefits = orderDetails.Total.Discount!.Value,
                    DeliveryFee = orderDetails.Total.OtherFees!.Value,
                    OrderAmount = orderDetails.Total.OrderAmount!.Value,
                    SubTotal = orderDetails.Total.ItemsPrice!.Value,
                    AdditionalFees = 0
                };

                return pedidoConsumer;
            }
            catch (Exception ex)
            {
                // Logs the serialized OrderDetail with the error, then rethrows.
                _logger?.WriteError(ex, $"Json original: {orderDetails.SerializeToString(false)}");
                throw;
            }
        }

        /// <summary>
        /// Scans only the options passed in, with no recursion, and returns the first whose parsed
        /// detail code equals the given code, or null.
        /// </summary>
        private OrderItemOption? FindComplementoInHierarchy(IEnumerable<OrderItemOption> subItems, int complementoCodigo)
        {
            foreach (var subItem in subItems)
            {
                var codigo = ExternalCodeBuilder.Create(subItem.ExternalCode).CodigoProdutoDetalhe;
                if (codigo == complementoCodigo)
                {
                    return subItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the Open Delivery parent of the option, then the local item with that parent's
        /// external id. It returns null if either step fails.
        /// </summary>
        private Item? FindParentInConsumerHierarchy(Item itemConsumer, OrderItem rootOpenDeliveryItem, OrderItemOption targetSubItem)
        {
            var parent = FindParentInOpenDeliveryHierarchy(rootOpenDeliveryItem, targetSubItem);
            if (parent == null) return null;
            var consumerItem = FindCorrespondingConsumerItem(itemConsumer, parent);
            return consumerItem;
        }
        /// <summary>
        /// Only checks the given item's direct options by external code, returning that item on a
        /// match and null otherwise.
        /// </summary>
        private OrderItem? FindParentInOpenDeliveryHierarchy(OrderItem currentOpenDeliveryItem, OrderItemOption targetSubItem)
        {
            if (currentOpenDeliveryItem.Options?.Any(si => si.ExternalCode == targetSubItem.ExternalCode) == true)
            {
                return currentOpenDeliveryItem;
            }
            return null;
        }
        /// <summary>
        /// Same depth-first, pre-order external id search as the OrderItem overload, matched
        /// against an option's ExternalCode.
        /// </summary>
        private Item? FindCorrespondingConsumerItem(Item currentConsumerItem, OrderItemOption OpenDeliveryItemToFind)
        {
            if (currentConsumerItem.ExternalId == OpenDeliveryItemToFind.ExternalCode)
            {
                return currentConsumerItem;
            }

            foreach (var subItem in currentConsumerItem.SubItens)
            {
                var found = FindCorrespondingConsumerItem(subItem, OpenDeliveryItemToFind);
                if (found != null) return found;
            }

            return null;
        }
        #endregion
    }
}
