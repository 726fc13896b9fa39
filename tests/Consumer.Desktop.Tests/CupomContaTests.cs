/*
 * Builds bill receipts for a table order and a delivery order through CupomContaV2 with mocked
 * services, renders them as text and checks the lines. Fabrica wires the factory so MontarCupom
 * gets the pending-calculation answer, the given summary, its validation and the first-order
 * answer. Imprimir then turns the built receipt into text lines. Linha and Centro rebuild the
 * expected 48-column layout. The table test matches the expected lines in order while letting
 * other lines sit between them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using CALVONO.Common;
using Consumer.CommonObjects;
using Consumer.CommonObjects.Responses;
using Consumer.Impressao;
using Consumer.Impressao.Services;
using Consumer.Resources.App.Forms;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Pedidos;
using Consumer.ServiceAbstractions.Services.Resumos;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels;
using Consumer.ServiceAbstractions.Services.Resumos.CupomModels.Commom;
using Moq;
using Xunit;

namespace Consumer.Desktop.Tests
{
    /// <summary>The bill receipt of an order built here, laid out as 48-column text.</summary>
    public class CupomContaTests
    {
        /// <summary>
        /// The calculation and summary mocks match only this code, so MontarCupom must be called
        /// with it to reach their set-up answers.
        /// </summary>
        private const int Pedido = 15;

        public CupomContaTests()
        {
            // The expected amounts use a decimal comma (59,00), so the test thread is set to pt-BR
            // before anything is formatted.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
        }

        /// <summary>
        /// The amounts agree with each other: items 40 + 15 = 59, plus 5.90 service gives 64.90,
        /// cash of 70 less 64.90 leaves 5.10 change, and 64.90 over 2 people is 32.45.
        /// </summary>
        private static ResumoContaInfo PedidoMesa() => new ResumoContaInfo
        {
            CriadaEm = new DateTime(2026, 12, 13, 20, 15, 0),
            VersaoSistema = new Version(5, 3, 0, 0),
            ExibeComplementos = true,
            ExibeObservacoes = true,
            MensagemCupom1 = "Obrigado pela preferência!\nVolte sempre",
            Estabelecimento = new EstabelecimentoContaInfo
            {
                Nome = "Cantina da Praça",
                ExibeEndereco = true,
                Endereco = new EnderecoContaInfo { Logradouro = "Rua das Flores", Numero = "120" },
                Telefone = "(11) 3333-4444",
                ExibeCnpj = true,
                Cnpj = "12.345.678/0001-90"
            },
            Pedido = new PedidoContaInfo
            {
                TipoEnum = PedidosTipo.Mesa,
                Origem = PedidoOrigens.Desktop,
                CodigoCliente = 7,
                NomeCliente = "Ana",
                AbertoEm = new DateTime(2026, 12, 13, 19, 0, 0),
                SenhaOuNumero = "15",
                InfoMesaComanda = new MesaComandaContaInfo { Descricao = "Mesa 4" },
                TempoPermanencia = "1h15m",
                QuantidadePessoas = 2,
                NomeAtendente = "Carlos",
                NomeContatoLogado = "Carlos",
                ValorItens = 59m,
                TotalServico = 5.90m,
                ValorTotal = 64.90m
            },
            Itens = new[]
            {
                new ImpressaoPedidoItem
                {
                    Quantidade = 2, Descricao = "X-Burger", Observacao = "sem cebola", ValorUnitario = 20m, ValorTotal = 40m,
                    Complementos = { new ImpressaoPedidoComplemento { Quantidade = 1, Descricao = "Bacon", ValorUnitario = 4m, ValorTotal = 4m } }
                },
                new ImpressaoPedidoItem { Quantidade = 1, Descricao = "Suco de laranja", ValorUnitario = 15m, ValorTotal = 15m }
            },
            Financeiro = new FinanceiroContaInfo
            {
                Pagamentos = { new ImpressaoPagamento { FormasPagamento = FormasPagamento.Dinheiro, Descricao = "Dinheiro", Valor = 64.90m, ValorTroco = 5.10m } },
                ValorTroco = 5.10m,
                ValorPorPessoa = 32.45m
            }
        };

        /// <summary>
        /// Validation of this exact summary succeeds. primeiroPedido defaults to true, matching the
        /// first-order banner the table test expects.
        /// </summary>
        private static Mock<IServiceFactory> Fabrica(ResumoContaInfo resumo, bool calculoPendente = false, bool primeiroPedido = true)
        {
            var venda = new Mock<IVendaHubService>();
            venda.Setup(v => v.VerificarCalculoPendente(Pedido)).Returns(new SingleResponse<bool?>(calculoPendente));

            var resumos = new Mock<IResumoCupomService>();
            resumos.Setup(r => r.CriarResumoConta(Pedido, It.IsAny<ResumoContaParam>())).Returns(new SingleResponse<ResumoContaInfo>(resumo));
            resumos.Setup(r => r.ValidarResumoConta(resumo)).Returns(new ExecutionResponse());

            var pedidos = new Mock<IPedidoService>();
            pedidos.Setup(p => p.VerificarPrimeiroPedido(It.IsAny<int>())).Returns(new SingleResponse<bool>(primeiroPedido));

            var fabrica = new Mock<IServiceFactory>();
            fabrica.Setup(f => f.CriarVendaHubService()).Returns(venda.Object);
            fabrica.Setup(f => f.CriarResumoCupomService(It.IsAny<IUnitOptions>())).Returns(resumos.Object);
            fabrica.Setup(f => f.CriarPedidoService(It.IsAny<IUnitOptions>())).Returns(pedidos.Object);
            return fabrica;
        }

        private static string[] Imprimir(ResumoContaInfo resumo, bool somenteTexto = true, bool ignorarImagens = true)
        {
            // The width of 48 columns matches the width Linha and Centro assume, and SomenteTexto
            // selects the text-only notice in place of the QR image.
            var settings = new CupomSettings { ImpressaoLocal = new ImpressaoLocalConfig { ColunasImpressao = 48, SomenteTexto = somenteTexto } };
            var cupom = new CupomContaV2(Fabrica(resumo).Object, settings);
            cupom.MontarCupom(Pedido, new ResumoContaParam { IncluirCabecalho = true });

            // With ignorarImagens false the QR image appears as a [QR CODE: ...] text line.
            // Splitting with StringSplitOptions.None keeps blank lines.
            var texto = new GerenciadorConteudoTexto(cupom, ignorarImagens).ConteudoTexto.ToString();
            return texto.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        /// <summary>A 48-column line: the value right-aligned in the last 10 columns (or its length), the first text in the rest.</summary>
        private static string Linha(string esquerda, string valor, bool esquerdaADireita = false)
        {
            // For "40,00" the value column is 10 wide, leaving 48 - 10 - 1 = 37 columns for the
            // text and one space between them. A value longer than 10 widens its column and
            // shortens the text.
            var coluna = Math.Max(valor.Length, 10);
            var primeira = 48 - coluna - 1;
            return ((esquerdaADireita ? esquerda.PadLeft(primeira) : esquerda.PadRight(primeira)) + " " + valor.PadLeft(coluna)).TrimEnd();
        }

        /// <summary>
        /// Pads only the left, rounding down: a 16-character name gets (48 - 16) / 2 = 16 spaces.
        /// </summary>
        private static string Centro(string texto) => texto.PadLeft(texto.Length + (48 - texto.Length) / 2);

        [Fact]
        public void Conta_de_mesa_sai_em_texto_na_ordem_do_cupom()
        {
            var linhas = Imprimir(PedidoMesa());

            // The change shows twice: beside the cash handed over (70,00 = 64,90 + 5,10) and on
            // its own line, where the label is padded to 37 columns and the value is not
            // right-aligned.
            string[] esperadas =
            {
                Centro("Cantina da Praça"),
                Centro("Rua das Flores, 120"),
                new string('-', 48),
                Centro(FormatadorCupomMeldaNiaRes.PrimeiroPedido),
                "Ana",
                Centro("Mesa 4"),
                Linha(CupomContaRes.ItemDescricao, CupomContaRes.ItemValorTotalTotal),
                Linha("2 X-Burger (sem cebola)", "40,00"),
                Linha("  1 Bacon", "4,00"),
                Linha("1 Suco de laranja", "15,00"),
                Linha(CupomContaRes.VrTotal + ":", "59,00", true),
                Linha("+ " + CupomContaRes.VrServico + ":", "5,90", true),
                Linha("= " + CupomContaRes.VrTotalPagar + ":", "64,90", true),
                Linha("DINHEIRO:", "64,90", true),
                Linha($"  {CupomContaRes.Entregue}  70,00", $"{CupomContaRes.VrTroco}: 5,10", true),
                (CupomContaRes.VrTroco + ":").PadRight(37) + " 5,10",
                $"{CupomContaRes.Tempo}: 1h15m",
                $"{CupomContaRes.QtdPessoas}: 2 {CupomContaRes.PorPessoa}: 32,45",
                $"{CupomContaRes.Atendente}: Carlos",
                Centro(string.Format(CupomContaRes.ConsumerVersao, "5.3")),
            };

            // Each expected line appears, exactly, after the one before it.
            var posicao = -1;
            foreach (var esperada in esperadas)
            {
                // Searching from just past the previous match keeps the order strict. FindIndex
                // gives -1 when a line is absent, which fails the check.
                var achada = Array.FindIndex(linhas, posicao + 1, l => l == esperada);
                Assert.True(achada > posicao, $"Linha não encontrada depois da {posicao}: [{esperada}]\n{string.Join("\n", linhas)}");
                posicao = achada;
            }

            Assert.Contains(linhas, l => l.Trim() == "Obrigado pela preferência!");
            Assert.Contains(linhas, l => l.Trim() == $"({CupomContaRes.PedidoNro}: 15)");
            // No printed line may exceed the 48 columns set in Imprimir.
            Assert.All(linhas, l => Assert.True(l.Length <= 48, l));
        }

        [Fact]
        public void Entrega_traz_endereco_e_o_QR_do_app_entregador()
        {
            var resumo = PedidoMesa();
            resumo.Pedido.TipoEnum = PedidosTipo.Delivery;
            resumo.Pedido.CodigoCliente = null;
            resumo.Delivery = new DeliveryContaInfo
            {
                NomeCliente = "Ana",
                FonePrincipal = "(11) 98888-7777",
                TipoEntregaEnum = EntregaTipos.DeliveryEntregarNoEndereco,
                Endereco = new EnderecoContaInfo { Logradouro = "Av. Brasil", Numero = "500", Complemento = "ap 12", Bairro = "Centro", Cidade = "Campinas" },
                NomeEntregador = "João",
                InfoGrupoCodigo = 3,
                AppEntregadorTextQR = "https://entregador.example/p/15"
            };

            // With images kept, the address splits into a street line and a district-city line,
            // and the group code 3 is printed as #3.
            var comImagem = Imprimir(resumo, somenteTexto: false, ignorarImagens: false);
            Assert.Contains("Av. Brasil, 500 ap 12", comImagem);
            Assert.Contains("Centro, Campinas", comImagem);
            Assert.Contains(string.Format(CupomContaRes.Grupo, $"{CupomContaRes.Entregador}: João", "#3"), comImagem);
            Assert.Contains(comImagem, l => l.Trim() == "[QR CODE: https://entregador.example/p/15]");

            // A text-only printer gets the notice in place of the QR image.
            var somenteTexto = Imprimir(resumo, somenteTexto: true);
            // The notice continues past this line, so only its first line is matched.
            Assert.Contains(somenteTexto, l => l.Trim() == "[As configurações da impressora não");
            Assert.DoesNotContain(somenteTexto, l => l.Contains("QR CODE"));
        }

        [Fact]
        public void Calculo_pendente_do_mobile_impede_a_conta()
        {
            var cupom = new CupomContaV2(Fabrica(PedidoMesa(), calculoPendente: true).Object, new CupomSettings());
            // A pending calculation must raise RuleValidationException and leave Itens empty, so a
            // refused bill holds no partial content.
            Assert.Throws<RuleValidationException>(() => cupom.MontarCupom(Pedido, new ResumoContaParam()));
            Assert.Empty(cupom.Itens);
        }
    }
}
