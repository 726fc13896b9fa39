/*
 * Serves the question wizard that runs while a product-detail is sold. It reads questions
 * (WIZARDPERGUNTAS) and their options (WIZARDOPCOES), builds the customer instruction text and
 * checks a customer's chosen answers against the question's limits. It also manages the links
 * (WIZARD rows) between questions and product-details, including their display order and copying
 * them to other sizes. Deletion is soft: DATADELETE gets the server time, and reads filter on
 * DATADELETE == null. Links, options and question edits post entries to the catalog
 * synchronization queue built by SrvFactory, and the Sincronizacao region turns queued messages
 * back into ItemGroup and ItemOptionGroup payloads. Each public method catches its exceptions and
 * returns them inside a response object instead of throwing.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.Common.Db;
using Consumer.ServiceAbstractions;
using Consumer.ServiceAbstractions.Repositories.WizardModels;
using Consumer.ServiceAbstractions.Services.Geral;
using FilaSincronizacaoModels = Consumer.ServiceAbstractions.Services.Geral.FilaSincronizacaoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.WizardModels;
using Consumer.Services.V20.Produtos.Mappers;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Consumer.Services.V20.Produtos
{
    public partial class PerguntaService : ServiceUnit, IPerguntaService
    {
        // retorna instruções de seleção da pergunta baseada na regra de (quantidades obrigatórias)
        private string ObterInstrucoesInternal(PerguntaModel pergunta)
        {
            // Starts empty and is filled by exactly one of the three branches below, chosen by
            // QtdRespostasMin: zero, different from the maximum, or equal to it.
            string retorno = "";
            // escolhaMin is "(Opcional)" only when both the answer minimum and the item minimum
            // are zero. Otherwise it quotes QtdRespostasMin even when only QtdItensMin is set.
            // Example: QtdRespostasMin 2 gives "(mínimo 2 obrigatório)"; QtdRespostasMin 0 with
            // QtdItensMin 3 gives "(mínimo 0 obrigatório)".
            string escolhaMin = (pergunta.QtdRespostasMin == 0 && pergunta.QtdItensMin == 0) ? "(Opcional)" : $"(mínimo {pergunta.QtdRespostasMin} obrigatório)";
            // Same test as escolhaMin, but it quotes the item minimum. It is only appended after
            // an item range "de X a Y quantidades" in the two lower branches.
            string qtdMin = (pergunta.QtdRespostasMin == 0 && pergunta.QtdItensMin == 0) ? "(Opcional)" : $"(mínimo {pergunta.QtdItensMin} obrigatório)";
            // Singular "item" when the answer minimum is exactly 1, plural otherwise. It stays
            // empty when the minimum is zero, and only the exact-count branch uses it.
            string itensMin = "";
            if (pergunta.QtdRespostasMin > 0)
                itensMin = (pergunta.QtdRespostasMin == 1 ? "item" : "itens");
            // Same rule as itensMin, keyed on the answer maximum; only the range branch uses it.
            string itensMax = "";
            if (pergunta.QtdRespostasMax > 0)
                itensMax = (pergunta.QtdRespostasMax == 1 ? "item" : "itens");
            //
            if(pergunta.QtdRespostasMin == 0)
            {
                // With no answer minimum and no maximums, the text is escolhaMin alone, which is
                // "(Opcional)" unless an item minimum exists.
                if (pergunta.QtdRespostasMax == 0 && pergunta.QtdItensMax == 0)
                    return  (escolhaMin);
                // Optional question with a cap. Example: QtdRespostasMin 0, QtdItensMin 0,
                // QtdRespostasMax 3, QtdItensMax 5 gives "(Opcional) Escolha no máximo 3 itens e
                // defina no máximo 5 quantidades.". A maximum of 1 gives the singular "item".
                retorno = $"{escolhaMin} Escolha no máximo {pergunta.QtdRespostasMax} {(pergunta.QtdRespostasMax > 1 ? "itens" : "item")}";
                // The item-quantity clause is added only when an item maximum exists; otherwise
                // the sentence ends after the answer cap, with no period.
                if (pergunta.QtdItensMax > 0)
                    retorno += ($" e defina no máximo {pergunta.QtdItensMax} {(pergunta.QtdItensMax > 1 ? "quantidades" : "quantidade")}.");
            }
            else if(pergunta.QtdRespostasMin != pergunta.QtdRespostasMax)
            {
                // A range of answers. Example: min 1, max 3, no item limits gives "Escolha de 1 a
                // 3 itens (mínimo 1 obrigatório)". The item clauses below are added only when
                // QtdItensMin is positive, so an item maximum without an item minimum never
                // appears here.
                retorno = $"Escolha de {pergunta.QtdRespostasMin} a {pergunta.QtdRespostasMax} {itensMax} {escolhaMin}";
                // The item minimum equals the item maximum, so a fixed total is required. Example:
                // 4 and 4 appends " e defina um total de 4 quantidades obrigatórias.".
                if (pergunta.QtdItensMin > 0 && pergunta.QtdItensMin == pergunta.QtdItensMax)
                    retorno += $" e defina um total de {pergunta.QtdItensMin} {(pergunta.QtdItensMin > 1 ? "quantidades obrigatórias" : "quantidade obrigatória")}.";
                // The item bounds differ. Example: item min 2, item max 6 appends " e defina um
                // total de 2 a 6 quantidades (mínimo 2 obrigatório)", where the parenthesis comes
                // from escolhaMin's sibling qtdMin.
                if (pergunta.QtdItensMin > 0 && pergunta.QtdItensMin != pergunta.QtdItensMax)
                    retorno += $" e defina um total de {pergunta.QtdItensMin} a {pergunta.QtdItensMax} {(pergunta.QtdItensMin >= 1 ? "quantidades" : "quantidade")} {qtdMin}";

            }
            else
            {
                // Reached only when the answer minimum is positive and equals the maximum.
                // Example: 2 and 2 gives "Escolha 2 itens obrigatórios"; 1 and 1 gives "Escolha 1
                // item obrigatório". The item clauses follow the same two rules as the range
                // branch.
                retorno = $"Escolha {pergunta.QtdRespostasMin} {itensMin} {(pergunta.QtdRespostasMin > 1 ? "obrigatórios" : "obrigatório")}";
                if (pergunta.QtdItensMin > 0 && pergunta.QtdItensMin == pergunta.QtdItensMax)
                    retorno += $" e defina um total de {pergunta.QtdItensMin} {(pergunta.QtdItensMin > 1 ? "quantidades obrigatórias" : "quantidade obrigatória")}.";
                if (pergunta.QtdItensMin > 0 && pergunta.QtdItensMin != pergunta.QtdItensMax)
                    retorno += $" e defina um total de {pergunta.QtdItensMin} a {pergunta.QtdItensMax} {(pergunta.QtdItensMin >= 1 ? "quantidades" : "quantidade")} {qtdMin}";

            }
            // The text reflects whatever minimums the model holds at call time, so callers that
            // lower minimums first, such as MapearParaVenda, get text that matches the lowered
            // values.
            return retorno;
        }

        // retorna lista com os códigos das perguntas disponiveis da tabela WIZARD
        public ListResponse<int> SelecionarCodigoPerguntas(int codProdutoDetalhe)
        {
            // A question code is returned only when its link to this product-detail is active, the
            // question itself is not deleted, and at least one active option is either free text
            // (no product-detail) or points to a product-detail that is not paused. Results come
            // back in ascending ORDEM, the display order of the links.
            var select = new EFSelectParam<WIZARD>()
            {
                //JOIN RELACIONAMENTOS
                Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                        && r.DATADELETE == null
                        && (r.WIZARDPERGUNTAS.DATADELETE == null)
                        && (r.WIZARDPERGUNTAS.WIZARDOPCOES.Any(x => x.DATADELETE == null && (x.CODIGOPRODUTODETALHE == null || x.PRODUTODETALHE.DATAPAUSADO == null))),
                // CONFIGURA O SELECT PARA RETORNAR EM ORDEM (ASC)
                Order = (r) => r.OrderBy(s => s.ORDEM)
            };
            // The empty response is replaced on both paths: by the filled list, or by a response
            // carrying the exception.
            var retorno = new ListResponse<int>();
            try
            {
                List<int> listaResultado = new List<int>();
                //
                foreach (var row in Options.Unit.Wizard.Select(select))
                {
                    // The collected value is the question code (CODIGOWIZARDPERGUNTA), not the
                    // link's own CODIGO, so callers pass these codes to SelecionarPergunta and the
                    // other question-level methods.
                    listaResultado.Add(row.CODIGOWIZARDPERGUNTA);
                }

                retorno = new ListResponse<int>(listaResultado);
            }
            catch (Exception ex)
            {
                // A query failure is not rethrown; the caller must inspect the response for the
                // error.
                retorno = new ListResponse<int>(ex);
            }
            return retorno;
        }

        /// <summary>
        /// Takes the answer type of the whole question from the single active option that FindFirst
        /// returns. Product type 1 or 5 gives PizzaOuPratao, type 3 gives Bebida, any other product
        /// gives Aleatoria, and an option with no product-detail gives Livre (the customer writes
        /// the answer).
        /// </summary>
        private WizardTiposRespostas VerificarTipoResposta(int codPergunta)
        {
            // Aleatoria is the result when the question has no active option at all.
            WizardTiposRespostas retorno = WizardTiposRespostas.Aleatoria;
            var filter = new EFFilterParam<WIZARDOPCOES>()
            {
                Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta && r.DATADELETE == null
            };
            // No ordering is given to the filter, so the deciding option is whichever row the
            // query yields first.
            var row = Options.Unit.WizardOpcao.FindFirst(filter);
            if (row != null)
            {
                // verifica o tipo de resposta
                if (row.CODIGOPRODUTODETALHE.HasValue)
                {
                    // Pizza ou Pratão
                    if (row.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 1 || row.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 5) 
                        retorno = WizardTiposRespostas.PizzaOuPratao;
                    // Bebidas 
                    else if (row.PRODUTODETALHE.PRODUTOS.CODIGOPRODUTOTIPO == 3) 
                        retorno = WizardTiposRespostas.Bebida;
                    else
                        retorno = WizardTiposRespostas.Aleatoria;
                }
                // Cliente escreve a descrição
                else
                    retorno = WizardTiposRespostas.Livre;

            }
            // The returned type later decides, in CriarSelectOpcoesDisponiveis, whether options
            // with deleted or paused product-details are filtered out.
            return retorno;
        }

        // BUSCA A PERGUNTA DA TABELA WIZARDPERGUNTAS, COM O TIPO DE RESPOSTA E AS INSTRUÇÕES
        public SingleResponse<PerguntaModel> SelecionarPergunta(int codPergunta)
        {
            // Returns the question with its stored minimums; unlike SelecionarPerguntaParaVenda,
            // nothing here lowers them to the options that are actually available.
            try
            {
                var dbreg = Options.Unit.WizardPergunta.Find(codPergunta);
                // The missing-key exception is caught below and handed back inside the response. A
                // soft-deleted question is still returned, because DATADELETE is not checked here.
                if (dbreg == null)
                    throw new DBKeyNotFoundException(codPergunta.ToString());

                // converte em model
                var retorno = MapperWizardPergunta.Map(dbreg);

                // Instructions read only the quantity fields, so the answer type does not affect
                // the text built on the next line.
                retorno.TipoResposta = VerificarTipoResposta(codPergunta);
                // Example: stored QtdRespostasMin 3 is shown as required here, even if only 2
                // options remain available.
                retorno.Instrucoes = ObterInstrucoesInternal(retorno);

                return new SingleResponse<PerguntaModel>(retorno);
            }
            catch (System.Exception ex)
            {
                return new SingleResponse<PerguntaModel>(ex);
            }
        }

        /// <summary>
        /// The sale-mode lookup: MapearParaVenda adds the answer type, lowers the minimums to the
        /// available options and builds the instructions from them.
        /// </summary>
        public SingleResponse<PerguntaModel> SelecionarPerguntaParaVenda(int codPergunta)
        {
            try
            {
                var dbreg = Options.Unit.WizardPergunta.Find(codPergunta);
                // An unknown code raises DBKeyNotFoundException, which is logged and returned as
                // an error response.
                if (dbreg == null) throw new DBKeyNotFoundException(codPergunta.ToString());

                return new SingleResponse<PerguntaModel>(MapearParaVenda(dbreg));
            }
            catch (Exception ex)
            {
                // Logger may be null; logging is then skipped and the error is still returned.
                Logger?.WriteException(ex);
                return new SingleResponse<PerguntaModel>(ex);
            }
        }

        // Carrega uma pergunta num PerguntaModel em modo "venda": tipo de resposta + opções
        // disponíveis + mínimos ajustados às opções disponíveis (uma pergunta cujo mínimo ficaria
        // inatingível vira livre, para nunca bloquear a venda).
        private PerguntaModel MapearParaVenda(WIZARDPERGUNTAS dbreg)
        {
            // A new model is built from the entity, so the adjustments below change only this
            // model and never the stored question.
            var retorno = MapperWizardPergunta.Map(dbreg);

            // The type has to be known before the options query, because
            // CriarSelectOpcoesDisponiveis only excludes deleted or paused product-details for
            // PizzaOuPratao and Bebida.
            retorno.TipoResposta = VerificarTipoResposta(dbreg.CODIGO);

            // busca as opções disponíveis (não inclui as indisponíveis)
            var opcoes = Options.Unit.WizardOpcao.Select(CriarSelectOpcoesDisponiveis(dbreg.CODIGO, retorno.TipoResposta)).ToList();
            // Must run before the instructions are built so the text states the reachable
            // minimums. Example: QtdRespostasMin 3 with only 2 available options becomes 2, and
            // the text reads "Escolha de 2 a …" instead of demanding 3.
            AjustarMinimosAsOpcoesDisponiveis(retorno, opcoes);

            // The same adjusted model feeds ValidarPergunta, so what the customer reads and what
            // is checked always agree.
            retorno.Instrucoes = ObterInstrucoesInternal(retorno);

            return retorno;
        }

        // Ajusta os totais mínimos de uma pergunta para o que é possível atender com as opções
        // realmente disponíveis. Mínimos inatingíveis são reduzidos — e no limite
        // chegam a 0, tornando a pergunta livre — de modo que a falta de opções nunca impeça o
        // cliente de finalizar a venda.
        internal static void AjustarMinimosAsOpcoesDisponiveis(PerguntaModel modelo, List<WIZARDOPCOES> opcoes)
        {
            // Can only lower the minimum, never raise it. Example: 3 with 2 options gives 2; with
            // no available options it gives 0, which makes the question optional. The cast back to
            // short cannot overflow, because the result never exceeds the original short.
            modelo.QtdRespostasMin = (short)Math.Min(modelo.QtdRespostasMin, opcoes.Count);
            // Example: QtdItensMin 10 with product options of QTDMAX 3 and 4 plus one free-text
            // option gives a reachable total of 3+4+1 = 8, so the minimum becomes 8. When the
            // total is unlimited (decimal.MaxValue), the minimum is kept. Maximums are left
            // untouched.
            modelo.QtdItensMin = Math.Min(modelo.QtdItensMin, CalcularTotalItensPermitidos(opcoes));
        }

        // Total máximo de itens que a pergunta pode entregar: opções com item vinculado usam o
        // QtdMax próprio; opções sem item vinculado representam um item cada.
        // Retorna decimal.MaxValue quando o total é ilimitado.
        private static decimal CalcularTotalItensPermitidos(List<WIZARDOPCOES> opcoes)
        {
            // A product option whose QTDMAX is zero or negative has no per-option cap, so the
            // question's item total cannot be bounded.
            if (opcoes.Any(o => o.CODIGOPRODUTODETALHE.HasValue && o.QTDMAX <= 0))
                return decimal.MaxValue;

            // Free-text options count as one item each. An empty list sums to 0, which drives
            // QtdItensMin to 0.
            return opcoes.Sum(o => o.CODIGOPRODUTODETALHE.HasValue ? o.QTDMAX : 1m);
        }

        /// <summary>
        /// Plain mapping of one option by its own code. It does no availability check, no price
        /// formatting, and it returns soft-deleted options as well.
        /// </summary>
        public SingleResponse<PerguntaOpcaoModel> SelecionarOpcao(int codOpcao)
        {
            try
            {
                // The missing-key exception is caught below and returned in the response.
                var dbreg = Options.Unit.WizardOpcao.Find(codOpcao);
                if (dbreg == null)
                    throw new DBKeyNotFoundException(codOpcao.ToString());
                return new SingleResponse<PerguntaOpcaoModel>(MapperWizardOpcao.Map(dbreg));
            }
            catch (System.Exception ex)
            {
                return new SingleResponse<PerguntaOpcaoModel>(ex);
            }
        }

        /// <summary>
        /// Builds the single availability rule shared by MapearParaVenda (to count options when
        /// lowering minimums) and the sale overload of ListarOpcoes (to list them), so counted and
        /// listed options are the same set.
        /// </summary>
        private EFSelectParam<WIZARDOPCOES> CriarSelectOpcoesDisponiveis(int codPergunta, WizardTiposRespostas tipoResposta)
        {
            var select = new EFSelectParam<WIZARDOPCOES>()
            {
                //JOIN RELACIONAMENTOS
                Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta && r.DATADELETE == null
            };
            // Se for tipo pizza/pratão ou bebida, descarta as opções com produto-detalhe excluído ou pausado
            if (tipoResposta == WizardTiposRespostas.PizzaOuPratao || tipoResposta == WizardTiposRespostas.Bebida)
            {
                // And composes the two expressions into one filter. Free-text and Aleatoria
                // questions keep their options even when a linked product-detail is paused or
                // deleted.
                select.Filter = select.Filter.And(r => (r.PRODUTODETALHE.DATADELETE == null) && (r.PRODUTODETALHE.DATAPAUSADO == null));
            }
            return select;
        }

        // BUSCA SEMPRE O PERGUNTAS RETIRANDO AS INDISPONIVEIS
        public ListResponse<PerguntaOpcaoModel> ListarOpcoes(int codPergunta, CALVONO.Consumer.Data.Entities.WizardTiposRespostas tipoResposta)
        {
            try
            {
                // Starts from the same filter that MapearParaVenda used to lower the minimums.
                var select = CriarSelectOpcoesDisponiveis(codPergunta,tipoResposta);
                // CONFIGURA O SELECT PARA RETORNAR EM ORDEM (ASC)
                select.Order = (r) => r.OrderBy(o => o.CODIGO);
                // Pré-carrega o produto-detalhe da opção
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE);
                //Listar opcoes
                var listaResposta = new List<PerguntaOpcaoModel>();
                // PRODUTODETALHE is loaded with each option, so the name and price reads in the
                // loop have their data at hand.
                foreach (var row in Options.Unit.WizardOpcao.Select(select))
                {
                    // PrecoDescricao starts empty, so free-text options show no price text.
                    // RespostaDescricao defaults to the option's own observation text.
                    var model = MapperWizardOpcao.Map(row);
                    model.PrecoDescricao = "";
                    model.RespostaDescricao = model.Observacao;
                    if (row.CODIGOPRODUTODETALHE.HasValue)
                    {
                        // For product options, the displayed answer becomes the product-detail's
                        // extended name with size, replacing the stored observation.
                        model.CodigoProduto = row.PRODUTODETALHE.CODIGOPRODUTO;
                        model.Observacao = row.PRODUTODETALHE.NomeExtendidoTamanho;
                        model.RespostaDescricao = model.Observacao;
                        // PrecoVendaProduto always carries the product-detail's list price,
                        // whatever the promotion.
                        model.PrecoVendaProduto = row.PRODUTODETALHE.PRECOVENDA;
                        // Three price texts, using the current culture's "n2" number format.
                        // Example: list 30, no promo gives "30.00"; list 30, promo 25 gives "De
                        // 30.00 por 25.00"; promo 35 (not below list) gives "35.00". Separators
                        // follow the culture.
                        if (model.PrecoPromo == null)
                            model.PrecoDescricao = $"{row.PRODUTODETALHE.PRECOVENDA:n2}";
                        else if (model.PrecoPromo < row.PRODUTODETALHE.PRECOVENDA)
                            model.PrecoDescricao = $"De {row.PRODUTODETALHE.PRECOVENDA:n2} por {model.PrecoPromo.Value:n2}";
                        else
                            model.PrecoDescricao = $"{model.PrecoPromo.Value:n2}";
                        // Se PrecoPromo for nulo, atribui o preço de venda do produto
                        if(model.PrecoPromo == null)
                            model.PrecoVenda = row.PRODUTODETALHE.PRECOVENDA;
                    }
                    else
                        model.PrecoVenda = model.PrecoPromo;

                    // Rows keep ascending CODIGO order, set on the select above.
                    listaResposta.Add(model);
                }
                // Options whose product-detail is unavailable never appear, because they were
                // dropped by the shared filter.
                return new ListResponse<PerguntaOpcaoModel>(listaResposta);
            }
            catch (Exception ex)
            {
                return new ListResponse<PerguntaOpcaoModel>(ex);
            }
        }

        // Retorna indicação se há alguma opção da pergunta com vínculo a um produto-detalhe inativo (excluído ou pausado)
        public SingleResponse<bool> PossuiOpcaoIndisponivel(int codPergunta)
        {
            try
            {
                // This is the opposite of the availability rule used for sale: it matches active
                // options that point to a product-detail that is deleted or paused. Free-text
                // options never count.
                var filter = new EFFilterParam<WIZARDOPCOES>()
                {
                    Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta
                            && r.DATADELETE == null
                            && r.CODIGOPRODUTODETALHE != null
                            && (r.PRODUTODETALHE.DATADELETE != null || r.PRODUTODETALHE.DATAPAUSADO != null)
                };
                // Exists only checks for a match and loads no rows.
                var possuiIndisponivel = Options.Unit.WizardOpcao.Exists(filter);
                return new SingleResponse<bool>(possuiIndisponivel);
            }
            catch (Exception ex)
            {
                // A query failure is logged and returned; the caller must not read the Model as
                // "no unavailable options" in that case.
                Logger?.WriteException(ex);
                return new SingleResponse<bool>(ex);
            }
        }

        /// <summary>
        /// Verifica se o produto detalhe possui wizard associado em PRODUTODETALHEWIZARD.
        /// Retorna SingleResponse com o resultado direto da consulta: true se existir, false caso contrario.
        /// </summary>
        public SingleResponse<bool?> VerificarWizardHabilitado(int codProdutoDetalhe)
        {
            try
            {
                // PRODUTODETALHEWIZARD is found by the product-detail code, the same key
                // VincularInterno uses when it creates that row. On success the Model is true or
                // false; it is never null.
                var exists = Options.Unit.ProdutoDetalheWizard.Find(codProdutoDetalhe) != null;
                return new SingleResponse<bool?>(exists);
            }
            catch (Exception ex)
            {
                // On error the Model stays unset and the exception travels in the response.
                return new SingleResponse<bool?>(ex);
            }
        }

        // Retorna instruções para resposta
        public SingleResponse<string> ObterInstrucoes(int codPergunta)
        {
            try
            {
                // Uses the stored minimums, not the sale-adjusted ones; compare
                // SelecionarPerguntaParaVenda.
                var dbreg = Options.Unit.WizardPergunta.Find(codPergunta);
                // This path throws KeyNotFoundException, not DBKeyNotFoundException; it is caught
                // below the same way.
                if (dbreg == null) throw new KeyNotFoundException();
                // converte em model
                var model = MapperWizardPergunta.Map(dbreg);
                // Returns only the text, without the answer type or options.
                return new SingleResponse<string>(ObterInstrucoesInternal(model));
            }
            catch (Exception ex)
            {
                return new SingleResponse<string>(ex);
            }
        }

        /// <summary>
        /// Returns the messages for one chosen answer measured against its option's QTDMAX; an
        /// empty list means the quantity is acceptable. A null Quantidade never triggers a message,
        /// because comparisons with null are false in C#.
        /// </summary>
        private List<string> ValidarOpcaoInternal(int codOpcao, WizardRespostaEscolhida respostaEscolhida)
        {
            // qtdmin is the quantity above which a single-item option complains. Example: QTDMAX 1
            // and Quantidade 2 yields both "…: Escolha apenas um item." and "…: Escolha no máximo
            // 1 itens.", since both tests pass.
            const int qtdmin = 1;
            // Messages are prefixed with the product-detail's extended name, or with the option's
            // observation when the option has no product-detail. A QTDMAX of zero or less means no
            // per-option limit, so no message is produced.
            List<string> lista = new List<string>();
            //
            var dbreg = Options.Unit.WizardOpcao.Find(codOpcao);
            // An unknown option code throws. Inside ValidarPergunta this ends the whole
            // validation, and the exception is returned instead of the message list.
            if (dbreg == null)
                throw new DBKeyNotFoundException(codOpcao.ToString());
            // Exibe Descrição
            string descricao = dbreg.PRODUTODETALHE?.NomeExtendido ?? dbreg.OBSERVACAO;
            // Se o QTDMAX maior que 0, então há restriçoes a respostas elegiveis à pergunta.
            if (dbreg.QTDMAX > 0)
            {
                //verifica se quantidade  da resposta escolhida é superior a 1
                if (respostaEscolhida.Quantidade > qtdmin && dbreg.QTDMAX == 1)
                    lista.Add($"{descricao}: Escolha apenas um item.");
                //verifica se quantidade da resposta escolhida é superior ao máximo da opção
                if (respostaEscolhida.Quantidade > dbreg.QTDMAX)
                    lista.Add($"{descricao}: Escolha no máximo {dbreg.QTDMAX} itens.");
            }
            //
            return lista;
        }

        // Valida lista de opções escolhidas. Se Ok retorna SingleResponse.Model = null. Caso contrario,  SingleResponse.Model = false  e  SingleResponse.Response= ListaDescricaoErrors
        public SingleResponse<bool?> ValidarPergunta(int codPergunta, List<WizardRespostaEscolhida> respostasEscolhidas)
        {
            // Every rule that fails adds its own message; checking does not stop at the first
            // failure.
            List<string> lista = new List<string>();

            try
            {
                // SELECIONA OS DADOS DA PERGUNTA
                var dbreg = Options.Unit.WizardPergunta.Find(codPergunta);
                // MapearParaVenda is used so the limits checked are the minimums lowered to the
                // available options, matching the instructions the customer saw.
                if (dbreg == null) throw new DBKeyNotFoundException(codPergunta.ToString());
                // converte em model
                var model = MapearParaVenda(dbreg);
                //
                string plural = "item";
                // The word follows the minimum: a minimum of 1 gives "Selecione no mínimo 1
                // item.", a minimum of 3 gives "itens". The "{0:#}" format is safe here because
                // each message is only built when its value is positive.
                if (model.QtdRespostasMin > 1) plural = "itens";
                //
                string pluralMax = "item";
                // pluralMax follows the maximum the same way. Next, an answer counts as chosen
                // when Quantidade is null or positive, so a zero quantity is not a choice, and
                // qtdTotal adds the quantities with null counted as 1. Example: quantities null,
                // 2, 0 give escolhidos 2 and qtdTotal 3. A null list gives 0 and 0.
                if (model.QtdRespostasMax > 1) pluralMax = "itens";
                //
                int escolhidos = (respostasEscolhidas != null) ? respostasEscolhidas.Count(r => (r.Quantidade == null) || ((r.Quantidade ?? 0) > 0)) : 0;
                //
                int qtdTotal = (respostasEscolhidas != null) ? respostasEscolhidas.Sum(r => r.Quantidade.ToInt32OrNull() ?? 1) : 0;
                //
                if (model.QtdRespostasMin > 0 && escolhidos < model.QtdRespostasMin)
                    lista.Add(string.Format("Selecione no mínimo {0:#} {1}.", model.QtdRespostasMin, plural));
                //
                if (model.QtdRespostasMax > 0 && escolhidos > model.QtdRespostasMax)
                    lista.Add(string.Format("Selecione no máximo {0:#} {1}.", model.QtdRespostasMax, pluralMax));
                //
                if (model.QtdItensMin > 0 && qtdTotal < model.QtdItensMin)
                    lista.Add(string.Format("Escolha no mínimo {0:#} itens.", model.QtdItensMin));
                //
                if (model.QtdItensMax > 0 && qtdTotal > model.QtdItensMax)
                    lista.Add(string.Format("Escolha no máximo {0:#} itens.", model.QtdItensMax));
                //
                if (respostasEscolhidas != null && respostasEscolhidas.Any())
                {
                    // Per-option limits are checked after the question-level ones, so their
                    // messages come last in the list.
                    foreach (var item in respostasEscolhidas)
                    {
                        // Each answer is validated against its own option row; an answer with zero
                        // quantity is still checked here even though it was not counted as chosen.
                        var listaValidacao = ValidarOpcaoInternal(item.CodigoOpcao.Value, item);
                        if (listaValidacao.Any()) { lista.AddRange(listaValidacao); }
                    }
                }

                // Contract: Model stays null when everything passes; it is false, with
                // ErrorMessages set, when any rule fails. A thrown exception yields an error
                // response instead.
                var retorno = new SingleResponse<bool?>();
                if (lista.Any())
                {
                    retorno.Model = false;
                    retorno.ErrorMessages = lista;
                }

                // Callers must test Model == false rather than Model == true, because a valid
                // answer set leaves Model null.
                return retorno;

            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<bool?>(ex);
            }
        }
        //'-----------------------
        //'Associação da pergunta ao produto-detalhe
        //'-----------------------

        // Filtro base para contar os vínculos ATIVOS de uma pergunta, excluindo vínculos de produtos-detalhe
        // excluídos.
        private EFFilterParam<WIZARD> CriarFiltroVinculosAtivos(int codPergunta)
        {
            // The link must be active and its product-detail not deleted. The question's own
            // DATADELETE and paused product-details are not checked. Sharing this filter keeps
            // ContarVinculos and ListarVinculos consistent.
            return new EFFilterParam<WIZARD>
            {
                Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta
                        && r.DATADELETE == null
                        && r.PRODUTODETALHEWIZARD.PRODUTODETALHE.DATADELETE == null
            };
        }

        // Conta os vínculos ATIVOS de uma pergunta em produtos-detalhe (vínculos de produtos excluídos não contam)
        public SingleResponse<int> ContarVinculos(int codPergunta)
        {
            try
            {
                // Count runs in the database; no rows are materialized.
                return new SingleResponse<int>(Options.Unit.Wizard.Count(CriarFiltroVinculosAtivos(codPergunta)));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        // Lista os vínculos ATIVOS de uma pergunta em produtos-detalhe (produto, tamanho e respectiva pizza)
        public ListResponse<VinculoPerguntaModel> ListarVinculos(int codPergunta)
        {
            try
            {
                // Reuses only the Filter of the shared filter object, with no explicit ordering.
                var select = new EFSelectParam<WIZARD>
                {
                    Filter = CriarFiltroVinculosAtivos(codPergunta).Filter
                };
                // Product data is loaded with each link so MapperWizard.MapToVinculoModel can read
                // product and size without extra queries.
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE.PRODUTOS);
                // The custom product of the size, such as the pizza of a pizza size, is loaded as
                // well for the mapper.
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE.PRODUTOTAMANHO.PRODUTOPERSONALIZADO);
                return new ListResponse<VinculoPerguntaModel>(
                    Options.Unit.Wizard.Select(select, MapperWizard.MapToVinculoModel));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<VinculoPerguntaModel>(ex);
            }
        }

        // Lista os produtos-detalhe elegíveis para virar uma OPÇÃO de pergunta — Bebida ou Pizza/Pratão — sinalizando
        // quais já são opção da pergunta.
        public ListResponse<OpcaoProdutoSelecaoModel> ListarProdutosParaOpcao(int codPergunta, ProdutoTipos tipo)
        {
            // Products sold by the kilo or by the litre are excluded; the filter compares these
            // unit codes against each product's unit code.
            var unidades = new string[] { UnidadesComercializacao.Quilo, UnidadesComercializacao.Litro };
            try
            {
                // Bebida (3) ou Pizza/Pratão (1 e 5)
                var tipos = tipo == ProdutoTipos.Bebida
                    ? new List<int?>() { 3 }
                    : new List<int?>() { 1, 5 };
                // Any type other than Bebida asks for product types 1 and 5. The product-detail,
                // its product's tag (ETIQUETAS) must be active and the product must not be
                // discontinued.
                var select = new EFSelectParam<PRODUTODETALHE>
                {
                    Filter = r => tipos.Contains(r.PRODUTOS.CODIGOPRODUTOTIPO)
                                  && r.DATADELETE == null
                                  && r.PRODUTOS.ETIQUETAS.DATADELETE == null
                                  && r.PRODUTOS.DESCONTINUADO == OpcoesSN.Nao
                                  && unidades.Contains(r.PRODUTOS.UNIDADECOMERCIALIZACAO1.SIGLA) == false  // não traz produtos por kg e litro
                };
                // The included paths are the ones MapToSelecaoModel reads.
                select.SelectOptions.Includes.Add(r => r.PRODUTOS.ETIQUETAS);
                select.SelectOptions.Includes.Add(r => r.PRODUTOS.UNIDADECOMERCIALIZACAO1);
                select.SelectOptions.Includes.Add(r => r.PRODUTOTAMANHO.PRODUTOPERSONALIZADO);

                // Sorting by Categoria and then Nome is done in memory, after mapping.
                List<OpcaoProdutoSelecaoModel> itens = Options.Unit.ProdutoDetalhe.Select(select, MapperWizardOpcao.MapToSelecaoModel)
                   .OrderBy(p => p.Categoria).ThenBy(p => p.Nome).ToList();

                // Marca os itens que já são opção da pergunta
                var selectOpcoes = new EFSelectParam<WIZARDOPCOES>
                {
                    Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta && r.CODIGOPRODUTODETALHE != null && r.DATADELETE == null
                };
                // The question's active product options are loaded once and matched in memory,
                // instead of one query per product.
                var opcoes = Options.Unit.WizardOpcao.Select(selectOpcoes).ToList();
                foreach (var prod in itens)
                {
                    // If two active options point to the same product-detail, the first one found
                    // is used for marking.
                    var opcao = opcoes.FirstOrDefault(f => f.CODIGOPRODUTODETALHE == prod.CodigoProdutoDetalhe);
                    if (opcao != null)
                        MapperWizardOpcao.Map(opcao, prod);
                }
                // Products that are not yet options are returned unmarked, so the caller can offer
                // them for addition.
                return new ListResponse<OpcaoProdutoSelecaoModel>(itens);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<OpcaoProdutoSelecaoModel>(ex);
            }
        }

        // Cria o Select da lista de perguntas vinculadas a um produto-detalhe, ordenadas pela ordem de exibição
        private EFSelectParam<WIZARD> CriarSelectVinculosOrdenados(int codProdutoDetalhe, bool track)
        {
            // The track flag lets MoverOrdemPergunta get tracked entities while read-only listings
            // skip tracking. Links to deleted questions are excluded, so they do not take part in
            // ordering.
            var select = new EFSelectParam<WIZARD>()
            {
                //JOIN RELACIONAMENTOS
                Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                        && r.DATADELETE == null
                        && r.WIZARDPERGUNTAS.DATADELETE == null,
                // CONFIGURA O SELECT PARA RETORNAR EM ORDEM (ASC)
                Order = (r) => r.OrderBy(o => o.ORDEM)
            };
            // TrackEntity is set after construction because it lives in SelectOptions rather than
            // in the initializer.
            select.SelectOptions.TrackEntity = track;
            return select;
        }

        //Retorna a lista de perguntas vinculadas ao produto-detalhe
        public ListResponse<PerguntaVinculadaModel> ListarPerguntasVinculadas(int codProdutoDetalhe)
        {
            try
            {
                // Read-only listing, so tracking is off.
                var select = CriarSelectVinculosOrdenados(codProdutoDetalhe, track: false);
                //Pré-carrega os produtos das opções (receitas)
                select.SelectOptions.Includes.Add(r => r.WIZARDPERGUNTAS.WIZARDOPCOES.Select(o => o.PRODUTODETALHE.PRODUTOS));
                //Pré-carrega os personalizados dos tamanhos das opções
                select.SelectOptions.Includes.Add(r => r.WIZARDPERGUNTAS.WIZARDOPCOES.Select(o => o.PRODUTODETALHE.PRODUTOTAMANHO.PRODUTOPERSONALIZADO));
                // Each link is mapped with its question and the option products included above, in
                // ORDEM order.
                return new ListResponse<PerguntaVinculadaModel>(Options.Unit.Wizard.Select(select, MapperWizard.MapToVinculadaModel));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<PerguntaVinculadaModel>(ex);
            }
        }

        // Normaliza as ordens das perguntas associadas ao produto-detalhe, gravando em lote
        // (AlterarOrdem) só as linhas que realmente divergem.
        public IExecutionResponse NormalizarOrdem(int codProdutoDetalhe)
        {
            // Renumbers the active links of a product-detail to 1..n in their current ORDEM order,
            // writing only the rows that change. Example: orders 2, 5, 5, 9 become 1, 2, 3, 4 with
            // four writes; orders 1, 2, 4 need only the third set to 3. Rows with equal ORDEM keep
            // the order in which the query returns them.
            var retorno = new ExecutionResponse();
            var ajustes = new List<AjusteOrdem>();
            try
            {
                var select = new EFSelectParam<WIZARD>()
                {
                    Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe
                            && r.DATADELETE == null
                            && r.WIZARDPERGUNTAS.DATADELETE == null,
                    Order = (r) => r.OrderBy(o => o.ORDEM)
                };

                // Soft-deleted links and links to deleted questions are excluded, so they take no
                // position.
                var linhas = Options.Unit.Wizard.Select(select);
                // A short counter, to match the ORDEM column type.
                short index = 1;
                foreach (var wizard in linhas)
                {
                    if (wizard.ORDEM != index)
                        ajustes.Add(new AjusteOrdem { Codigo = wizard.CODIGO, Ordem = index });
                    index++;
                }

                // Nothing is written when the orders are already 1..n. The result of AlterarOrdem
                // is only logged, never turned into an error.
                if (ajustes.Count > 0)
                {
                    var gravado = Options.Unit.Wizard.AlterarOrdem(ajustes);
                    Logger?.WriteInfo($"NormalizarOrdem (produto detalhe {codProdutoDetalhe}): {ajustes.Count} ajuste(s), aplicado={gravado}");
                }
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                // On failure the empty response is replaced by one that carries the exception.
                retorno = new ExecutionResponse(ex);
            }
            return retorno;
        }


        ///<summary>
        ///Vincula a pergunta ao produto-detalhe e retorna o código do vínculo (WIZARD)
        ///</summary>
        public SingleResponse<int> VincularPergunta(int codProdutoDetalhe, int codPergunta)
        {
            // VincularInterno does the work; this wrapper only turns exceptions into a response,
            // because CopiarPerguntas calls VincularInterno directly inside its own handler.
            try
            {
                return new SingleResponse<int>(VincularInterno(codProdutoDetalhe, codPergunta));
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int>(ex);
            }
        }

        /// <summary>
        /// Gives back the link code for a product-detail and a question, whichever of three cases
        /// applies. With no link row, a new one is inserted at the end of the order. A soft-deleted
        /// row is reactivated and moved to the end. An active row is returned untouched. Only the
        /// first two cases write to the sync queue.
        /// </summary>
        private int VincularInterno(int codProdutoDetalhe, int codPergunta)
        {
            int codigoResposta;
            IExecutionResponse response = null;
            bool inserido = false;
            bool re_inserido = false;
            // The queue service is created up front and used only when a row was inserted or
            // reactivated.
            var providerCatSync = SrvFactory.CriarFilaSincronizacaoService(Options);

            //Se o produtodetalhe ainda não estiver associado ao wizard
            var produtodetalhewizard = Options.Unit.ProdutoDetalheWizard.Find(codProdutoDetalhe);
            // The PRODUTODETALHEWIZARD header is created once per product-detail, keyed by its
            // code, with the title "Perguntas" and status 1, before any link is written. Next,
            // proximaOrdem is one past the product-detail's current last ORDEM. Example: last
            // order 4 gives 5.
            if (produtodetalhewizard == null)
            {
                //cadastra o wizard para o produtodetalhe
                produtodetalhewizard = new PRODUTODETALHEWIZARD
                {
                    CODIGOPRODUTODETALHE = codProdutoDetalhe,
                    TITULO = "Perguntas",
                    STATUS = 1,
                    DATAINSERT = Options.Unit.Db.ObterDataHoraServidor()
                };
                //Grava no banco
                Options.Unit.ProdutoDetalheWizard.Add(produtodetalhewizard);
            }

            // define a próxima ordem de exibição
            short proximaOrdem = (short)(Options.Unit.Wizard.SelecionarUltimaOrdem(codProdutoDetalhe) + 1);

            //Se nao vinculou, verifica aponta se ele está indisponivel marcado para deletar.
            //Aproveita o efeito de fazer track do registro que foi encontrado para usar na modificação sem fazer um find novamente.
            var filter = new EFFilterParam<WIZARD>() { Filter = r => r.CODIGOPRODUTODETALHE == codProdutoDetalhe && r.CODIGOWIZARDPERGUNTA == codPergunta, SelectOptions = { TrackEntity = true } };
            //
            var regWizard = Options.Unit.Wizard.FindFirst(filter);
            //
            if (regWizard == null)
            {

                //sinaliza que inseriu pra gerar a fila de sincronizacao
                inserido = true;
                // incluindo na tabela de wizard (informa apenas o PK das tabelas relacionadas, ao invés de só o codigo para não buscar novamente o registro pai)
                regWizard = new WIZARD()
                {
                    CODIGOPRODUTODETALHE = codProdutoDetalhe,
                    CODIGOWIZARDPERGUNTA = codPergunta,
                    ORDEM = proximaOrdem,
                    DATAINSERT = Options.Unit.Db.ObterDataHoraServidor()
                }; codigoResposta = Options.Unit.Wizard.Add(regWizard);
                // The new row is read back so the queue entry below is built from the row as
                // stored, CODIGOGUID included.
                regWizard = Options.Unit.Wizard.Find(codigoResposta);
                if (regWizard == null) throw new DBKeyNotFoundException(codigoResposta);
            }
            else
            {
                // Reativa o registro excluido (modifica o registro proveniente direto da busca)
                if (regWizard.DATADELETE != null)
                {
                    //sinaliza que reinseriu pra gerar a fila de sincronizacao
                    re_inserido = true;
                    //
                    regWizard.DATADELETE = null;
                    // A reactivated link goes to the end instead of taking back its old position.
                    regWizard.ORDEM = proximaOrdem;
                    // The filter used for FindFirst set TrackEntity, so the found instance is the
                    // tracked one being modified, without a second Find.
                    Options.Unit.Wizard.Modify(regWizard);
                }
                // An active link is left unchanged, which makes repeated calls for the same pair
                // harmless; no new ORDEM is assigned and nothing is queued.
                codigoResposta = regWizard.CODIGO;
            }

            // Reset, so that a response exists only when a queue call was actually made.
            response = null;
            //verifica se incluiu ou alterou
            if (inserido || re_inserido)
            {
                //Alimenta a Fila de Sincronizacao do Catalogo Online 
                response = providerCatSync.RegistrarInclusao(codigoResposta, new FilaSincronizacaoModels.RegistroInclusao<WIZARD>(FilaSincronizacaoModels.TabelasCatalogoOnline.Wizard, regWizard.CODIGOGUID, regWizard, null));
            }
            // A queue failure is only logged; the link stays saved and its code is still returned.
            if (response != null && !response.Success)
                Logger?.WriteResponse(response);

            // The link's CODIGO (WIZARD), not the question code.
            return codigoResposta;
        }

        ///<summary>
        ///Retorna caso ocorra erro, excessão coma descricao do erro.
        ///</summary>
        public IExecutionResponse DesvincularPergunta(int codWizard)
        {
            // Soft-deletes one link by its own code. The product-detail's PRODUTODETALHEWIZARD
            // header and the ORDEM values of the other links stay as they are.
            try
            {
                //localiza a pergunta associada ao produto detalhe
                var wizard = Options.Unit.Wizard.Find(codWizard);
                // An unknown code is returned as an error response.
                if (wizard == null) throw new DBKeyNotFoundException(codWizard);

                // One timestamp serves as both DATADELETE and the queue entry's time.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();
                //faz o delete da tabela wizard
                wizard.DATADELETE = dataNow;
                // Entities returned by Find are saved with Modify.
                Options.Unit.Wizard.Modify(wizard);

                //Alimenta a Fila de Sincronizacao do Catalogo Online 
                var response = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarExclusao(codWizard, new FilaSincronizacaoModels.RegistroBase(FilaSincronizacaoModels.TabelasCatalogoOnline.Wizard, wizard.CODIGOGUID, dataNow));
                // A queue failure is logged only; the link stays deleted and success is returned.
                if (!response.Success) Logger?.WriteResponse(response);

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
        ///<summary>
        ///Troca a ordem de exibição da pergunta dentro da lista de perguntas associadas ao produto-detalhe ("cima" = posição imediatamente anterior / "baixo" = posição imediatamente posterior)
        ///</summary>
        public IExecutionResponse MoverOrdemPergunta(int codProdutoDetalhe, int codWizard, bool cima)
        {
            try
            {
                // The links are tracked, because the swap below rewrites their ORDEM.
                var vinculos = Options.Unit.Wizard.Select(CriarSelectVinculosOrdenados(codProdutoDetalhe, track: true)).ToList();
                // posAtual is -1 when the code is not an active link of this product-detail;
                // nothing is changed then, and success is still returned.
                int posAtual = vinculos.FindIndex(w => w.CODIGO == codWizard);
                // "Up" means one position earlier in ORDEM order, "down" one position later.
                int posDestino = cima ? posAtual - 1 : posAtual + 1;

                // Moving the first link up or the last link down is a silent no-op. Example: links
                // ordered [A=1, B=2, C=3], moving B up gives B=1 and A=2; the two ORDEM values are
                // swapped, so gaps in the numbering are kept.
                if (posAtual >= 0 && posDestino >= 0 && posDestino < vinculos.Count)
                {
                    // Troca as ordens entre os dois vínculos (em lote, na mesma transação)
                    var ajustes = new List<AjusteOrdem>
                    {
                        new AjusteOrdem { Codigo = vinculos[posAtual].CODIGO, Ordem = vinculos[posDestino].ORDEM },
                        new AjusteOrdem { Codigo = vinculos[posDestino].CODIGO, Ordem = vinculos[posAtual].ORDEM }
                    };
                    // Both changes go in one AlterarOrdem call.
                    var gravado = Options.Unit.Wizard.AlterarOrdem(ajustes);
                    // Only logged; a false result still returns success.
                    Logger?.WriteInfo($"MoverOrdemPergunta (wizard {codWizard}, cima={cima}): aplicado={gravado}");
                }
                // Success covers both the swap and the no-op cases.
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }
        ///<summary>
        ///Obtém as perguntas vinculadas ao produto-detalhe de origem e os demais tamanhos do mesmo produto, para a cópia
        ///</summary>
        public SingleResponse<CopiaPerguntasModel> ObterDadosCopia(int codProdutoDetalheOrigem)
        {
            try
            {
                // The origin is loaded with its product and the custom product of its size, for
                // the extended name shown to the user.
                var selectOrigem = new EFSelectParam<PRODUTODETALHE>()
                {
                    Filter = r => r.CODIGO == codProdutoDetalheOrigem
                };
                selectOrigem.SelectOptions.Includes.Add(r => r.PRODUTOS);
                selectOrigem.SelectOptions.Includes.Add(r => r.PRODUTOTAMANHO.PRODUTOPERSONALIZADO);
                // FirstOrDefault after Select returns null when the code does not exist; that is
                // turned into DBKeyNotFoundException.
                var produtoOrigem = Options.Unit.ProdutoDetalhe.Select(selectOrigem).FirstOrDefault();
                if (produtoOrigem == null)
                    throw new DBKeyNotFoundException(codProdutoDetalheOrigem);

                // The extended name with size labels the source of the copy.
                var retorno = new CopiaPerguntasModel
                {
                    NomeOrigem = produtoOrigem.NomeExtendidoTamanho
                };

                //Perguntas já associadas ao produto-detalhe de origem
                var selectPerguntas = CriarSelectVinculosOrdenados(codProdutoDetalheOrigem, track: false);
                // Questions currently linked to the origin, in display order, with the question
                // row loaded for MapToCopiaItemModel.
                selectPerguntas.SelectOptions.Includes.Add(r => r.WIZARDPERGUNTAS);
                retorno.Perguntas = Options.Unit.Wizard.Select(selectPerguntas, MapperWizard.MapToCopiaItemModel).ToList();

                //Todos os tamanhos do mesmo produto, exceto o de origem e os excluídos
                int codProduto = produtoOrigem.CODIGOPRODUTO;
                // Sibling sizes of the same product: not the origin, not deleted, with a size that
                // is itself not deleted, ordered by sale price and then product name.
                var selectTamanhos = new EFSelectParam<PRODUTODETALHE>()
                {
                    Filter = r => r.CODIGOPRODUTO == codProduto
                                 && r.CODIGO != codProdutoDetalheOrigem
                                 && r.DATADELETE == null
                                 && r.CODIGOPRODUTOTAMANHO != null
                                 && r.PRODUTOTAMANHO.DATADELETE == null,
                    Order = (r) => r.OrderBy(p => p.PRECOVENDA).ThenBy(p => p.PRODUTOS.NOME)
                };
                selectTamanhos.SelectOptions.Includes.Add(r => r.PRODUTOTAMANHO);
                // The lists are materialized here so the response holds plain data.
                retorno.Tamanhos = Options.Unit.ProdutoDetalhe.Select(selectTamanhos, MapperWizard.MapToTamanhoCopiaModel).ToList();

                return new SingleResponse<CopiaPerguntasModel>(retorno);
            }
            catch (DBKeyNotFoundException ex)
            {
                // A missing origin is logged as a plain error message; other failures are logged
                // with the full exception.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<CopiaPerguntasModel>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<CopiaPerguntasModel>(ex);
            }
        }
        ///<summary>
        ///Copia a lista de perguntas selecionadas para a lista de tamanhos selecionados
        ///</summary>
        public IExecutionResponse CopiarPerguntas(List<int> codPerguntas, List<int> codProdutoDetalhesDestino, bool substituir)
        {
            // One queue service serves every exclusion made in the loop.
            var providerCatSync = SrvFactory.CriarFilaSincronizacaoService(Options);
            try
            {
                // Destinations are handled one by one. An exception stops the loop and is returned
                // as the response, so the destinations handled before it have already been
                // processed.
                foreach (var codDestino in codProdutoDetalhesDestino)
                {
                    //Substituir limpa todas as perguntas já associadas ao tamanho atual na lista (WIZARD.DATADELETE = now)
                    if (substituir)
                    {
                        var selectLimpar = new EFSelectParam<WIZARD>()
                        {
                            Filter = r => r.CODIGOPRODUTODETALHE == codDestino && r.DATADELETE == null
                        };
                        // Tracking is needed because the loaded links are modified and then saved.
                        selectLimpar.SelectOptions.TrackEntity = true;
                        var atuais = Options.Unit.Wizard.Select(selectLimpar).ToList();
                        if (atuais.Count > 0)
                        {
                            // All links of one destination share the same deletion time, which is
                            // also sent with their queue entries.
                            var dataNow = Options.Unit.Db.ObterDataHoraServidor();
                            foreach (var atual in atuais)
                            {
                                atual.DATADELETE = dataNow;
                            }
                            Options.Unit.Wizard.Modify(atuais[0]);

                            foreach (var atual in atuais)
                            {
                                // Each removed link gets its own exclusion entry, keyed by its
                                // CODIGO and GUID.
                                var response = providerCatSync.RegistrarExclusao(atual.CODIGO, new FilaSincronizacaoModels.RegistroBase(FilaSincronizacaoModels.TabelasCatalogoOnline.Wizard, atual.CODIGOGUID, dataNow));
                                if (!response.Success) Logger?.WriteResponse(response);
                            }
                        }
                    }
                    // VincularInterno aceita vínculo existente e reativa vínculos desassociados (com DATADELETE ligado)
                    foreach (var codPergunta in codPerguntas)
                    {
                        // Questions are linked in the order of codPerguntas, each added at the
                        // end. With substituir, links that were just soft-deleted are reactivated
                        // rather than duplicated; without it, questions that are already linked
                        // stay in place.
                        VincularInterno(codDestino, codPergunta);
                    }
                }
                // Success only says that no exception occurred; queue failures were logged along
                // the way.
                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        #region "Sincronizacao"
        /// <summary>
        /// Obtem os dados SyncInfo de ItemGroup para uma pergunta que esta associada à um produto detalhe (WIZARD)
        /// </summary>
        /// <param name="mensagem">Informações da mensagem na fila de sincronização</param>
        /// <returns>SingleResponse com informações modeladas para a sincronização de ItemGroup</returns>
        public SingleResponse<ItemGroupSyncInfo> ObterPerguntaItemGroupSyncPorWizard(FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            // Builds the ItemGroup for one link from a queue message. Fields come from the
            // message's JSON where present; the question and product-detail codes fall back to the
            // WIZARD row when they are missing. Both the product-detail and the question are then
            // loaded by code.
            Dictionary<string, object> dadosExtras = null;
            int? codProdutoDetalhe = null;
            int? codWizardPergunta = null;
            try
            {
                //Converte os dados do JSON que foram recebidos da alteração da tabela WIZARD
                dadosExtras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

                //Monta a utilização do ItemGroup a partir dos dados da tabela WIZARD
                var itemGroup = new ItemGroupSyncInfo
                {
                    Tipo = TipoGrupoCardapio.ItemGroup,
                    Guid = Guid.Parse(mensagem.Guid),
                    ExternalId = mensagem.CodigoOrigem,
                };

                // ORDEM is taken only from the message; without it Ordem stays null, because the
                // database fallback below only fills the two codes.
                if (dadosExtras.TryGetValue("ORDEM", out object objExtra))
                    itemGroup.Ordem = objExtra?.ToInt16OrNull();
                // A missing key leaves the code null, which triggers the database lookup below.
                if (dadosExtras.TryGetValue("CODIGOPRODUTODETALHE", out objExtra))
                    codProdutoDetalhe = objExtra.ToInt32OrNull();
                if (dadosExtras.TryGetValue("CODIGOWIZARDPERGUNTA", out objExtra))
                    codWizardPergunta = objExtra.ToInt32OrNull();

                //busca as FK se algum dos campos não foram recuperados dos dados extras
                if (!codProdutoDetalhe.HasValue || !codWizardPergunta.HasValue)
                {
                    // The row is read only when at least one code is missing, and only the missing
                    // codes are taken from it.
                    var wizard = Options.Unit.Wizard.Find(mensagem.CodigoOrigem);
                    if (wizard == null)
                        throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
                    if (!codProdutoDetalhe.HasValue)
                        codProdutoDetalhe = wizard.CODIGOPRODUTODETALHE;
                    if (!codWizardPergunta.HasValue)
                        codWizardPergunta = wizard.CODIGOWIZARDPERGUNTA;
                }

                // Value is safe here, because both codes are set by now, from the message or from
                // the row.
                var produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe.Value);
                if (produtoDetalhe == null)
                    throw new DBKeyNotFoundException(codProdutoDetalhe.Value);
                // The product-detail must have been sent to the catalog (ULTIMOENVIOEM set) before
                // its groups can be. Otherwise CatalogSyncException is raised and logged as a
                // plain error.
                if (!produtoDetalhe.ULTIMOENVIOEM.HasValue)
                    throw new CatalogSyncException(produtoDetalhe.CODIGO, FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoDetalhe);

                // ItemGuid ties the group to its parent item, the product-detail's GUID.
                itemGroup.ItemGuid = Guid.Parse(produtoDetalhe.CODIGOGUID);

                var wizardPergunta = Options.Unit.WizardPergunta.Find(codWizardPergunta.Value);
                if (wizardPergunta == null)
                    throw new DBKeyNotFoundException(codWizardPergunta.Value);

                // The name and the description both come from the question's DESCRICAO.
                itemGroup.Nome = wizardPergunta.DESCRICAO;
                itemGroup.Descricao = wizardPergunta.DESCRICAO;
                itemGroup.QtdRespostaMin = wizardPergunta.QTDRESPOSTASMIN;
                itemGroup.QtdRespostaMax = wizardPergunta.QTDRESPOSTASMAX;
                itemGroup.QtdItensMin = wizardPergunta.QTDITENSMIN;
                itemGroup.QtdItensMax = wizardPergunta.QTDITENSMAX;
                // A group is required when either minimum is positive. Example: QTDRESPOSTASMIN 0
                // with QTDITENSMIN 2 gives true.
                itemGroup.Obrigatorio = wizardPergunta.QTDRESPOSTASMIN > 0 || wizardPergunta.QTDITENSMIN > 0;

                return new SingleResponse<ItemGroupSyncInfo>(itemGroup);
            }
            catch (ResponseException ex)
            {
                // A ResponseException already carries a response, which is converted into the
                // return type.
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ItemGroupSyncInfo>();
            }
            catch (CatalogSyncException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ItemGroupSyncInfo>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ItemGroupSyncInfo>(ex);
            }
        }

        public ListResponse<ItemGroupSyncInfo> ListarItemGroupSyncPorPergunta(FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            // Builds one ItemGroup for every active link of a changed question. The question
            // fields come from the message, while GUID, code and order come from each link.
            List<ItemGroupSyncInfo> resultado = new();
            try
            {
                //Converte os dados do JSON que foram recebidos da alteração da tabela WIZARD
                var dadosExtras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

                //Monta a utilização do ItemGroup a partir dos dados da tabela WIZARD
                var itemGroupBase = new ItemGroupSyncInfo
                {
                    Tipo = TipoGrupoCardapio.ItemGroup,
                };

                // The name is also used as the description, as in the single-link variant.
                if (dadosExtras.TryGetValue("DESCRICAO", out object objExtra))
                {
                    itemGroupBase.Nome = objExtra?.ToString();
                    itemGroupBase.Descricao = itemGroupBase.Nome;
                }
                // Uses the conversion extensions, which return null when a value is missing or
                // cannot be converted.
                if (dadosExtras.TryGetValue("QTDRESPOSTASMIN", out objExtra))
                    itemGroupBase.QtdRespostaMin = objExtra?.ToInt16OrNull();
                if (dadosExtras.TryGetValue("QTDRESPOSTASMAX", out objExtra))
                    itemGroupBase.QtdRespostaMax = objExtra?.ToInt16OrNull();
                if (dadosExtras.TryGetValue("QTDITENSMIN", out objExtra))
                    itemGroupBase.QtdItensMin = objExtra?.ToDecimal();
                if (dadosExtras.TryGetValue("QTDITENSMAX", out objExtra))
                    itemGroupBase.QtdItensMax = objExtra?.ToDecimal();
                // Lifted comparisons on nullable values: when the message carries neither minimum,
                // Obrigatorio is false, because the stored question is not read here.
                itemGroupBase.Obrigatorio = (itemGroupBase.QtdRespostaMin > 0 || itemGroupBase.QtdItensMin > 0);

                // Matches the question code from the message against the link table's question
                // column; only active links are used.
                var selectFilter = new EFSelectParam<WIZARD>()
                {
                    Filter = r => r.CODIGOWIZARDPERGUNTA == mensagem.CodigoOrigem && r.DATADELETE == null
                };
                // The product-detail is loaded through PRODUTODETALHEWIZARD so its GUID and
                // ULTIMOENVIOEM can be read without another query.
                selectFilter.SelectOptions.Includes.Add(r => r.PRODUTODETALHEWIZARD);
                selectFilter.SelectOptions.Includes.Add(r => r.PRODUTODETALHEWIZARD.PRODUTODETALHE);

                foreach (var wizard in Options.Unit.Wizard.Select(selectFilter))
                {
                    // Each link gets its own clone, so setting the per-link fields does not
                    // overwrite groups already added.
                    var itemGroup= itemGroupBase.Clone();
                    itemGroup.Guid = Guid.Parse(wizard.CODIGOGUID);
                    itemGroup.ExternalId = wizard.CODIGO;
                    itemGroup.Ordem = wizard.ORDEM;

                    var produtoDetalhe = wizard.PRODUTODETALHEWIZARD?.PRODUTODETALHE;
                    // A link whose product-detail cannot be reached aborts the whole list.
                    if (produtoDetalhe == null)
                        throw new DBKeyNotFoundException(wizard.CODIGOPRODUTODETALHE);

                    // One product-detail that has not been sent yet fails the whole batch, not
                    // just its own group.
                    if (!produtoDetalhe.ULTIMOENVIOEM.HasValue)
                        throw new CatalogSyncException(wizard.CODIGOPRODUTODETALHE, FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoDetalhe);

                    itemGroup.ItemGuid = Guid.Parse(produtoDetalhe.CODIGOGUID);
                    // A question with no active links yields an empty list, which is still a
                    // success.
                    resultado.Add(itemGroup);
                }

                return new ListResponse<ItemGroupSyncInfo>(resultado);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToListResponse<ItemGroupSyncInfo>();
            }
            catch (CatalogSyncException ex)
            {
                Logger?.WriteError(ex.Message);
                return new ListResponse<ItemGroupSyncInfo>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ListResponse<ItemGroupSyncInfo>(ex);
            }
        }

        /// <summary>
        /// Obtem os dados SyncInfo de ItemOptionGroup para uma opção de pergunta.
        /// WIZARDOPCOES pode conter PRODUTODETALHE como resposta (PIZZA ou PRATÃO).
        /// </summary>
        /// <param name="mensagem">Informações da mensagem na fila de sincronização</param>
        /// <returns>SingleResponse com informações modeladas para a sincronização de ItemOptionGroup</returns>
        public SingleResponse<ItemOptionGroupSyncInfo> ObterItemOptionGroupSyncWizardOpcao(FilaSincronizacaoModels.MensagemInfo mensagem)
        {
            // Builds the ItemOptionGroup for one option. Option fields come from the message, the
            // question code and product-detail code fall back to the WIZARDOPCOES row, and the
            // question must already have been sent to the catalog.
            Dictionary<string, object> dadosExtras = null;
            int? codWizardPergunta = null;
            int? codProdutoDetalhe = null;
            try
            {
                //Converte os dados do JSON que foram recebidos da alteração da tabela WIZARDOPCOES
                dadosExtras = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(mensagem.DadosAlteracao);

                //Monta a utilização do ItemOptionGroup a partir dos dados da tabela WIZARDOPCOES
                var itemOptionGroup = new ItemOptionGroupSyncInfo
                {
                    Guid = Guid.Parse(mensagem.Guid),
                    ExternalId = mensagem.CodigoOrigem,
                };

                // DESCRICAO, OBSERVACAO and OBSERVACAOCUPOM map to the description, the text shown
                // to the customer and the text shown to the merchant.
                if (dadosExtras.TryGetValue("DESCRICAO", out object objExtra))
                    itemOptionGroup.Descricao = objExtra?.ToString();
                if (dadosExtras.TryGetValue("OBSERVACAO", out objExtra))
                    itemOptionGroup.RespostaCliente = objExtra?.ToString();
                if (dadosExtras.TryGetValue("OBSERVACAOCUPOM", out objExtra))
                    itemOptionGroup.RespostaMerchant = objExtra?.ToString();
                // The quantity limits and the multiple use nullable conversions, so a missing or
                // null value stays null.
                if (dadosExtras.TryGetValue("QTDMIN", out objExtra))
                    itemOptionGroup.MinQty = objExtra?.ToDecimalOrNull();
                if (dadosExtras.TryGetValue("QTDMAX", out objExtra))
                    itemOptionGroup.MaxQty = objExtra?.ToDecimalOrNull();
                if (dadosExtras.TryGetValue("MULTIPLODE", out objExtra))
                    itemOptionGroup.MultiploDe = objExtra?.ToDecimalOrNull();
                if (dadosExtras.TryGetValue("PRECOPROMO", out objExtra))
                    itemOptionGroup.PrecoPromo = objExtra?.ToDecimal();

                if (dadosExtras.TryGetValue("CODIGOWIZARDPERGUNTA", out objExtra) && objExtra is int)
                    codWizardPergunta = (int)objExtra;
                // achouCodPerg records whether the key exists, not whether it has a value. A
                // message that carries CODIGOPRODUTODETALHE as null therefore keeps it null (a
                // free-text option) without reading the database.
                bool achouCodPerg = dadosExtras.TryGetValue("CODIGOPRODUTODETALHE", out objExtra);
                if (achouCodPerg)
                    codProdutoDetalhe = objExtra.ToInt32OrNull();

                //busca as FK se algum dos campos não foram recuperados dos dados extras
                if (!codWizardPergunta.HasValue || !achouCodPerg)
                {
                    // The option row is read only when the message lacks one of the codes.
                    var opcao = Options.Unit.WizardOpcao.Find(mensagem.CodigoOrigem);
                    if (opcao == null)
                        throw new DBKeyNotFoundException(mensagem.CodigoOrigem);
                    if (!codWizardPergunta.HasValue)
                        codWizardPergunta = opcao.CODIGOWIZARDPERGUNTA;
                    if (!achouCodPerg)
                        codProdutoDetalhe = opcao.CODIGOPRODUTODETALHE;
                }

                // The question must exist and must have been sent (ULTIMOENVIOEM) before its
                // options; otherwise a CatalogSyncException is raised and logged as an error.
                var wizardPergunta = Options.Unit.WizardPergunta.Find(codWizardPergunta.Value);
                if (wizardPergunta == null)
                    throw new DBKeyNotFoundException(codWizardPergunta.Value);
                if (!wizardPergunta.ULTIMOENVIOEM.HasValue)
                    throw new CatalogSyncException(wizardPergunta.CODIGO, FilaSincronizacaoModels.TabelasCatalogoOnline.WizardPergunta);

                // The option is attached to its group through the question's GUID.
                itemOptionGroup.ItemGroupGuid = Guid.Parse(wizardPergunta.CODIGOGUID);

                // Only product options get ItemGuid and a price; the price is the product-detail's
                // PRECOVENDA, while PrecoPromo keeps the option's own value. Free-text options
                // leave both unset.
                if (codProdutoDetalhe.HasValue)
                {
                    var produtoDetalhe = Options.Unit.ProdutoDetalhe.Find(codProdutoDetalhe.Value);
                    if (produtoDetalhe == null)
                        throw new DBKeyNotFoundException(codProdutoDetalhe.Value);
                    if (!produtoDetalhe.ULTIMOENVIOEM.HasValue)
                        throw new CatalogSyncException(produtoDetalhe.CODIGO, FilaSincronizacaoModels.TabelasCatalogoOnline.ProdutoDetalhe);

                    itemOptionGroup.ItemGuid = Guid.Parse(produtoDetalhe.CODIGOGUID);
                    itemOptionGroup.Preco = produtoDetalhe.PRECOVENDA;
                }

                // Returned without touching the database further.
                return new SingleResponse<ItemOptionGroupSyncInfo>(itemOptionGroup);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteResponse(ex.Response);
                return ex.Response.ToSingleResponse<ItemOptionGroupSyncInfo>();
            }
            catch (CatalogSyncException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<ItemOptionGroupSyncInfo>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<ItemOptionGroupSyncInfo>(ex);
            }
        }
        #endregion
    }

    #region "Partes"
    //------------------------
    //Cadastro de Perguntas
    //------------------------
    public partial class PerguntaService
    {
        ///<summary>Insere ou Altera um registro na tabela WIZARDPERGUNTAS - Pergunta para ser respondida pelo Cliente</summary>
        public SingleResponse<int?> Salvar(PerguntaCadastroDto dto)
        {
            // Codigo 0 means insert; any other value edits the existing question.
            try
            {
                // The DTO is checked before any database access; ThrowWhenFalse aborts on a failed
                // check, and the handlers below turn it into the response.
                var validationResult = dto.GetValidationResponse();
                validationResult.ThrowWhenFalse(); // Validação

                int? codigoRegistro = null;

                // One server timestamp serves as DATAINSERT or DATAUPDATE and as the time of the
                // queue entry.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();
                WIZARDPERGUNTAS registroAModificar = null;
                // registroOriginal receives a copy of the simple properties taken before mapping,
                // so the alteration entry can compare old and new values. On insert it stays null,
                // which is what skips the queue call below.
                WIZARDPERGUNTAS registroOriginal = null;

                //Altera o registro
                if (dto.Codigo != 0)
                {
                    // An edit of a missing code fails with DBKeyNotFoundException instead of
                    // inserting.
                    registroAModificar = Options.Unit.WizardPergunta.Find(dto.Codigo);
                    if (registroAModificar == null)
                        throw new DBKeyNotFoundException(dto.Codigo);

                    // clona as propriedades simples sem FKs
                    registroOriginal = registroAModificar.ClonarPropriedadesSimples();

                    //Atribui a data da modificação do registro
                    registroAModificar.DATAUPDATE = dataNow;
                }
                //Insere novo registro
                else
                {
                    // New records start with only DATAINSERT; everything else comes from the
                    // mapper.
                    registroAModificar = new WIZARDPERGUNTAS
                    {
                        DATAINSERT = dataNow,

                    };
                }

                // Passa os parametros de negócio para o registro
                MapperWizardPergunta.Map(dto, registroAModificar);

                // The entity is validated again after mapping, to catch values the DTO check does
                // not cover.
                validationResult = registroAModificar.GetValidationResponse();
                validationResult.ThrowWhenFalse(); // Validação do Resultado do Mapeamento

                //Atualiza o Banco
                if (registroAModificar.CODIGO != 0)
                {
                    // atualiza registro
                    Options.Unit.WizardPergunta.Modify(registroAModificar);
                    // CODIGO is used rather than dto.Codigo, which works for edits because the
                    // mapped entity keeps the found key.
                    codigoRegistro = registroAModificar.CODIGO;
                }
                else
                {
                    // cria registro
                    codigoRegistro = Options.Unit.WizardPergunta.Add(registroAModificar);
                    // The inserted row is read back, so the caller receives a code known to exist.
                    registroAModificar = Options.Unit.WizardPergunta.Find(codigoRegistro.Value);
                    if (registroAModificar == null)
                        throw new DBKeyNotFoundException(codigoRegistro.Value);
                }

                //Alimenta a Fila de Sincronizacao do Catalogo Online 
                IExecutionResponse response = null;
                // The queue service is created on both paths, but only edits use it here.
                var providerCatSync = SrvFactory.CriarFilaSincronizacaoService(Options);

                // Only edits are queued by this method.
                if (registroOriginal != null)
                {
                    response = providerCatSync.RegistrarAlteracao(codigoRegistro.Value, new FilaSincronizacaoModels.RegistroAlteracao<WIZARDPERGUNTAS>(FilaSincronizacaoModels.TabelasCatalogoOnline.WizardPergunta, registroAModificar.CODIGOGUID, registroOriginal, registroAModificar, dataNow));
                }
                // A queue failure is only logged; the save stands and the code is returned.
                if (response != null && !response.Success)
                    Logger?.WriteResponse(response);

                //Retorna o sucesso da operação
                return new SingleResponse<int?>(codigoRegistro);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        ///<summary>Exclui um registro da tabela WIZARDPERGUNTAS - Campo DATADELETE passa a ser preenchido</summary>
        public IExecutionResponse Excluir(int codigo)
        {
            // Soft-deletes the question. Its links and options are left as they are; readers that
            // check WIZARDPERGUNTAS.DATADELETE stop showing them.
            try
            {
                var registro = Options.Unit.WizardPergunta.Find(codigo);
                if (registro == null)
                    throw new DBKeyNotFoundException(codigo);

                // The same timestamp goes to DATADELETE and to the exclusion entry.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();

                //Registra a exclusão
                registro.DATADELETE = dataNow;

                //Atualiza o Banco
                Options.Unit.WizardPergunta.Modify(registro);

                //Alimenta a Fila de Sincronizacao do Catalogo Online 
                var response = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarExclusao(codigo, new FilaSincronizacaoModels.RegistroBase(FilaSincronizacaoModels.TabelasCatalogoOnline.WizardPergunta, registro.CODIGOGUID, dataNow));
                // A queue failure is logged; the deletion still reports success.
                if (!response.Success) Logger?.WriteResponse(response);

                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                // ResponseException carries its own response, which is converted instead of
                // wrapping the exception.
                Logger?.WriteException(ex);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        ///<summary>Seleciona um registro da tabela WIZARDPERGUNTAS</summary>
        public SingleResponse<PerguntaModel> Selecionar(int codigo)
        {
            // Unlike SelecionarPergunta, this lookup refuses soft-deleted questions and adds no
            // answer type or instructions.
            try
            {
                var regPergunta = Options.Unit.WizardPergunta.Find(codigo);
                if (regPergunta == null)
                    throw new DBKeyNotFoundException(codigo);

                // A deleted question raises RuleValidationException with a resource message; it is
                // logged as an error and returned.
                if (regPergunta.DATADELETE != null)
                    throw new RuleValidationException(Resources.Services.PerguntaServiceRes.PerguntaExcluida);

                // Only the plain mapping; the minimums are the stored ones.
                return new SingleResponse<PerguntaModel>(MapperWizardPergunta.Map(regPergunta));
            }
            catch (DBKeyNotFoundException ex)
            {
                // Expected failures (missing or deleted) are logged as messages; anything else is
                // logged with the full exception.
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PerguntaModel>(ex);
            }
            catch (RuleValidationException ex)
            {
                Logger?.WriteError(ex.Message);
                return new SingleResponse<PerguntaModel>(ex);
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<PerguntaModel>(ex);
            }
        }

        public ListResponse<PerguntaListaModel> ListarPerguntas()
        {
            try
            {
                // All active questions, in CODIGO order.
                var selectParam = new EFSelectParam<WIZARDPERGUNTAS>
                {
                    Filter = r => r.DATADELETE == null,
                    // ORDENA O RESULTADO POR CÓDIGO
                    Order = (r) => r.OrderBy(p => p.CODIGO)
                };
                //Produtos que são opções das respostas da pergunta
                selectParam.SelectOptions.Includes.Add(r => r.WIZARDOPCOES.Select(o => o.PRODUTODETALHE.PRODUTOS));
                //Personalizados dos tamanhos das opções (tamanho do tipo pizza)
                selectParam.SelectOptions.Includes.Add(r => r.WIZARDOPCOES.Select(o => o.PRODUTODETALHE.PRODUTOTAMANHO.PRODUTOPERSONALIZADO));
                // Option products and their sizes' custom products are loaded in one query for
                // MapToListaModel.
                return new ListResponse<PerguntaListaModel>(Options.Unit.WizardPergunta.Select(selectParam, MapperWizardPergunta.MapToListaModel));
            }
            catch (Exception ex)
            {
                // On failure the list response carries the exception instead of rows.
                Logger?.WriteException(ex);
                return new ListResponse<PerguntaListaModel>(ex);
            }
        }
    }
    //------------------------
    //Perguntas - Cadastro de opcoes
    //------------------------
    public partial class PerguntaService
    {
        ///<summary>Insere um registro na tabela WIZARDOPCOES referente a pergunta do Wizard para o Cliente</summary>
        public SingleResponse<int?> SalvarOpcaoObservacao(OpcaoObservacaoDto dto)
        {
            // Always inserts a new free-text option; no update path exists here. The target
            // question and the texts come from the DTO through the mapper.
            try
            {
                var validationResult = dto.GetValidationResponse();
                validationResult.ThrowWhenFalse(); // Validação

                // One timestamp for DATAINSERT and for the queue entry.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();

                // Cria registro da opcao
                var registroAModificar = new WIZARDOPCOES
                {
                    DATAINSERT = dataNow
                };

                // Passa os parametros de negócio para o registro
                MapperWizardOpcao.Map(dto, registroAModificar);

                // Adiciona no banco
                int? codigoRegistro = Options.Unit.WizardOpcao.Add(registroAModificar);

                //Busca o registro salvo
                registroAModificar = Options.Unit.WizardOpcao.Find(codigoRegistro.Value);
                // The inserted row is read back so the queue entry is built from the row as
                // stored, CODIGOGUID included.
                if (registroAModificar == null)
                    throw new DBKeyNotFoundException(codigoRegistro.Value);

                // The inclusion entry carries the full saved row.
                var response = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarInclusao(codigoRegistro.Value, new FilaSincronizacaoModels.RegistroInclusao<WIZARDOPCOES>(FilaSincronizacaoModels.TabelasCatalogoOnline.WizardOpcao, registroAModificar.CODIGOGUID, registroAModificar, dataNow));
                // A queue failure is logged only; the option stays saved and its code is returned.
                if (!response.Success)
                    Logger?.WriteResponse(response);

                //Retorna o sucesso da operação
                return new SingleResponse<int?>(codigoRegistro);
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToSingleResponse<int?>();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new SingleResponse<int?>(ex);
            }
        }

        ///<summary>Insere um registro na tabela WIZARDOPCOES referente a pergunta do Wizard para o Cliente</summary>
        public IExecutionResponse SalvarOpcoesProduto(int codPergunta, List<OpcaoProdutoDto> opcoes)
        {
            // Inserts one option per DTO for the question, each with the same DATAINSERT, and
            // queues each inclusion as soon as it is saved. An empty list writes nothing and
            // returns success.
            try
            {
                WIZARDOPCOES registroAModificar;
                // Taken once, so every option in the batch shares one insertion time.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();

                // One queue service serves the whole batch.
                IFilaSincronizacaoService providerCatSync = SrvFactory.CriarFilaSincronizacaoService(Options);
                foreach (var row in opcoes)
                {
                    // Cria registro da opcao
                    registroAModificar = new WIZARDOPCOES
                    {
                        CODIGOWIZARDPERGUNTA = codPergunta,
                        DATAINSERT = dataNow,
                    };

                    // Passa os parametros de negócio para o registro
                    MapperWizardOpcao.Map(row, registroAModificar);

                    // Adiciona no banco
                    var codigoRegistro = Options.Unit.WizardOpcao.Add(registroAModificar);

                    //Busca o registro salvo
                    registroAModificar = Options.Unit.WizardOpcao.Find(codigoRegistro);
                    // A row that cannot be read back stops the loop with DBKeyNotFoundException,
                    // and the exception is returned.
                    if (registroAModificar == null)
                        throw new DBKeyNotFoundException(codigoRegistro);

                    // The entry uses the row as read back, so its GUID is the stored one.
                    var response = providerCatSync.RegistrarInclusao(codigoRegistro, new FilaSincronizacaoModels.RegistroInclusao<WIZARDOPCOES>(FilaSincronizacaoModels.TabelasCatalogoOnline.WizardOpcao, registroAModificar.CODIGOGUID, registroAModificar, dataNow));
                    // Queue failures are logged per option and do not stop the batch.
                    if (!response.Success)
                        Logger?.WriteResponse(response);
                }
                // Success means every DTO was inserted.
                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        ///<summary>Exclui um registro da tabela WIZARDOPCOES - Campo DATADELETE passa a ser preenchido</summary>
        public IExecutionResponse ExcluirOpcao(int codOpcao)
        {
            // Soft-deletes one option. The sale-time filters then drop it, and it no longer counts
            // when minimums are lowered.
            try
            {
                var registro = Options.Unit.WizardOpcao.Find(codOpcao);
                if (registro == null)
                    throw new DBKeyNotFoundException(codOpcao);

                // The same timestamp goes to DATADELETE and to the exclusion entry.
                var dataNow = Options.Unit.Db.ObterDataHoraServidor();

                //Registra a exclusão
                registro.DATADELETE = dataNow;

                //Atualiza o Banco
                Options.Unit.WizardOpcao.Modify(registro);

                //Alimenta a Fila de Sincronizacao do Catalogo Online 
                var response = SrvFactory.CriarFilaSincronizacaoService(Options).RegistrarExclusao(codOpcao,
                    new FilaSincronizacaoModels.RegistroBase(FilaSincronizacaoModels.TabelasCatalogoOnline.WizardOpcao, registro.CODIGOGUID, dataNow));
                // Logged only; the option stays deleted.
                if (!response.Success)
                    Logger?.WriteResponse(response);

                // Success is returned even when queueing failed.
                return new ExecutionResponse();
            }
            catch (ResponseException ex)
            {
                Logger?.WriteException(ex);
                return ex.Response.ToExecutionResponse();
            }
            catch (Exception ex)
            {
                Logger?.WriteException(ex);
                return new ExecutionResponse(ex);
            }
        }

        /// <summary>
        /// Administration overload: it lists every active option whatever the state of its
        /// product-detail, unlike the sale overload, which drops unavailable product options.
        /// </summary>
        public ListResponse<OpcaoCadastroModel> ListarOpcoes(int codPergunta)
        {
            try
            {
                // Ascending CODIGO, the same order the sale listing uses.
                var select = new EFSelectParam<WIZARDOPCOES>()
                {
                    //JOIN RELACIONAMENTOS
                    Filter = r => r.CODIGOWIZARDPERGUNTA == codPergunta && r.DATADELETE == null,
                    // CONFIGURA O SELECT PARA RETORNAR EM ORDEM (ASC)
                    Order = (r) => r.OrderBy(o => o.CODIGO)
                };
                //Pré-carrega o produto (receita) e o personalizado do tamanho
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOS);
                // The size's custom product is loaded together with the product, as
                // MapToCadastroModel needs both.
                select.SelectOptions.Includes.Add(r => r.PRODUTODETALHE.PRODUTOTAMANHO.PRODUTOPERSONALIZADO);
                // Each row is mapped straight to the registration model, with no price text built.
                return new ListResponse<OpcaoCadastroModel>(Options.Unit.WizardOpcao.Select(select, MapperWizardOpcao.MapToCadastroModel));
            }
            catch (Exception ex)
            {
                // The error is logged and returned in place of the list.
                Logger?.WriteException(ex);
                return new ListResponse<OpcaoCadastroModel>(ex);
            }
        }
    }

#endregion
}
