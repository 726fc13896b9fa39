/*
 * Builds the printed account receipt for an order as a series of text lines, handed to the base
 * class's adding methods. MontarCupom first refuses an order that still has calculation pending
 * from mobile. It then gets a summary from the resumo service, stores it in the resumo field and
 * validates it. It then emits the sections in a fixed order: establishment header, notices,
 * customer or delivery block, order identification, items, totals, payments, current account,
 * table data, attendant, campaign, footer, password and delivery-app QR code. AdicionarItens and
 * AdicionarItem read the resumo field, so they only work after MontarCupom has stored the summary.
 * Settings decide which value columns and indentation are printed.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Impressao.Itens;
using Consumer.Impressao.Services.Utils;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Consumer.Common.Idiomas.Extensions;
using Consumer.Resources;
using Consumer.Resources.App.Forms;

namespace Consumer.Impressao.Services
{
    /// <summary>
    /// Receipt builder for an order's account: one call to MontarCupom fills the lines of this
    /// instance from a single account summary.
    /// </summary>
    public class CupomContaV2 : CupomBaseV2
    {
        /// <summary>
        /// Summary loaded by MontarCupom. Every later step of the build reads from it, including
        /// the item helpers through CriarParametroFormatacao, so it must be set before those run.
        /// </summary>
        ResumoContaInfo resumo;

        #region Construtores

        public CupomContaV2(IServiceFactory factory, CupomSettings settings)
            : base(factory, settings) { }

        #endregion

        /// <summary>
        /// Builds the item formatting options from Settings.ResumirTotal and the flags of the
        /// current resumo. The param argument is not read. Called once per item, and AdicionarItem
        /// then sets Margem on the returned object.
        /// </summary>
        Utils.FormatacaoItemParam CriarParametroFormatacao(ResumoContaParam param) => new Utils.FormatacaoItemParam()
        {
            ResumirTotal = Settings.ResumirTotal,
            ExibeObservacoes = this.resumo.ExibeObservacoes,
            ExibeComplementos = this.resumo.ExibeComplementos
        };

        /// <summary>
        /// Fills the receipt for order codPedido in one pass: checks, loads and validates the
        /// summary, then appends every section in print order. The order of AddItem calls is the
        /// order of lines on paper, so moving a block moves it on the receipt.
        /// </summary>
        public void MontarCupom(int codPedido, ResumoContaParam param)
        {
            // Both services come from the injected factory and are used only within this call.
            var vendaService = factory.CriarVendaHubService();
            var resumoService = factory.CriarResumoCupomService();

            // Model is true when the order still has calculation pending; ThrowWhenFalse is called
            // on the response before Model is read.
            var responseStatus = vendaService.VerificarCalculoPendente(codPedido);

            responseStatus.ThrowWhenFalse();

            // A pending calculation stops the build with a RuleValidationException before any
            // summary is created or any line is added.
            if (responseStatus.Model == true)
            {
                throw new RuleValidationException("O pedido possui pendências de cálculo pelo Mobile.");
            }

            //Criar Resumo
            var response = resumoService.CriarResumoConta(codPedido, param);

            // The response is checked before its Model is kept, so resumo is only assigned from a
            // response that passed ThrowWhenFalse.
            response.ThrowWhenFalse();

            // Stored in the field rather than a local so that AdicionarItem and
            // CriarParametroFormatacao can read the same summary later in this build.
            this.resumo = response.Model;

            // Validation runs before any line is added, so a summary that fails it leaves the
            // receipt with no lines from this call.
            resumoService.ValidarResumoConta(this.resumo)
                .ThrowWhenFalse();

            //Logo
            AddLogo();

            //Informações da Empresa
            AddItem(this.resumo.Estabelecimento.Nome, StringAlignment.Center, EstilosFonte.Negrito);

            // The address line is printed only when the establishment allows it. Example:
            // Logradouro "Rua A" and Numero "10" give "Rua A, 10"; an empty Numero leaves just
            // "Rua A".
            if (this.resumo.Estabelecimento.ExibeEndereco)
            {
                var endereco = this.resumo.Estabelecimento.Endereco.Logradouro;
                if (!string.IsNullOrEmpty(this.resumo.Estabelecimento.Endereco.Numero))
                {
                    endereco += ", " + this.resumo.Estabelecimento.Endereco.Numero;
                }

                this.AddItem(endereco, center);
            }

            // The phone line is printed unconditionally, even when the phone is empty.
            this.AddItem(this.resumo.Estabelecimento.Telefone, center);

            // Joins the CNPJ and IE on one centered line, each part only when it is non-empty. If
            // only the IE is present, the line starts with a space; if both are empty, an empty
            // centered line is still added.
            if (resumo.Estabelecimento.ExibeCnpj)
            {
                var cnpjIe = "";
                if (!string.IsNullOrEmpty(this.resumo.Estabelecimento.Cnpj))
                {
                    cnpjIe = FormatoRes.CnpjSigla + ": " + this.resumo.Estabelecimento.Cnpj;
                }

                if (!string.IsNullOrEmpty(this.resumo.Estabelecimento.Ie))
                {
                    cnpjIe += " " + CupomContaRes.IE + ": " + this.resumo.Estabelecimento.Ie;
                }

                this.AddItem(cnpjIe, center);
            }

            AddLinhaPontilhada();

            //Cabeçalho
            this.AddItem($"{CupomContaRes.ImpressoEm} {this.resumo.CriadaEm}", center);

            // MensagemCupom1 is split by QuebrarLinhas and each piece is centered on its own line.
            foreach (var linha in resumo.MensagemCupom1.QuebrarLinhas())
                this.AddItem(linha, center);

            // Each optional notice below adds its text followed by or preceded by a blank line, so
            // the spacing changes with which flags are set.
            if (this.resumo.ExibeMensagemNaoDocFiscal)
            {
                this.AddItem("");
                this.AddItem(this.resumo.MensagemNaoDocFiscal, center);
            }
            
            AddItem("");

            if (this.resumo.ExibeNaoValidoComoRecibo)
            {
                this.AddItem(this.resumo.MensagemNaoValido1, center);
                this.AddItem(this.resumo.MensagemNaoValido2, center);
                this.AddItem("");
            }

            if (this.resumo.ExibeNaoComprovaPagamento)
            {
                this.AddItem(this.resumo.MensagemNaoComprovaPgto, center);
                this.AddItem("");
            }

            // The first-order banner needs a customer code. The pedido service reports whether
            // this is the customer's first order, and when it is, the banner is framed by two
            // dotted lines.
            if (resumo.Pedido?.CodigoCliente != null)
            {
                var pedidoService = factory.CriarPedidoService();

                var primeiroPedido = pedidoService.VerificarPrimeiroPedido(resumo.Pedido.CodigoCliente.Value);

                if (primeiroPedido.Model)
                {
                    AddLinhaPontilhada();
                    this.AddItem(FormatadorCupomMeldaNiaRes.PrimeiroPedido, center);
                    AddLinhaPontilhada();
                    AddItem("");
                }
            }

            // Entregas
            if (resumo.Delivery != null)
            {
                // The delivery name is shown alone when it matches the order's customer name,
                // ignoring case. Otherwise both appear, as "DeliveryName (OrderName)".
                string info = resumo.Delivery.NomeCliente ?? string.Empty;

                if (string.Compare(resumo.Delivery.NomeCliente, resumo.Pedido.NomeCliente, true) != 0)
                {
                    info = $"{resumo.Delivery.NomeCliente} ({resumo.Pedido.NomeCliente})";
                }

                this.AddItem(info, EstilosFonte.Negrito);

                // CPF/CNPJ follows the customer name only when ExibeCpfCliente is set; the same
                // rule applies in the non-delivery branch.
                if(resumo.Pedido.ExibeCpfCliente)
                {
                    this.AddItem(CupomContaRes.CpfCnpj + ":" + resumo.Pedido.CpfCnpj);
                }

                // Phones are joined on one line: the main phone, then " / " and the mobile phone
                // when the mobile has more than one character. With no main phone but a mobile,
                // the line starts with " / ".
                info = "";
                if (!string.IsNullOrEmpty(resumo.Delivery.FonePrincipal))
                {
                    info = resumo.Delivery.FonePrincipal;
                }

                if (!string.IsNullOrEmpty(resumo.Delivery.FoneCelular) && (resumo.Delivery.FoneCelular.Length > 1))
                {
                    info += " / " + resumo.Delivery.FoneCelular;
                }

                this.AddItem(info);

                // The delivery type description is printed bold after a line break and in
                // parentheses, for every delivery type.
                if (resumo.Delivery.TipoEntregaDescricao != null)
                {
                    this.AddItem($"\r\n({resumo.Delivery.TipoEntregaDescricao})", EstilosFonte.Negrito);
                }

                // The street and city lines only apply to DELIVERY. Street, number and complement
                // form one line that is skipped if all are empty. The neighbourhood is prefixed to
                // the city only when it has more than two characters, so "Centro" with city "X"
                // gives "Centro, X".
                if (resumo.Delivery.TipoEntregaEnum == EntregaTipos.DELIVERY)
                {
                    info = "";
                    if (!string.IsNullOrEmpty(resumo.Delivery.Endereco.Logradouro))
                    {
                        info = resumo.Delivery.Endereco.Logradouro;
                    }
                    if (!string.IsNullOrEmpty(resumo.Delivery.Endereco.Numero))
                    {
                        info += ", " + resumo.Delivery.Endereco.Numero;
                    }
                    if (!string.IsNullOrEmpty(resumo.Delivery.Endereco.Complemento))
                    {
                        info += " " + resumo.Delivery.Endereco.Complemento;
                    }
                    if (info != "")
                    {
                        this.AddItem(info);
                    }

                    info = "";
                    if (!string.IsNullOrEmpty(resumo.Delivery.Endereco.Bairro) && resumo.Delivery.Endereco.Bairro.Length > 2)
                    {
                        info = resumo.Delivery.Endereco.Bairro + ", ";
                    }

                    info += resumo.Delivery.Endereco.Cidade;
                    this.AddItem(info);
                }

                // Reference and observation are printed for every delivery type, not only
                // DELIVERY. The observation needs more than one character and is preceded by a
                // line break.
                if (!string.IsNullOrEmpty(resumo.Delivery.Endereco.Referencia) && resumo.Delivery.Endereco.Referencia.Length > 0)
                {
                    this.AddItem(resumo.Delivery.Endereco.Referencia);
                }

                if (!string.IsNullOrEmpty(resumo.Delivery.Observacao) && resumo.Delivery.Observacao.Length > 1)
                {
                    this.AddItem("\r\n" + resumo.Delivery.Observacao);
                }

                // The scheduled time uses the general short date/time pattern "g" of the current
                // culture, wrapped in "##" markers.
                if (resumo.Delivery.EntregaPrevistaEm != null)
                {
                    this.AddItem(string.Format("\r\n## {0}: {1:g} ##", CupomContaRes.AgendadoPara, resumo.Delivery.EntregaPrevistaEm.Value));
                }

                // Builds the grouping line from the courier name and the group data. Example: code
                // 7, sequence 2 and quantity 3 give "#7 (2/3)". When both parts exist they go
                // through the CupomContaRes.Grupo format string, a courier alone is printed as is,
                // and a group alone goes through GrupoEntrega. With neither, nothing is printed.
                string strGrupoEntrega = null;
                if (!string.IsNullOrEmpty(resumo.Delivery.NomeEntregador))
                {
                    strGrupoEntrega = string.Format("{0}: {1}", CupomContaRes.Entregador, resumo.Delivery.NomeEntregador);
                }

                string strGrupoInfo = null;
                if (resumo.Delivery.InfoGrupoCodigo != null)
                {
                    strGrupoInfo = string.Format("#{0}", resumo.Delivery.InfoGrupoCodigo);
                    if (resumo.Delivery.InfoGrupoSequencia != null)
                    {
                        strGrupoInfo += string.Format(" ({0}/{1})", resumo.Delivery.InfoGrupoSequencia, resumo.Delivery.InfoGrupoQuantidade);
                    }
                }

                string strGrupo = null;

                if (strGrupoEntrega != null && strGrupoInfo != null)
                {
                    strGrupo = string.Format(CupomContaRes.Grupo, strGrupoEntrega, strGrupoInfo);
                }
                else if (strGrupoEntrega != null)
                {
                    strGrupo = strGrupoEntrega;
                }
                else if (strGrupoInfo != null)
                {
                    strGrupo = string.Format(CupomContaRes.GrupoEntrega, strGrupoInfo);
                }

                if (strGrupo != null)
                {
                    this.AddItem("\r\n" + strGrupo);
                }
            }
            else
            {
                // Without delivery data, names are trimmed before comparing. The customer name
                // takes precedence, with CPF and phone under it. The order name is added only when
                // it differs from the customer name, ignoring case, and it is printed alone when
                // there is no customer name.
                var nomePedido = resumo.Pedido.NomePedido?.Trim();
                var nomeCliente = resumo.Pedido.NomeCliente?.Trim();
                if (!string.IsNullOrEmpty(nomeCliente))
                {
                    this.AddItem(nomeCliente);

                    if(resumo.Pedido.ExibeCpfCliente)
                    {
                        this.AddItem(CupomContaRes.CpfCnpj + ":" + resumo.Pedido.CpfCnpj);
                    }

                    if (!string.IsNullOrEmpty(resumo.Pedido.TelefoneCliente))
                        this.AddItem(resumo.Pedido.TelefoneCliente);

                    if (!string.IsNullOrEmpty(nomePedido) && string.Compare(nomePedido, nomeCliente, true) != 0)
                        this.AddItem("\r\n" + nomePedido);
                }
                else if (!string.IsNullOrEmpty(nomePedido))
                {
                    this.AddItem(nomePedido);
                }
            }

            // Opening and closing times use a fixed "dd/MM/yyyy HH:mm" pattern, whatever the
            // culture. The closing line appears only once FinalizadoEm has a value.
            this.AddItem($"\r\n {CupomContaRes.AbertoEm} {resumo.Pedido.AbertoEm.ToString("dd/MM/yyyy HH:mm")}");

            if (resumo.Pedido.FinalizadoEm != null)
                this.AddItem($"\r\n {CupomContaRes.FechadoEm} {resumo.Pedido.FinalizadoEm.Value.ToString("dd/MM/yyyy HH:mm")}");

            // Order identifier line, for example "(Label: 123 - Origin)". The origin part is added
            // only when InfoOrigem is non-empty, and the closing parenthesis is appended
            // afterwards so both forms are balanced.
            var strPedido = $"\r\n({CupomContaRes.PedidoNro}: {resumo.Pedido.SenhaOuNumero}";
            if (!string.IsNullOrEmpty(resumo.Pedido.InfoOrigem))
            {
                strPedido = strPedido + $" - {resumo.Pedido.InfoOrigem}";
            }

            strPedido += ")";

            this.AddItem(strPedido, center);

            // Table or tab description in bold, followed by a separate table description line when
            // one exists.
            if (resumo.Pedido.InfoMesaComanda != null)
            {
                this.AddItem(resumo.Pedido.InfoMesaComanda.Descricao, center, EstilosFonte.Negrito);
                if(!string.IsNullOrEmpty(resumo.Pedido.InfoMesaComanda.DescricaoMesa))
                {
                    this.AddItem(resumo.Pedido.InfoMesaComanda.DescricaoMesa, center, EstilosFonte.Negrito);
                }
            }

            //Itens
            this.AdicionarItens(param, resumo.Itens);

            //Valores
            this.AddLinhaPontilhada();

            // Each totals row is a two-element list, label and value, both aligned Far and added
            // together through AddItems. ValorItens is always printed; each adjustment row below
            // appears only when its amount is greater than zero.
            var itens = new List<TextoImpressao>
            {
                ImpressaoCreator.CriarTexto(CupomContaRes.VrTotal + ":", StringAlignment.Far),
                ImpressaoCreator.CriarTexto(resumo.Pedido.ValorItens.ToStringLocal(), StringAlignment.Far)
            };
            this.AddItems(itens);

            // The desonerated ICMS label is a fixed literal, not a resource string like the other
            // rows.
            if (resumo.Pedido.TotalDescontoIcmsDeson > 0)
            {
                itens = new List<TextoImpressao>()
                {
                    ImpressaoCreator.CriarTexto("- Icms Desonerado" + ":",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Pedido.TotalDescontoIcmsDeson.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);
            }

            if (this.resumo.Pedido.TotalDesconto > 0)
            {
                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto("- " + CupomContaRes.VrDesconto + ":",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Pedido.TotalDesconto.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);
            }
            if (this.resumo.Pedido.TotalServico > 0)
            {
                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto("+ " + CupomContaRes.VrServico + ":",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Pedido.TotalServico.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);
            }
            if (this.resumo.Pedido.ValorEntrega > 0)
            {
                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto("+ " + CupomContaRes.VrEntrega + ":",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Pedido.ValorEntrega.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);
            }
            if (this.resumo.Pedido.ValorIva > 0)
            {
                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto("+ " + CupomContaRes.VrIva + ":",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Pedido.ValorIva.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);
            }

            // The amount-to-pay row is always printed and is the only bold row in the totals
            // block.
            itens = new List<TextoImpressao>
            {
                ImpressaoCreator.CriarTexto("= " + CupomContaRes.VrTotalPagar + ":",StringAlignment.Far,EstilosFonte.Negrito),
                ImpressaoCreator.CriarTexto(resumo.Pedido.ValorTotal.ToStringLocal(),StringAlignment.Far,EstilosFonte.Negrito)
            };
            this.AddItems(itens);

            //Valores Previstos
            if (resumo.Financeiro.PrePagos.Count() > 0)
            {
                // Prepaid amounts get their own block whenever there are any. Actual payments take
                // precedence over expected ones: Previstos are printed only when Pagamentos is
                // empty.
                this.AdicionarPagamento(CupomContaRes.VrTotalPrePago, resumo.Financeiro.PrePagos);
            }

            if (resumo.Financeiro.Pagamentos.Count() > 0)
            {
                this.AdicionarPagamento(CupomContaRes.VrTotalPago, resumo.Financeiro.Pagamentos);
            }
            else if (resumo.Financeiro.Previstos.Count() > 0)
            {
                this.AdicionarPagamento(CupomContaRes.VrTotalPrevisto, resumo.Financeiro.Previstos);
            }

            //Informações financeiras
            if (resumo.Financeiro.TotalFiado > 0)
            {
                // Current-account block, printed only when the amount charged on account is
                // positive: the customer name, the registered total and, when known, the balance.
                this.AddItem("\r\n");

                this.AddItem(CupomContaRes.ContaCorrente, center);
                this.AddItem($"{CupomContaRes.Cliente}: {resumo.Financeiro.NomeFiado}", EstilosFonte.Negrito);

                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto($"{CupomContaRes.TotalRegistrado}:",StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(resumo.Financeiro.TotalFiado.ToStringLocal(),StringAlignment.Far)
                };
                this.AddItems(itens);

                if (resumo.Financeiro.SaldoAtualContaCorrente != null)
                {
                    // The balance is printed with its sign flipped and labelled by its sign.
                    // Example: a stored balance of 50 prints -50 with SaldoDevedor, while -20
                    // prints 20 with SaldoEmHaver; zero also takes SaldoEmHaver.
                    var created = resumo.CriadaEm.ToString(DateTimeFormatOptions.FormatYYYYMMDDHHMM);
                    itens = new List<TextoImpressao>
                    {
                        ImpressaoCreator.CriarTexto($"{CupomContaRes.SaldoEm} {created}:",StringAlignment.Far),
                        ImpressaoCreator.CriarTexto(((-1) * resumo.Financeiro.SaldoAtualContaCorrente.Value).ToStringLocal(),StringAlignment.Far)
                    };
                    this.AddItems(itens);

                    var descricaoSaldo = CupomContaRes.SaldoDevedor;
                    if (resumo.Financeiro.SaldoAtualContaCorrente <= 0)
                    {
                        descricaoSaldo = CupomContaRes.SaldoEmHaver;
                    }

                    this.AddItem(descricaoSaldo);
                }

                this.AddLinhaPontilhada();
            }


            // A null difference or null change counts as zero, so these rows appear only for
            // positive values. The change row passes plain strings to AddItems instead of
            // TextoImpressao objects.
            if ((resumo.Financeiro.TotalDiferenca ?? 0) > 0)
            {
                this.AddItem("\r\n");
                itens = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto(CupomContaRes.Falta + ":",StringAlignment.Far,EstilosFonte.Negrito),
                    ImpressaoCreator.CriarTexto(resumo.Financeiro.TotalDiferenca.ToStringLocal(),StringAlignment.Far,EstilosFonte.Negrito)
                };
                this.AddItems(itens);
            }

            if ((resumo.Financeiro.ValorTroco ?? 0) > 0)
            {
                var linhaTroco = new[]
                {
                    CupomContaRes.VrTroco + ":",
                    resumo.Financeiro.ValorTroco.ToStringLocal()
                };
                this.AddItems(linhaTroco);
            }

            // Quantidade Pessoas e valor por pessoa
            this.AddItem("\r\n");

            // Time spent at the table is printed only for table and table-tab orders. The
            // per-person line also needs ValorPorPessoa to have a value.
            if (resumo.Pedido.TipoEnum == PedidosTipo.Mesa || resumo.Pedido.TipoEnum == PedidosTipo.MesaComanda)
            {
                this.AddItem($"{CupomContaRes.Tempo}: {resumo.Pedido.TempoPermanencia}");

                if (resumo.Financeiro.ValorPorPessoa != null)
                {
                    var txtValorPorPessoa = $"{CupomContaRes.QtdPessoas}: {resumo.Pedido.QuantidadePessoas.ToString()} {CupomContaRes.PorPessoa}: {resumo.Financeiro.ValorPorPessoa.ToStringLocal()}";
                    this.AddItem(txtValorPorPessoa);
                }

                this.AddItem("\r\n");
            }

            // Atendente
            if (resumo.Pedido.NomeAtendente != null)
            {
                // This comparison is case-sensitive. When the logged-in user and the attendant
                // match, one Atendente line is printed. Otherwise the user line is printed if
                // non-empty, and the attendant line is printed for every order type except Vendas.
                if(string.Compare(resumo.Pedido.NomeContatoLogado, resumo.Pedido.NomeAtendente) == 0)
                {
                    this.AddItem($"{CupomContaRes.Atendente}: {resumo.Pedido.NomeAtendente}");
                }
                else
                {
                    if (!string.IsNullOrEmpty(resumo.Pedido.NomeContatoLogado))
                    {
                        this.AddItem($"{CupomContaRes.Usuario}: {resumo.Pedido.NomeContatoLogado}");
                    }
                    
                    if(resumo.Pedido.TipoEnum != PedidosTipo.Vendas)
                    {
                        this.AddItem($"{CupomContaRes.Atendente}: {resumo.Pedido.NomeAtendente}");
                    }
                }

            }
            else if(!string.IsNullOrEmpty(resumo.Pedido.NomeContatoLogado))
            {
                this.AddItem($"{CupomContaRes.Usuario}: {resumo.Pedido.NomeContatoLogado}");
            }

            this.AddItem("\r\n");

            // Campaign balances, each under a "***" line, take precedence over the general
            // active-campaign message; only one of the two blocks is printed.
            if (resumo.Campanha?.Saldos?.Any() == true)
            {
                foreach (var saldo in resumo.Campanha.Saldos)
                {
                    this.AddItem("***", center);
                    this.AddItem(saldo.DescricaoSaldo, center);
                }

                this.AddItem("\r\n");
            }
            else if (resumo.Campanha?.TemAtiva == true)
            {
                this.AddItem("***", center);
                this.AddItem(resumo.Campanha.Mensagem, center);
                this.AddItem("\r\n");
            }

            //Mensagem cupom perfil
            foreach (var linha in resumo.MensagemCupom2.QuebrarLinhas())
                this.AddItem(linha, center);

            // The online menu address block is printed whenever that address is not null.
            if (resumo.Estabelecimento.EnderecoMeldaNia != null)
            {
                this.AddItem(CupomContaRes.CardapioOnline + "\r\n", center);
                this.AddItem(resumo.Estabelecimento.EnderecoMeldaNia + "\r\n", center);
            }

            //Rodapé
            AddLinhaPontilhada();
            
            // The version footer uses the short form of VersaoSistema. Orders whose origin is
            // Totem use the Totem-specific format string instead.
            var versaoResumida = this.resumo.VersaoSistema.ObterVersaoResumida();
            var msgVersao = string.Format(CupomContaRes.ConsumerVersao, versaoResumida);

            if (this.resumo.Pedido.Origem == PedidoOrigens.Totem)
            {
                msgVersao = string.Format(CupomContaRes.ConsumerTotemVersao, versaoResumida);
            }

            this.AddItem(msgVersao + "\r\n", center);

            // Senha
            if (resumo.Pedido.Senha != null)
            {
                // The password block is framed by a dotted line and repeats the label and value in
                // bold, centered.
                this.AddItem("\r\n");
                this.AddLinhaPontilhada();
                var senha = $"*** {CupomContaRes.Senha} ***";
                this.AddItem(senha, center, EstilosFonte.Negrito);
                this.AddItem(resumo.Pedido.Senha, center, EstilosFonte.Negrito);
                this.AddItem("\r\n");
            }

            // QR Code appEntregador
            if (resumo.Delivery?.AppEntregadorTextQR != null)
            {
                // The delivery-app block prints its QR code only when the printer is not
                // text-only; otherwise it prints a two-line notice. The app order number follows
                // when present.
                this.AddItem("\r\n\r\n");
                this.AddItem(CupomContaRes.UsoAppEntregador, center);

                if (!Settings.ImpressaoLocal.SomenteTexto)
                {
                    this.AddQrCode(resumo.Delivery?.AppEntregadorTextQR);
                }
                else
                {
                    this.AddItem("[As configurações da impressora não", center);
                    this.AddItem("suportam a impressão de QR Code]", center);
                }

                if (resumo.Delivery?.AppEntregadorNumeroPedido != null)
                {
                    var descFoodData = $"({CupomContaRes.PedidoNro}: {resumo.Delivery.AppEntregadorNumeroPedido})";
                    this.AddItem(descFoodData, center);
                }

                this.AddItem("\r\n\r\n");
            }
        }

        /// <summary>
        /// Adds one item row and then its complement rows. pai is null for top-level items and is
        /// the parent for child items; it is passed to the formatter, which builds the quantity,
        /// name and value strings.
        /// </summary>
        void AdicionarItem(ResumoContaParam param, ImpressaoPedidoItem item, ImpressaoPedidoItem pai, string margem)
        {
            // Complement indentation is taken from the incoming margin before any change, so
            // complements keep two extra spaces even when the item margin is cleared below.
            var margemComplemento = margem + "  ";

            var formatacaoParam = CriarParametroFormatacao(param);
            formatacaoParam.Margem = margem;

            var itemFormatado = FormatacaoImpressao.FormatarItem(formatacaoParam, item, pai);

            EstilosFonte estilo = EstilosFonte.Normal;
            // Items linked to a payment code are printed in italics; every other item uses the
            // normal style.
            if (item.CodigoPagamento != null)
            {
                estilo = EstilosFonte.Italico;
            }

            var itens = new List<TextoImpressao>();
            // Indentation is kept only on 80 mm printers. On other widths child items are printed
            // flush left, like their parents.
            if (!Settings.ImpressaoLocal.IsImpressora80mm)
            {
                margem = "";
            }

            TextoImpressao txtItem = ImpressaoCreator.CriarTexto(margem + itemFormatado.Quantidade + itemFormatado.Nome, StringAlignment.Near, estilo);
            itens.Add(txtItem);

            // The unit-price column appears only when totals are not summarised and the printer
            // has more than 58 columns. Otherwise the row has two cells, name and total.
            if (!Settings.ResumirTotal && Settings.ImpressaoLocal.ColunasImpressao > 58)
            {
                txtItem = ImpressaoCreator.CriarTexto(itemFormatado.ValorUnitario, StringAlignment.Far);
                itens.Add(txtItem);
            }

            txtItem = ImpressaoCreator.CriarTexto(itemFormatado.ValorTotal, StringAlignment.Far);
            itens.Add(txtItem);

            AddItems(itens);

            // When the summary hides complements, the item row is the only output and the
            // complement loop is skipped.
            if (!resumo.ExibeComplementos)
                return;

            foreach (var complemento in item.Complementos)
            {
                // A null result from FormatarComplemento means that complement gets no row. The
                // rest follow the same column rule as items, without the italic style.
                var complementoFormatado = FormatacaoImpressao.FormatarComplemento(formatacaoParam, complemento, item, pai);
                if (complementoFormatado != null)
                {
                    itens = new List<TextoImpressao>();

                    txtItem = ImpressaoCreator.CriarTexto(margemComplemento + complementoFormatado.Quantidade + complementoFormatado.Nome, StringAlignment.Near);
                    itens.Add(txtItem);

                    if (!Settings.ResumirTotal && Settings.ImpressaoLocal.ColunasImpressao > 58)
                    {
                        txtItem = ImpressaoCreator.CriarTexto(complementoFormatado.ValorUnitario, StringAlignment.Far);
                        itens.Add(txtItem);
                    }

                    txtItem = ImpressaoCreator.CriarTexto(complementoFormatado.ValorTotal, StringAlignment.Far);
                    itens.Add(txtItem);

                    AddItems(itens);
                }
            }
        }

        /// <summary>
        /// Prints the optional column header and then every item, followed by its children indented
        /// by two spaces. Only one level of children is walked.
        /// </summary>
        void AdicionarItens(ResumoContaParam param, IEnumerable<ImpressaoPedidoItem> itens)
        {
            var itensCupom = new List<TextoImpressao>();
            var margem = "";

            if (param.IncluirCabecalho)
            {
                itensCupom.Add(ImpressaoCreator.CriarTexto(CupomContaRes.ItemDescricao, StringAlignment.Near));
                // The header's unit-price column depends on the 80 mm flag and ResumirTotal, while
                // the item rows depend on ResumirTotal and the column count.
                if (Settings.ImpressaoLocal.IsImpressora80mm && !Settings.ResumirTotal)
                {
                    itensCupom.Add(ImpressaoCreator.CriarTexto(CupomContaRes.ItemValorUnitario, StringAlignment.Far));
                }
                itensCupom.Add(ImpressaoCreator.CriarTexto(CupomContaRes.ItemValorTotalTotal, StringAlignment.Far));

                this.AddItems(itensCupom);
            }

            foreach (var item in itens)
            {
                this.AdicionarItem(param, item, null, margem);

                foreach (var itemFilho in item.Filhos)
                {
                    AdicionarItem(param, itemFilho, item, margem + "  ");
                }
            }
        }

        /// <summary>
        /// Prints a titled payment list in bold, one row per payment with its description and value
        /// aligned Far. Used for prepaid, paid and expected amounts alike.
        /// </summary>
        void AdicionarPagamento(string titulo, List<ImpressaoPagamento> pgtos)
        {
            this.AddItem("\r\n");
            this.AddItem(titulo, EstilosFonte.Negrito);

            foreach (var pgto in pgtos)
            {
                // The description is built as "Description Card (Note):". The card part is added
                // when it is not null and the note only when it is non-empty.
                var descricao = pgto.Descricao;

                if (pgto.OperadoraCartao != null)
                    descricao += " " + pgto.OperadoraCartao;

                if (!string.IsNullOrEmpty(pgto.Observacao))
                {
                    descricao += " (" + pgto.Observacao + ")";
                }

                descricao += ":";


                // The description is upper-cased, then PIX payments go through
                // FiltrarCaracteresPix and every other form has its accents removed by
                // RemoverAcentuacao.
                var linha = new List<TextoImpressao>
                {
                    ImpressaoCreator.CriarTexto(pgto.FormasPagamento == FormasPagamento.TRANSPIX ? Helper.FiltrarCaracteresPix(descricao.ToUpper()) : Helper.RemoverAcentuacao(descricao.ToUpper()), StringAlignment.Far),
                    ImpressaoCreator.CriarTexto(pgto.Valor.ToStringLocal(), StringAlignment.Far)
                };
                this.AddItems(linha);

                // For cash payments with positive change, an extra row shows the amount handed
                // over and the change. Example: value 30 and change 20 give a delivered amount of
                // 50, padded on the left to at least six characters, and change 20.
                if (pgto.FormasPagamento == FormasPagamento.Cash)
                {
                    if ((pgto.ValorTroco ?? 0) > 0)
                    {
                        var txtEspacoEntregue = "  ";
                        var txtTituloEntregue = $"{CupomContaRes.Entregue} ";
                        var txtValorEntregue = (pgto.Valor + (pgto.ValorTroco ?? 0)).ToStringLocal().PadLeft(6);
                        
                        var txtTitulo = $"{CupomContaRes.VrTroco}: ";
                        var txtValor = (pgto.ValorTroco ?? 0).ToStringLocal();

                        var linhaEntregueTroco = new List<TextoImpressao>()
                        {
                            ImpressaoCreator.CriarTexto(txtEspacoEntregue + txtTituloEntregue + txtValorEntregue, StringAlignment.Far),
                            ImpressaoCreator.CriarTexto(txtTitulo + txtValor, StringAlignment.Far)
                        };

                        this.AddItems(linhaEntregueTroco);
                        this.AddItem("\r\n");
                    }
                }
            }

        }
    }
}
