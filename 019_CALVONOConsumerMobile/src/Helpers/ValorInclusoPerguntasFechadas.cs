using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Consumer.Mobile.Areas.Comanda.Models;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace CALVONO.Consumer.Mobile.Helpers
{
    /// <summary>
    /// Calcula o valor incluso a partir de perguntas fechadas para cada produto mostrado na listagem.
    /// </summary>
    public static class ValorInclusoPerguntasFechadas
    {
        public static void Aplicar(ConsumerContext db, IEnumerable<ProdutoPartialViewModel> produtos)
        {
            // Produtos personalizáveis, combos e produtos a kg/lt ficam de fora
            var candidatos = produtos
                .Where(PodeTerValorIncluso)
                .ToList();

            if (candidatos.Count == 0)
                return;

            // Distinct keeps products that repeat in the listing from repeating in the query's IN
            // list.
            var codigosProduto = candidatos.Select(p => p.CodigoProduto).Distinct().ToList();

            // Eager loading lets the options and their products be read below without one extra
            // query per wizard.
            var itens = db.WIZARD
                .Include(w => w.PRODUTODETALHEWIZARD.PRODUTODETALHE)
                .Include(w => w.WIZARDPERGUNTAS.WIZARDOPCOES.Select(o => o.PRODUTODETALHE.PRODUTOS))
                .Where(w => w.DATADELETE == null && w.WIZARDPERGUNTAS.DATADELETE == null)
                .Where(w => codigosProduto.Contains(w.PRODUTODETALHEWIZARD.PRODUTODETALHE.CODIGOPRODUTO))
                .ToList();

            // A product with several wizards gets the sum of the included value of each wizard's
            // question.
            var valoresPorProduto = itens
                .GroupBy(w => w.PRODUTODETALHEWIZARD.PRODUTODETALHE.CODIGOPRODUTO)
                .ToDictionary(
                    g => g.Key,
                    g => g.Sum(w => CalcularValorIncluso(w.WIZARDPERGUNTAS))
                );

            foreach (var produto in candidatos)
            {
                // Products with no matching wizard keep their current value.
                if (valoresPorProduto.TryGetValue(produto.CodigoProduto, out var valor))
                {
                    produto.ValorInclusoPerguntasFechadas = valor;
                }
            }
        }

        internal static bool PodeTerValorIncluso(ProdutoPartialViewModel produto)
        {
            return produto.HasWizard
                && !produto.Personalizavel
                && !produto.IsCombo
                && !produto.PorKgOuLt;
        }

        /// <summary>
        /// Considera apenas opções não deletadas; se a pergunta atender às regras de pergunta fechada,
        /// soma o preço de venda de cada opção multiplicado pela sua quantidade máxima.
        /// </summary>
        private static decimal CalcularValorIncluso(WIZARDPERGUNTAS pergunta)
        {
            // Deleted options are left out of both the paused-product check and the sum.
            var opcoes = pergunta.WIZARDOPCOES.Where(o => !o.DATADELETE.HasValue).ToList();

            // Qualquer opcao referenciando produto fora do ar (deletado ou pausado) invalida a pergunta inteira
            if (opcoes.Any(o => o.PRODUTODETALHE != null && (o.PRODUTODETALHE.DATADELETE.HasValue || o.PRODUTODETALHE.DATAPAUSADO.HasValue)))
            {
                return 0;
            }

            // Mapped to the view model so its closed-question rules can be reused.
            var pergunta2 = new WizardPerguntaViewModel
            {
                QtdRespostaMin = pergunta.QTDRESPOSTASMIN,
                QtdRespostaMax = pergunta.QTDRESPOSTASMAX,
                QtdItensMin = pergunta.QTDITENSMIN,
                QtdItensMax = pergunta.QTDITENSMAX,
                TipoResposta = pergunta.TipoResposta,
                Opcoes = opcoes.Select(o => new WizardOpcaoViewModel { PrecoVenda = o.PrecoVenda, QtdItensMax = o.QTDMAX }).ToList()
            };

            if (!pergunta2.AtendeRegrasPerguntaFechada())
                return 0;

            // Example: an option priced 2.50 with max 2 plus one priced 4.00 with max 1 gives
            // 9.00. A missing price counts as zero.
            return pergunta2.Opcoes.Sum(o => (o.PrecoVenda ?? 0) * o.QtdItensMax);
        }
    }
}
