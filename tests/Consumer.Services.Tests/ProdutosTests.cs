/*
 * Drives the catalogue services against the shared database: products and their variants, sizes,
 * complement links, recipes, wizard questions, item pricing and stock movements. Each test seeds
 * what it needs with raw SQL, mostly through the Variante helper, which gives every variant a
 * category of its own. It then calls a service taken from a factory scoped by a using block and
 * reads the stored rows back. Every test class in the collection sees the same database. Tests
 * that change shared settings in CONFIGURACAO put the earlier values back in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.ServiceAbstractions.Services.Produtos.EstoqueModels;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.ServiceAbstractions.Services.Promocoes.PromocaoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoTamanhoModels;
using Consumer.Services.V20.Produtos;
using Xunit;

namespace Consumer.Services.Tests
{
    /// <summary>
    /// The product catalogue: products and their variants (PRODUTODETALHE), sizes, add-ons, wizard questions,
    /// prices and stock movements.
    /// </summary>
    [Collection(ServicosCollection.Name)]
    public class ProdutosTests
    {
        /// <summary>
        /// The fixture is shared across the xUnit collection, and this class does no per-test
        /// setup.
        /// </summary>
        private readonly ServicosFixture _db;
        public ProdutosTests(ServicosFixture db) { _db = db; }

        /// <summary>
        /// Each call adds a new ETIQUETAS row of type 'P', so categories do not collide between
        /// tests.
        /// </summary>
        private int Categoria(string nome) => _db.Inserir("INSERT INTO ETIQUETAS (DESCRICAO, TIPO, ORDEM) VALUES (@p0, 'P', 0)", nome);

        /// <summary>A product of the given type with one variant; returns the variant's code.</summary>
        private int Variante(string nome, int tipo, decimal preco, int? tamanho = null, decimal? custo = null, decimal? estoque = null, bool personalizavel = false)
        {
            // The product row has sale price 0 and no stock control, and PERSONALIZAVEL is stored
            // as 1 or 0.
            var produto = _db.Inserir("INSERT INTO PRODUTOS (CODIGOETIQUETA, NOME, PRECOVENDA, ESTOQUEMINIMO, ESTOQUEATUAL, CODIGOPRODUTOTIPO, PERSONALIZAVEL, " +
                "DESCONTINUADO, ESTOQUECONTROLADO, ITEMCOZINHA, ISENTOTAXASERVICO) VALUES (@p0, @p1, 0, 0, 0, @p2, @p3, 'N', 'N', 'N', 'N')",
                Categoria("Cat " + nome), nome, tipo, personalizavel ? 1 : 0);
            // Stock control on the variant is turned on only when estoque is given, and tamanho
            // and custo may go in as NULL. The variant's code is returned.
            return _db.Inserir("INSERT INTO PRODUTODETALHE (CODIGOPRODUTO, CODIGOPRODUTOTAMANHO, PRECOVENDA, PRECOCUSTO, ESTOQUECONTROLADO, ESTOQUEATUAL, DATAINSERT) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, CURRENT_TIMESTAMP)", produto, tamanho, preco, custo, estoque.HasValue ? 1 : 0, estoque);
        }

        private object Campo(string tabela, int codigo, string coluna) => _db.Sql($"SELECT {coluna} FROM {tabela} WHERE CODIGO = @p0", codigo);

        /// <summary>
        /// A minimal product of type Produto in the given category. The name may be null, so
        /// validation can be tested.
        /// </summary>
        private static ProdutoDto NovoProduto(int etiqueta, string nome) => new ProdutoDto { TipoProduto = ProdutoTipos.Produto, Nome = nome, CodigoEtiqueta = etiqueta };

        [Fact]
        public void Cadastra_produto_com_variante_e_depois_edita()
        {
            var etiqueta = Categoria("Carnes 4000");
            var quilo = (short)_db.Inserir("INSERT INTO UNIDADECOMERCIALIZACAO (SIGLA, DESCRICAO) VALUES ('kg', 'Quilo 4000')");
            using (var fabrica = _db.Fabrica())
            {
                var servico = (ProdutoService)fabrica.CriarProdutoService();
                var dto = NovoProduto(etiqueta, "Picanha 4000");
                dto.CodigoUnidadeMedida = quilo; dto.SiglaUnidadeMedida = "kg"; dto.EstoqueControlado = true; dto.ItemCozinha = true;
                // Saving without a code inserts the product and returns its new code.
                var codProduto = _db.Ok(servico.Salvar(new SalvarParam { Produto = dto })).Model.Value;
                // CODIGOPERSONALIZADO is stored as 0 when not given, and ITEMPORKG is S while the
                // abbreviation is kg.
                Assert.Equal("Picanha 4000|0|S|N|S|S|" + quilo, _db.Sql("SELECT NOME || '|' || CODIGOPERSONALIZADO || '|' || ITEMPORKG || '|' || DESCONTINUADO || '|' || " +
                    "ESTOQUECONTROLADO || '|' || ITEMCOZINHA || '|' || CODIGOUNIDADECOMERCIAL FROM PRODUTOS WHERE CODIGO = @p0", codProduto));

                // Negative prices are stored as zero; a paused variant keeps the time it was paused.
                var codDetalhe = _db.Ok(servico.SalvarDetalhe(codProduto, new SalvarDetalheParam { Detalhe = new ProdutoDetalheDto
                    { PrecoCusto = -3m, PrecoVenda = 89.90m, EstoqueControlado = true, EstoqueAtual = 5m, Desktop = true, Pausado = true } })).Model.Value;
                Assert.Equal(codProduto, Convert.ToInt32(Campo("PRODUTODETALHE", codDetalhe, "CODIGOPRODUTO")));
                Assert.Equal(0m, Convert.ToDecimal(Campo("PRODUTODETALHE", codDetalhe, "PRECOCUSTO")));
                Assert.Equal(89.90m, Convert.ToDecimal(Campo("PRODUTODETALHE", codDetalhe, "PRECOVENDA")));
                Assert.NotEqual(DBNull.Value, Campo("PRODUTODETALHE", codDetalhe, "DATAPAUSADO"));
                // The product's only variant is the one ObterCodigoProdutoDetalhe returns.
                Assert.Equal(codDetalhe, _db.Ok(servico.ObterCodigoProdutoDetalhe(codProduto)).Model);

                // Edit: the unit is chosen by code only, so the product is no longer sold by the kilo.
                dto.Codigo = codProduto; dto.Nome = "Picanha 4000 Premium"; dto.CodigoPersonalizado = "PC4000"; dto.SiglaUnidadeMedida = null;
                // Saving with the code set updates the same row and returns that code.
                Assert.Equal(codProduto, _db.Ok(servico.Salvar(new SalvarParam { Produto = dto })).Model);
                Assert.Equal("Picanha 4000 Premium|PC4000|N", _db.Sql("SELECT NOME || '|' || CODIGOPERSONALIZADO || '|' || ITEMPORKG FROM PRODUTOS WHERE CODIGO = @p0", codProduto));
                Assert.Equal("Picanha 4000 Premium", _db.Ok(servico.Selecionar(codProduto)).Model.Nome);

                // Saving the variant without Pausado clears DATAPAUSADO and stamps DATAUPDATE.
                _db.Ok(servico.SalvarDetalhe(codProduto, new SalvarDetalheParam { Detalhe = new ProdutoDetalheDto { Codigo = codDetalhe, PrecoCusto = 40m, PrecoVenda = 95m, Desktop = true } }));
                Assert.Equal(95m, Convert.ToDecimal(Campo("PRODUTODETALHE", codDetalhe, "PRECOVENDA")));
                Assert.Equal(DBNull.Value, Campo("PRODUTODETALHE", codDetalhe, "DATAPAUSADO"));
                Assert.NotEqual(DBNull.Value, Campo("PRODUTODETALHE", codDetalhe, "DATAUPDATE"));

                // AtualizarSaldo overwrites the stock with the given value.
                _db.Ok(servico.AtualizarSaldo(codDetalhe, 12.5m));
                Assert.Equal(12.5m, Convert.ToDecimal(Campo("PRODUTODETALHE", codDetalhe, "ESTOQUEATUAL")));
                // AlterarStatusVenda(false) pauses the variant again.
                _db.Ok(servico.AlterarStatusVenda(codDetalhe, false));
                Assert.NotEqual(DBNull.Value, Campo("PRODUTODETALHE", codDetalhe, "DATAPAUSADO"));
            }
        }

        [Fact]
        public void Produto_invalido_ou_desconhecido_falha_e_exclusao_e_logica()
        {
            var etiqueta = Categoria("Bebidas 4010");
            using (var fabrica = _db.Fabrica())
            {
                var servico = (ProdutoService)fabrica.CriarProdutoService();
                // The product count before the failed saves, which must not change.
                var produtos = Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PRODUTOS"));
                Assert.False(servico.Salvar(new SalvarParam { Produto = NovoProduto(etiqueta, null) }).Success); // name required
                // 101 characters is over the name limit.
                Assert.False(servico.Salvar(new SalvarParam { Produto = NovoProduto(etiqueta, new string('x', 101)) }).Success);
                Assert.Equal(produtos, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PRODUTOS")));
                var desconhecido = NovoProduto(etiqueta, "Fantasma 4010"); desconhecido.Codigo = -4010;
                // A code that matches no row fails on product save, variant save, stock update and
                // lookup alike.
                Assert.False(servico.Salvar(new SalvarParam { Produto = desconhecido }).Success);
                Assert.False(servico.SalvarDetalhe(1, new SalvarDetalheParam { Detalhe = new ProdutoDetalheDto { Codigo = -4010 } }).Success);
                Assert.False(servico.AtualizarSaldo(-4010, 1m).Success);
                Assert.Equal("Registro -4010 não localizado.", servico.ObterCodigoProdutoDetalhe(-4010).Message);

                // A product sold by size has no plain sale variant.
                var tipo = _db.Inserir("INSERT INTO PRODUTOPERSONALIZADO (DESCRICAO, DATAINSERT) VALUES ('Pizza 4011', CURRENT_TIMESTAMP)");
                var tamanho = _db.Inserir("INSERT INTO PRODUTOTAMANHO (CODIGOPRODUTOPERSONALIZADO, DESCRICAO, SIGLA, DATAINSERT) VALUES (@p0, 'Grande', 'G', CURRENT_TIMESTAMP)", tipo);
                // The variant has a size of its own type, and its product code is read back
                // through the variant.
                var pizza = Convert.ToInt32(Campo("PRODUTODETALHE", Variante("Calabresa 4011", 5, 50m, tamanho, personalizavel: true), "CODIGOPRODUTO"));
                Assert.False(servico.ObterCodigoProdutoDetalhe(pizza).Success);

                var codDetalhe = Variante("Suco 4012", 1, 8m);
                var codProduto = Convert.ToInt32(Campo("PRODUTODETALHE", codDetalhe, "CODIGOPRODUTO"));
                // The name is stretched to 10 + 85 = 95 characters before deletion.
                _db.Sql("UPDATE PRODUTOS SET NOME = @p0 WHERE CODIGO = @p1", "Suco 4012 " + new string('y', 85), codProduto);
                // Deletion is logical. It prefixes '* Excluído * ' (13 characters), cuts the
                // result to 100, which keeps 77 of the 85 y's, and marks the product discontinued.
                _db.Ok(servico.Excluir(codProduto));
                Assert.Equal("* Excluído * Suco 4012 " + new string('y', 77), Campo("PRODUTOS", codProduto, "NOME"));
                Assert.Equal("S", Campo("PRODUTOS", codProduto, "DESCONTINUADO"));
                // Listar(true) leaves discontinued products out, and Listar(false) keeps them.
                Assert.DoesNotContain(_db.Ok(servico.Listar(true)).Model, p => p.Codigo == codProduto);
                Assert.Contains(_db.Ok(servico.Listar(false)).Model, p => p.Codigo == codProduto);

                // The variant's deletion stores the given date as DATADELETE.
                _db.Ok(servico.ExcluirDetalhe(codDetalhe, new DateTime(2024, 5, 1)));
                Assert.Equal(new DateTime(2024, 5, 1), Campo("PRODUTODETALHE", codDetalhe, "DATADELETE"));
                Assert.DoesNotContain(_db.Ok(servico.ListarDetalhe(true)).Model, p => p.Codigo == codDetalhe);
            }
        }

        [Fact]
        public void Cadastra_edita_e_exclui_tamanho_com_as_variantes()
        {
            var tipo = _db.Inserir("INSERT INTO PRODUTOPERSONALIZADO (DESCRICAO, DATAINSERT) VALUES ('Pizza 4020', CURRENT_TIMESTAMP)");
            var outroTipo = _db.Inserir("INSERT INTO PRODUTOPERSONALIZADO (DESCRICAO, DATAINSERT) VALUES ('Prato 4020', CURRENT_TIMESTAMP)");
            using (var fabrica = _db.Fabrica())
            {
                var servico = (ProdutoTamanhoService)fabrica.CriarProdutoTamanhoService(null);
                // Saving without a code creates the size and returns its code. Saving again with
                // that code changes the abbreviation and the part count.
                var codigo = _db.Ok(servico.Salvar(new ProdutoTamanhoDto { CodigoProdutoPersonalizado = tipo, Descricao = "Família Grande Especial", Sigla = "FG", QtdMaximaPartes = 3 })).Model.Value;
                _db.Ok(servico.Salvar(new ProdutoTamanhoDto { Codigo = codigo, CodigoProdutoPersonalizado = tipo, Descricao = "Família Grande Especial", Sigla = "FGE", QtdMaximaPartes = 4 }));
                var model = _db.Ok(servico.Selecionar(codigo)).Model;
                Assert.Equal("FGE|4", model.Sigla + "|" + model.QtdMaximaPartes);
                Assert.NotEqual(DBNull.Value, Campo("PRODUTOTAMANHO", codigo, "DATAUPDATE"));

                // Same name or abbreviation in the same type (case and outer spaces ignored) is refused; another type may reuse it.
                var duplicado = servico.Salvar(new ProdutoTamanhoDto { CodigoProdutoPersonalizado = tipo, Descricao = " família grande especial ", Sigla = "X" });
                // The message repeats the description as given, outer spaces included.
                Assert.Equal("Já existe cadastro com a descrição  família grande especial  ou a sigla X.", duplicado.Message);
                // An abbreviation that differs only in case counts as a duplicate too.
                Assert.False(servico.Salvar(new ProdutoTamanhoDto { CodigoProdutoPersonalizado = tipo, Descricao = "Outra", Sigla = "fge" }).Success);
                _db.Ok(servico.Salvar(new ProdutoTamanhoDto { CodigoProdutoPersonalizado = outroTipo, Descricao = "Família Grande Especial", Sigla = "FGE" }));
                // An empty description is refused.
                Assert.False(servico.Salvar(new ProdutoTamanhoDto { CodigoProdutoPersonalizado = tipo, Descricao = "", Sigla = "V" }).Success);
                // Only the one size of this type is listed; the one saved under the other type is
                // not.
                Assert.Single(_db.Ok(servico.ListarPorTipo(tipo)).Model);

                // A size with an active variant cannot go; once that variant is paused it goes, with its variants.
                var detalhe = Variante("Portuguesa 4020", 5, 60m, codigo, personalizavel: true);
                // One variant is linked to the size.
                Assert.Equal(1, _db.Ok(servico.ContarProdutosVinculados(codigo)).Model);
                Assert.Equal("Existem produtos ativos vinculados a este tamanho.", servico.Excluir(codigo).Message);
                _db.Sql("UPDATE PRODUTODETALHE SET DATAPAUSADO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", detalhe);
                // Once paused, the linked variant is reported with StatusVenda false.
                Assert.False(_db.Ok(servico.ListarProdutosVinculados(codigo)).Model.Single().StatusVenda);
                _db.Ok(servico.Excluir(codigo));

                // A deleted size gets the same prefix, cut to 30 characters here: 13 of prefix
                // plus the first 17 of the description.
                Assert.Equal("* Excluído * Família Grande Es", Campo("PRODUTOTAMANHO", codigo, "DESCRICAO"));
                Assert.NotEqual(DBNull.Value, Campo("PRODUTOTAMANHO", codigo, "DATADELETE"));
                // The size's variant is deleted with it, and the variant's product is renamed and
                // discontinued just as Excluir does for products.
                Assert.NotEqual(DBNull.Value, Campo("PRODUTODETALHE", detalhe, "DATADELETE"));
                var produto = Convert.ToInt32(Campo("PRODUTODETALHE", detalhe, "CODIGOPRODUTO"));
                Assert.Equal("* Excluído * Portuguesa 4020|S", _db.Sql("SELECT NOME || '|' || DESCONTINUADO FROM PRODUTOS WHERE CODIGO = @p0", produto));
                Assert.Empty(_db.Ok(servico.ListarPorTipo(tipo)).Model);
                // An unknown size code fails to delete.
                Assert.False(servico.Excluir(-4020).Success);
            }
        }

        [Fact]
        public void Vincula_complementos_ao_produto_e_troca_o_conjunto()
        {
            var lanche = Variante("X-Burguer 4030", 1, 25m);
            var bacon = Variante("Bacon 4030", 3, 4m);
            var ovo = Variante("Ovo 4031", 3, 2.5m);
            var queijo = Variante("Queijo 4032", 3, 3m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = (ProdutoService)fabrica.CriarProdutoService();
                _db.Ok(servico.VincularComplementos(lanche, new List<int> { bacon, ovo }));
                _db.Ok(servico.VincularComplementos(lanche, new List<int> { bacon, ovo })); // the same set again adds nothing
                // There are two link rows, one per add-on.
                Assert.Equal(2, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PRODUTODETALHECOMPLEMENTO WHERE CODIGOPRODUTODETALHE = @p0", lanche)));
                var vinculados = _db.Ok(servico.RetornaProdutosDetalheComplementoAtribuidosEmProduto(lanche)).Model;
                // Values are formatted with the invariant culture, so the decimal point does not
                // depend on the machine's culture.
                Assert.Equal(new[] { "Bacon 4030|4.00", "Ovo 4031|2.50" }, vinculados.Select(v => v.NomeProduto + "|" + v.Valor.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)).OrderBy(s => s));

                // The new set replaces the old one; a paused add-on is not offered.
                _db.Ok(servico.VincularComplementos(lanche, new List<int> { ovo, queijo }));
                // The true argument keeps only add-ons still on sale. After the swap the set is
                // ovo and queijo, and bacon is gone.
                Assert.Equal(new[] { ovo, queijo }, _db.Ok(servico.RetornaProdutosDetalheComplementoAtribuidosEmProduto(lanche, true)).Model.Select(v => v.CodigoProdutoDetalhe).OrderBy(c => c));
                _db.Sql("UPDATE PRODUTODETALHE SET DATAPAUSADO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", queijo);
                Assert.Equal(new[] { ovo }, _db.Ok(servico.RetornaProdutosDetalheComplementoAtribuidosEmProduto(lanche, true)).Model.Select(v => v.CodigoProdutoDetalhe));
                // The sale listing for all platforms also leaves out the paused add-on.
                Assert.Equal(new[] { ovo }, _db.Ok(servico.ListarComplementosPorProdutoDetalheVenda(new[] { lanche }, PlataformaVendaProdutos.Todos)).Model.Select(v => v.CodigoProdutoDetalhe));

                // From the add-on's side: the given owners become its whole set.
                var outro = Variante("X-Salada 4033", 1, 22m);
                // Giving ovo the owner list containing only the salad unlinks it from the burger.
                _db.Ok(servico.VincularProdutos(ovo, new List<int> { outro }));
                Assert.Equal(new[] { outro }, _db.Ok(servico.RetornaProdutosDetalheAtribuidosEmComplemento(ovo)).Model.Select(v => v.CodigoProdutoDetalhe));
                // The burger has no add-on left on sale: ovo moved to the other product, and
                // queijo is paused.
                Assert.Empty(_db.Ok(servico.RetornaProdutosDetalheComplementoAtribuidosEmProduto(lanche, true)).Model);
            }
        }
    
        [Fact]
        public void Ficha_tecnica_recalcula_o_custo_dos_produtos_que_usam_o_insumo()
        {
            var farinha = Variante("Farinha 4045", 2, 0m, custo: 8m);
            var queijo = Variante("Queijo 4046", 2, 0m, custo: 3.5m);
            var pizza = Variante("Pizza Queijo 4047", 1, 40m, custo: 1m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = (ProdutoService)fabrica.CriarProdutoService();
                // The recipe per pizza: 0.2 of flour and 1 of cheese.
                _db.Ok(servico.SalvarFichas(pizza, new List<ProdutoFichaDto> {
                    new ProdutoFichaDto { CodigoProdutoDetalhe = farinha, Quantidade = 0.2m }, new ProdutoFichaDto { CodigoProdutoDetalhe = queijo, Quantidade = 1m } }));
                // The flour entry's code, used later to edit and then remove it.
                var fichaFarinha = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM PRODUTOFICHA WHERE CODIGOPRODUTODETALHE = @p0 AND CODIGOPRODUTODETALHEITEM = @p1", pizza, farinha));

                // 0.2 x 10.00 + 1 x 3.50 once the flour costs 10.00; a second run changes nothing.
                _db.Ok(servico.SalvarDetalhe(Convert.ToInt32(Campo("PRODUTODETALHE", farinha, "CODIGOPRODUTO")),
                    new SalvarDetalheParam { Detalhe = new ProdutoDetalheDto { Codigo = farinha, PrecoCusto = 10m } }));
                // The call returns 1 here and 0 on the rerun below, when the cost already matches.
                Assert.Equal(1, _db.Ok(servico.AtualizarPrecoCustoFichaTecnica(farinha)).Model);
                Assert.Equal(5.5m, Convert.ToDecimal(Campo("PRODUTODETALHE", pizza, "PRECOCUSTO")));
                Assert.Equal(0, _db.Ok(servico.AtualizarPrecoCustoFichaTecnica(farinha)).Model);
                Assert.Equal(0, _db.Ok(servico.AtualizarPrecoCustoFichaTecnica(pizza)).Model); // not an ingredient

                // Saving with the entry's code changes its quantity to 0.5. The cheese entry, left
                // out of this list, stays.
                _db.Ok(servico.SalvarFichas(pizza, new List<ProdutoFichaDto> { new ProdutoFichaDto { Codigo = fichaFarinha, CodigoProdutoDetalhe = farinha, Quantidade = 0.5m } }));
                _db.Ok(servico.AtualizarPrecoCustoFichaTecnica(farinha));
                // 0.5 × 10 + 1 × 3.5 = 8.5.
                Assert.Equal(8.5m, Convert.ToDecimal(Campo("PRODUTODETALHE", pizza, "PRECOCUSTO")));
                // An entry code that matches no row makes the save fail.
                Assert.False(servico.SalvarFichas(pizza, new List<ProdutoFichaDto> { new ProdutoFichaDto { Codigo = -4045, CodigoProdutoDetalhe = farinha } }).Success);
                _db.Ok(servico.RemoverFicha(fichaFarinha));
                // Only the cheese entry is left.
                Assert.Equal(1, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM PRODUTOFICHA WHERE CODIGOPRODUTODETALHE = @p0", pizza)));
            }
        }

        [Fact]
        public void Cadastra_pergunta_com_opcoes_e_vincula_ao_produto()
        {
            var mussarela = Variante("Mussarela 4050", 1, 40m);
            var calabresa = Variante("Calabresa 4051", 1, 45m);
            var produto = Variante("Meio a Meio 4052", 1, 0m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = (PerguntaService)fabrica.CriarPerguntaService(null);
                // The description is trimmed before it is stored.
                var sabores = _db.Ok(servico.Salvar(new PerguntaCadastroDto { Descricao = "  Sabores 4050 ", QtdRespostasMin = 1, QtdRespostasMax = 2 })).Model.Value;
                Assert.Equal("Sabores 4050", Campo("WIZARDPERGUNTAS", sabores, "DESCRICAO"));
                _db.Ok(servico.SalvarOpcoesProduto(sabores, new List<OpcaoProdutoDto> {
                    new OpcaoProdutoDto { CodigoProdutoDetalhe = mussarela, QtdMax = 1, PrecoPromo = 20m }, new OpcaoProdutoDto { CodigoProdutoDetalhe = calabresa, QtdMax = 1 } }));
                // Options come back in the order they were saved.
                var opcoes = _db.Ok(servico.ListarOpcoes(sabores, WizardTiposRespostas.PizzaOuPratao)).Model;
                Assert.Equal(new[] { "Mussarela 4050", "Calabresa 4051" }, opcoes.Select(o => o.RespostaDescricao));
                // The option's own promo price is kept as given.
                Assert.Equal(20m, opcoes[0].PrecoPromo);
                Assert.Equal(45m, opcoes[1].PrecoVenda); // no promo: the product's price
                var pergunta = _db.Ok(servico.SelecionarPergunta(sabores)).Model;
                Assert.Equal(WizardTiposRespostas.PizzaOuPratao, pergunta.TipoResposta);
                // The instruction text is built from the minimum and maximum answers, 1 and 2.
                Assert.Equal("Escolha de 1 a 2 itens (mínimo 1 obrigatório)", pergunta.Instrucoes);

                var observacoes = _db.Ok(servico.Salvar(new PerguntaCadastroDto { Descricao = "Observações 4053" })).Model.Value;
                // The observation text is trimmed, and the option is stored with QTDMAX 0.
                var opcao = _db.Ok(servico.SalvarOpcaoObservacao(new OpcaoObservacaoDto { CodigoPergunta = observacoes, Observacao = " Sem cebola ", ObservacaoCupom = "S/ CEBOLA" })).Model.Value;
                Assert.Equal("Sem cebola|0", _db.Sql("SELECT OBSERVACAO || '|' || CAST(QTDMAX AS INTEGER) FROM WIZARDOPCOES WHERE CODIGO = @p0", opcao));
                // A question with no minimum is shown as optional.
                Assert.Equal("(Opcional)", _db.Ok(servico.SelecionarPergunta(observacoes)).Model.Instrucoes);

                // The first link creates the product's wizard; each link goes to the end of the list.
                var vinculo1 = _db.Ok(servico.VincularPergunta(produto, sabores)).Model;
                var vinculo2 = _db.Ok(servico.VincularPergunta(produto, observacoes)).Model;
                // Linking an already linked question returns the existing link instead of adding
                // one.
                Assert.Equal(vinculo1, _db.Ok(servico.VincularPergunta(produto, sabores)).Model);
                // The first link created the product's wizard header, titled Perguntas with status
                // 1.
                Assert.Equal("Perguntas|1", _db.Sql("SELECT TITULO || '|' || STATUS FROM PRODUTODETALHEWIZARD WHERE CODIGOPRODUTODETALHE = @p0", produto));
                // Links get ORDEM 1 and 2 in the order they were made.
                Assert.Equal(new short[] { 1, 2 }, new[] { vinculo1, vinculo2 }.Select(v => Convert.ToInt16(Campo("WIZARD", v, "ORDEM"))));
                Assert.True(_db.Ok(servico.VerificarWizardHabilitado(produto)).Model);

                // Moving the second link up puts observations first, and both the code list and
                // the description list follow that order.
                _db.Ok(servico.MoverOrdemPergunta(produto, vinculo2, true));
                Assert.Equal(new[] { observacoes, sabores }, _db.Ok(servico.SelecionarCodigoPerguntas(produto)).Model);
                Assert.Equal(new[] { "Observações 4053", "Sabores 4050" }, _db.Ok(servico.ListarPerguntasVinculadas(produto)).Model.Select(p => p.Descricao));
                // The question list shows the names of its options joined with a comma.
                Assert.Equal("Mussarela 4050, Calabresa 4051", _db.Ok(servico.ListarPerguntas()).Model.Single(p => p.Codigo == sabores).Opcoes);
            }
        }

        [Fact]
        public void Pergunta_valida_as_respostas_e_se_ajusta_as_opcoes_disponiveis()
        {
            var atum = Variante("Atum 4060", 1, 40m);
            var frango = Variante("Frango 4061", 1, 42m);
            var produto = Variante("Pizza 3 Sabores 4062", 1, 0m);
            using (var fabrica = _db.Fabrica())
            {
                var servico = (PerguntaService)fabrica.CriarPerguntaService(null);
                // A description made only of spaces is refused.
                Assert.False(servico.Salvar(new PerguntaCadastroDto { Descricao = "   " }).Success);
                var codigo = _db.Ok(servico.Salvar(new PerguntaCadastroDto { Descricao = "Sabores 4060", QtdRespostasMin = 2, QtdRespostasMax = 3 })).Model.Value;
                _db.Ok(servico.SalvarOpcoesProduto(codigo, new List<OpcaoProdutoDto> {
                    new OpcaoProdutoDto { CodigoProdutoDetalhe = atum, QtdMax = 1 }, new OpcaoProdutoDto { CodigoProdutoDetalhe = frango, QtdMax = 2 } }));
                var opcoes = _db.Ok(servico.ListarOpcoes(codigo)).Model.Select(o => o.Codigo).ToArray();
                WizardRespostaEscolhida Resposta(int opcao, decimal qtd) => new WizardRespostaEscolhida { CodigoOpcao = opcao, Quantidade = qtd };

                // One answer of quantity 1 falls short of the minimum of 2. Model is false, and
                // the single error states the minimum.
                var falta = servico.ValidarPergunta(codigo, new List<WizardRespostaEscolhida> { Resposta(opcoes[1], 1) });
                Assert.False(falta.Model);
                Assert.Equal(new[] { "Selecione no mínimo 2 itens." }, falta.ErrorMessages);
                // Two of atum breaks its QtdMax of 1, and the error is prefixed with the option's
                // name.
                var excesso = servico.ValidarPergunta(codigo, new List<WizardRespostaEscolhida> { Resposta(opcoes[0], 2), Resposta(opcoes[1], 1) });
                Assert.Contains("Atum 4060: Escolha apenas um item.", excesso.ErrorMessages);
                // One atum and two frango satisfy every limit, and the result's Model is null.
                Assert.Null(_db.Ok(servico.ValidarPergunta(codigo, new List<WizardRespostaEscolhida> { Resposta(opcoes[0], 1), Resposta(opcoes[1], 2) })).Model);

                // With one flavour paused the minimum drops to what is still on sale.
                _db.Sql("UPDATE PRODUTODETALHE SET DATAPAUSADO = CURRENT_TIMESTAMP WHERE CODIGO = @p0", atum);
                Assert.True(_db.Ok(servico.PossuiOpcaoIndisponivel(codigo)).Model);
                // With atum paused only frango is on sale, so the minimum offered for sale drops
                // from 2 to 1.
                Assert.Equal(1, _db.Ok(servico.SelecionarPerguntaParaVenda(codigo)).Model.QtdRespostasMin);
                Assert.Null(_db.Ok(servico.ValidarPergunta(codigo, new List<WizardRespostaEscolhida> { Resposta(opcoes[1], 1) })).Model);

                // An unlinked question comes back at the end; a deleted one is no longer offered.
                var vinculo = _db.Ok(servico.VincularPergunta(produto, codigo)).Model;
                var outra = _db.Ok(servico.Salvar(new PerguntaCadastroDto { Descricao = "Borda 4063" })).Model.Value;
                _db.Ok(servico.SalvarOpcaoObservacao(new OpcaoObservacaoDto { CodigoPergunta = outra, Observacao = "Catupiry" }));
                _db.Ok(servico.VincularPergunta(produto, outra));
                // Unlinking removes the question from the product's list, leaving only Borda.
                _db.Ok(servico.DesvincularPergunta(vinculo));
                Assert.Equal(new[] { outra }, _db.Ok(servico.SelecionarCodigoPerguntas(produto)).Model);
                // Relinking reuses the same link code but moves it to ORDEM 3, after the Borda
                // link at 2.
                Assert.Equal(vinculo, _db.Ok(servico.VincularPergunta(produto, codigo)).Model);
                Assert.Equal(3, Convert.ToInt32(Campo("WIZARD", vinculo, "ORDEM")));
                // With frango's option deleted and atum paused, no option is left to list.
                _db.Ok(servico.ExcluirOpcao(opcoes[1]));
                Assert.Empty(_db.Ok(servico.ListarOpcoes(codigo, WizardTiposRespostas.PizzaOuPratao)).Model);
                _db.Ok(servico.Excluir(codigo));
                // A deleted question can no longer be selected.
                Assert.Equal("Esta pergunta foi excluída.", servico.Selecionar(codigo).Message);
                // The deleted question drops out of the product's list.
                Assert.Equal(new[] { outra }, _db.Ok(servico.SelecionarCodigoPerguntas(produto)).Model);
                // An unknown question code fails to delete.
                Assert.False(servico.Excluir(-4060).Success);
            }
        }

        [Fact]
        public void Calcula_o_preco_do_item_por_combo_opcao_do_wizard_e_promocao()
        {
            var variante = Variante("Lasanha 4070", 1, 12.50m, custo: 5m);
            // The promotion is active on Desktop only.
            var promocao = _db.Inserir("INSERT INTO PROMOCAO (NOME, STATUS, DESKTOP, COMANDAMOBILE, CARDAPIODIGITAL, MELDANIA, TOTEM, DATAINSERT) " +
                "VALUES ('Terça 4070', 'Ativa', 1, 0, 0, 0, 0, CURRENT_TIMESTAMP)");
            // An agenda row for each of the seven days, from 00:00 to 23:59:59, keeps the
            // promotion in force for almost the whole of any day the test runs.
            for (var dia = 0; dia < 7; dia++)
                _db.Sql("INSERT INTO PROMOCAOAGENDA (CODIGOPROMOCAO, DIASEMANA, HORAINICIO, HORAFIM, DATAINSERT) VALUES (@p0, @p1, '00:00', '23:59:59', CURRENT_TIMESTAMP)", promocao, dia);
            // A Desconto of 20 on this variant.
            _db.Sql("INSERT INTO PROMOCAOPRODUTODETALHE (CODIGOPROMOCAO, CODIGOPRODUTODETALHE, VALORQTDPROMOCIONAL, TIPO, DATAINSERT) VALUES (@p0, @p1, 20, 'Desconto', CURRENT_TIMESTAMP)", promocao, variante);
            var pergunta = _db.Inserir("INSERT INTO WIZARDPERGUNTAS (DESCRICAO, QTDRESPOSTASMIN, QTDRESPOSTASMAX, QTDITENSMIN, QTDITENSMAX, DATAINSERT) VALUES ('Molho 4070', 0, 1, 0, 0, CURRENT_TIMESTAMP)");
            // A wizard option for the same variant, with promo price 7.777.
            var opcao = _db.Inserir("INSERT INTO WIZARDOPCOES (CODIGOWIZARDPERGUNTA, CODIGOPRODUTODETALHE, QTDMIN, QTDMAX, MULTIPLODE, PRECOPROMO, DATAINSERT) VALUES (@p0, @p1, 0, 1, 0, 7.777, CURRENT_TIMESTAMP)", pergunta, variante);
            var combo = Variante("Combo Família 4071", 4, 50m);
            var comboItem = _db.Inserir("INSERT INTO COMBOITEM (NOME, CODIGOPRODUTODETALHE, DATAINSERT) VALUES ('Prato 4071', @p0, CURRENT_TIMESTAMP)", combo);
            // Inside the combo, 3 units of the variant cost 10 in all.
            _db.Sql("INSERT INTO COMBOITEMOPCAO (CODIGOCOMBOITEM, CODIGOPRODUTODETALHE, QUANTIDADE, PRECONOCOMBO, DATAINSERT) VALUES (@p0, @p1, 3, 10, CURRENT_TIMESTAMP)", comboItem, variante);
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarCalculoPrecoService(null);
                var desktop = _db.Ok(servico.SelecionarPreco(new ItemModel { CodigoProdutoDetalhe = variante, OrigemEnum = PedidoOrigens.Desktop, Quantidade = 1 }, null)).Model;
                // On Desktop the sale price is 12.50, the cost 5, and the promotional price 10,
                // which is 12.50 less 20%.
                Assert.Equal(new decimal?[] { 12.50m, 5m, 10m, promocao }, new decimal?[] { desktop.PrecoVenda, desktop.PrecoCusto, desktop.PrecoVendaPromocional, desktop.CodigoPromocao });
                var totem = _db.Ok(servico.SelecionarPreco(new ItemModel { CodigoProdutoDetalhe = variante, OrigemEnum = PedidoOrigens.Totem, Quantidade = 1 }, null)).Model;
                // The promotion is off for Totem, so there is no promotional price.
                Assert.Null(totem.PrecoVendaPromocional);

                // The option's 7.777 is used as the promotional price.
                var wizard = _db.Ok(servico.SelecionarPreco(new ItemModel { CodigoProdutoDetalhe = variante, CodigoOpcaoWizardSelecionada = opcao, Quantidade = 1 }, null)).Model;
                Assert.Equal(7.78m, wizard.PrecoVendaPromocional); // to the nearest cent
                var itemCombo = new ItemModel { CodigoProdutoDetalhe = variante, TipoItem = PedidoItemTipos.ItemCombo, Quantidade = 3 };
                // 10 ÷ 3 gives 3.33 per unit once the combo's detail is passed as the parent.
                Assert.Equal(3.33m, _db.Ok(servico.SelecionarPreco(itemCombo, combo)).Model.PrecoVendaPromocional);
                // Without the parent, a combo item is refused with this message.
                Assert.StartsWith("É necessário informar o código do produto pai", servico.SelecionarPreco(itemCombo, null).Message);
                Assert.False(servico.SelecionarPreco(new ItemModel { CodigoProdutoDetalhe = -4070 }, null).Success);

                Assert.Equal(5m, _db.Ok(servico.SelecionarPrecoCusto(variante)).Model);
                // A discount of 150 on 10.00 stops at 0.01 instead of going negative.
                Assert.Equal(0.01m, _db.Ok(servico.CalcularPrecoVendaPromo(new PromocaoAtiva { TipoPromo = TiposPromocao.Desconto, ValorQtdPromocional = 150 }, 10m)).Model);
                // A PercentualReajuste of 9.9 on 10.00 yields 9.90.
                Assert.Equal(9.90m, _db.Ok(servico.CalcularPrecoVendaPromo(new PromocaoAtiva { TipoPromo = TiposPromocao.PercentualReajuste, ValorQtdPromocional = 9.9m }, 10m)).Model);
            }
        }

        /// <summary>A controlled variant sold with a recipe of two controlled ingredients, one of them taken off the item.</summary>
        private (int produto, int farinha, int cebola, int item) Venda(string nome, decimal estoqueFarinha, decimal quantidade)
        {
            // The product starts with 5 in stock and the onion with 4; the flour's stock is a
            // parameter.
            var produto = Variante("Esfiha " + nome, 1, 6m, estoque: 5m);
            var farinha = Variante("Farinha " + nome, 2, 0m, estoque: estoqueFarinha);
            var cebola = Variante("Cebola " + nome, 2, 0m, estoque: 4m);
            // The recipe per unit: 0.5 flour and 1 onion.
            _db.Sql("INSERT INTO PRODUTOFICHA (CODIGOPRODUTODETALHE, CODIGOPRODUTODETALHEITEM, QUANTIDADE) VALUES (@p0, @p1, 0.5)", produto, farinha);
            _db.Sql("INSERT INTO PRODUTOFICHA (CODIGOPRODUTODETALHE, CODIGOPRODUTODETALHEITEM, QUANTIDADE) VALUES (@p0, @p1, 1)", produto, cebola);
            // The order and item are inserted directly, without going through the sales hub.
            var pedido = _db.Inserir("INSERT INTO PEDIDOS (NUMERO, DATAABERTURA, NOME, TAG, QUANTIDADEPESSOAS, CODIGOPEDIDOORIGEM) VALUES (4080, CURRENT_TIMESTAMP, '', 'M', 1, 1)");
            var item = _db.Inserir("INSERT INTO ITENSPEDIDO (CODIGOPEDIDO, CODIGOPRODUTODETALHE, NOMEPRODUTO, QUANTIDADE, VALORUNITARIO, DATAHORACADASTRO, CODIGOITEMPEDIDOTIPO) " +
                "VALUES (@p0, @p1, @p2, @p3, 6, CURRENT_TIMESTAMP, 1)", pedido, produto, "Esfiha " + nome, quantidade);
            // The ITEMPEDIDOFICHA row takes the onion off this item, so a sale leaves the onion's
            // stock alone.
            _db.Sql("INSERT INTO ITEMPEDIDOFICHA (CODIGOITEMPEDIDO, CODIGOPRODUTODETALHE, CODIGOCOLABORADOR, DATAINSERT) VALUES (@p0, @p1, 1, CURRENT_TIMESTAMP)", item, cebola);
            // Returns the codes of the product, flour and onion variants and of the item.
            return (produto, farinha, cebola, item);
        }

        private decimal Estoque(int codDetalhe) => Convert.ToDecimal(Campo("PRODUTODETALHE", codDetalhe, "ESTOQUEATUAL"));

        [Fact]
        public void Venda_baixa_o_estoque_da_variante_e_dos_insumos_e_a_devolucao_repoe()
        {
            var (produto, farinha, cebola, item) = Venda("4080", 10m, 2m);
            var codUsuario = _db.Usuario("estoque4080");
            using (var fabrica = _db.Fabrica())
            {
                var servico = fabrica.CriarEstoqueService(null);
                // Selling 2 takes the product from 5 to 3 and the flour from 10 to 10 − 2 × 0.5 =
                // 9, while the onion stays at 4.
                _db.Ok(servico.LancarSaida(item, new LancamentoEstoqueParam { CodigoUsuario = codUsuario }));
                Assert.Equal(new[] { 3m, 9m, 4m }, new[] { Estoque(produto), Estoque(farinha), Estoque(cebola) });
                // The product's movement records type S, start 5, quantity −2, end 3, and the
                // user.
                Assert.Equal($"S|5.0000|-2.0000|3.0000|{codUsuario}", _db.Sql("SELECT TIPO || '|' || QTDINICIAL || '|' || QTD || '|' || QTDFINAL || '|' || CODIGOUSUARIO " +
                    "FROM ESTOQUEMOVIMENTACAO WHERE CODIGOITEMPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1", item, produto));
                Assert.StartsWith("Venda de Esfiha 4080 do pedido ", _db.Sql("SELECT OBSERVACAO FROM ESTOQUEMOVIMENTACAO WHERE CODIGOITEMPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1", item, farinha).ToString());

                // The return puts back what the sale took: the product goes back to 5 and the
                // flour to 10.
                _db.Ok(servico.LancarDevolucao(item, new LancamentoEstoqueDevolucaoParam { CodigoUsuario = codUsuario, Observacao = "Cliente desistiu" }));
                Assert.Equal(new[] { 5m, 10m }, new[] { Estoque(produto), Estoque(farinha) });
                var saida = Convert.ToInt32(_db.Sql("SELECT CODIGO FROM ESTOQUEMOVIMENTACAO WHERE CODIGOITEMPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1 AND TIPO = 'S'", item, farinha));
                // The flour's return is a D row of 1, the 2 × 0.5 that was taken, pointing at the
                // sale movement through CODIGOMOVIMENTACAOESTORNO.
                Assert.Equal($"D|1.0000|{saida}|Cliente desistiu", _db.Sql("SELECT TIPO || '|' || QTD || '|' || CODIGOMOVIMENTACAOESTORNO || '|' || OBSERVACAO FROM ESTOQUEMOVIMENTACAO " +
                    "WHERE CODIGOITEMPEDIDO = @p0 AND CODIGOPRODUTODETALHE = @p1 AND TIPO = 'D'", item, farinha));
                // An unknown item fails.
                Assert.False(servico.LancarSaida(-4080, new LancamentoEstoqueParam()).Success);
            }
        }

        [Fact]
        public void Saida_sem_estoque_de_insumo_e_recusada_sem_gravar_nada()
        {
            // Writes one boolean setting, updating the row that matches PARAMETRO or inserting one
            // when there is none.
            const string Gravar = "UPDATE OR INSERT INTO CONFIGURACAO (PARAMETRO, VALOR, TIPO, GRUPO, DATAINSERT) VALUES (@p0, @p1, 'boolean', 'Produtos e Estoque', CURRENT_TIMESTAMP) MATCHING (PARAMETRO)";
            // The current values are kept, with true taken where a setting is absent, so finally
            // can restore them.
            var antes = new[] { "PermiteEstoqueNegativoInsumos", "PermiteEstoqueNegativoProdutos" }.Select(p => _db.Sql("SELECT VALOR FROM CONFIGURACAO WHERE PARAMETRO = @p0", p) as string ?? "true").ToArray();
            // Ingredients may not go negative, while products may.
            _db.Sql(Gravar, "PermiteEstoqueNegativoInsumos", "false");
            _db.Sql(Gravar, "PermiteEstoqueNegativoProdutos", "true");
            // Selling 2 needs 2 × 0.5 = 1 of flour, but only 0.5 is in stock.
            var (produto, farinha, _, item) = Venda("4090", 0.5m, 2m);
            // A second sale whose flour stock of 10 is ample.
            var (outro, _, _, outroItem) = Venda("4091", 10m, 1m);
            // The try statement is the body of the using, so finally restores the settings before
            // the factory is disposed.
            using (var fabrica = _db.Fabrica())
            try
            {
                var servico = fabrica.CriarEstoqueService(null);
                // The refusal names the ingredient that is short.
                Assert.Equal("Estoque insuficiente: Farinha 4090", servico.LancarSaida(item, new LancamentoEstoqueParam()).Message);
                // A later sale on the same connection must not carry the refused one along.
                _db.Ok(servico.LancarSaida(outroItem, new LancamentoEstoqueParam()));
                // The other product went from 5 to 4.
                Assert.Equal(4m, Estoque(outro));
                // The refused sale moved nothing: the product stays at 5, the flour at 0.5, and no
                // movement rows exist for its item.
                Assert.Equal(new[] { 5m, 0.5m }, new[] { Estoque(produto), Estoque(farinha) });
                Assert.Equal(0, Convert.ToInt32(_db.Sql("SELECT COUNT(*) FROM ESTOQUEMOVIMENTACAO WHERE CODIGOITEMPEDIDO = @p0", item)));
            }
            finally
            {
                _db.Sql(Gravar, "PermiteEstoqueNegativoInsumos", antes[0]); // the shared database keeps its settings
                _db.Sql(Gravar, "PermiteEstoqueNegativoProdutos", antes[1]);
            }
        }
    }
}
