/*
 * Reports what changed between an order item and the item produced by editing it.
 * CompararItemEditado loads the original structure and the one found through
 * LocalizarPorItemOrigem. It compares the two principal groups with CompararItemGrupo, then
 * matches children in both directions, merging change flags and per-item log lines into one
 * ComparacaoResult. CompararItemGrupo diffs a single group: quantity, product detail, complements,
 * free and listed observations, and removal-sheet entries. CalcularValorItemInternal separately
 * prices a line from its quantity, an optional parent quantity and a unit price, with a floor of
 * zero or 0.01.
 */
using System;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Pedidos.PedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.Utils.Extensions.Logging;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;

namespace Consumer.Services.V20.Pedidos
{
    public partial class ItemPedidoService : ServiceUnit, ServiceAbstractions.Services.Pedidos.IItemPedidoService
    {
        private ServiceAbstractions.Services.Produtos.ICalculoPrecoService srvCalculoPreco;
        private ServiceAbstractions.Services.Promocoes.ICampanhaService srvCampanha;
        private ServiceAbstractions.Services.Produtos.IEstoqueService srvEstoque;
        private ServiceAbstractions.Services.Geral.ILogService srvLog;
        private ServiceAbstractions.Services.Geral.IMensagemService srvMensagem;
        private ServiceAbstractions.Services.Promocoes.IPromocaoService srvPromocao;

        /// <summary>
        /// Diffs one original group against its edited counterpart and returns flags plus at most
        /// one ItemPedidoEditado, added only when HouveAlteracao reports a change. With
        /// incluirNomeProdLog set, every log line is indented and the product name is put on top as
        /// a header, which is how children are laid out under the principal.
        /// </summary>
        private ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult CompararItemGrupo(ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ItemGrupoModel itemOriginal, ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ItemGrupoModel itemEditado, bool incluirNomeProdLog)
        {
            var itemComparado = new ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult();
            var log = "";

            if (incluirNomeProdLog)
            {
                // Prefix for every log line below, so child changes read as a nested list under
                // the name inserted at the end.
                log = "  - ";
            }

            var itemEditadoLog = new ServiceAbstractions.Services.Pedidos.PedidoModels.ItemPedidoEditado();
            itemEditadoLog.CodigoItem = itemEditado.Item.Codigo;

            // Verificando Quantidade
            if (itemOriginal.Item.Quantidade != itemEditado.Item.Quantidade && itemOriginal.Item.Quantidade > 0 && !Consumer.Services.All.PedidoItemFuncoes.VerificarComboOuTamanhoPersonalizado(itemOriginal.Item.TipoItem))
            {
                // Only counted when the original quantity is above zero and
                // VerificarComboOuTamanhoPersonalizado rejects the original type; e.g. 2 to 3 logs
                // "de 2 para 3", while an original of 0 is ignored.
                itemComparado.AlterouQuantidade = true;
                itemEditadoLog.LogAlteracoes.Add($"{log}Alterou a qtd. >>> de {itemOriginal.Item.Quantidade} para {itemEditado.Item.Quantidade}");
            }

            // Verificando se mudou o produto
            if (itemOriginal.Item.CodigoProdutoDetalhe != itemEditado.Item.CodigoProdutoDetalhe)
            {
                // A different product detail code is reported as a size change, using the product
                // names of both sides.
                itemComparado.AlterouCodigoProdutoDetalhe = true;
                itemEditadoLog.LogAlteracoes.Add($"{log}Alterou o tamanho >>> de {itemOriginal.Item.NomeProduto} para {itemEditado.Item.NomeProduto}");
            }

            // Verificando se houve alterações nos complementos - Removendo
            foreach (var comOrig in itemOriginal.Complementos)
            {
                // Complements are paired by CodigoProdutoDetalhe; FirstOrDefault takes the first
                // match, so repeated detail codes all compare against the same edited entry.
                var comEdit = itemEditado.Complementos.FirstOrDefault(f => f.Content.CodigoProdutoDetalhe == comOrig.Content.CodigoProdutoDetalhe);
                if (comEdit == null)
                {
                    itemComparado.AlterouComplementos = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Removeu o compl. {comOrig.Content.Quantidade}x {comOrig.Content.NomeProduto}");
                }
                else if (comOrig.Content.Quantidade != comEdit.Content.Quantidade)
                {
                    itemComparado.AlterouComplementos = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Qtd. do compl. {comOrig.Content.NomeProduto}: de {comOrig.Content.Quantidade} para {comEdit.Content.Quantidade}");
                }
            }

            // Verificando se houve alterações nos complementos - Inserindo novo complemento
            foreach (var comEdit in itemEditado.Complementos)
            {
                // This pass only looks for complements absent from the original; quantity
                // differences were already handled in the pass above.
                var comOrig = itemOriginal.Complementos.FirstOrDefault(f => f.Content.CodigoProdutoDetalhe == comEdit.Content.CodigoProdutoDetalhe);
                if (comOrig == null)
                {
                    itemComparado.AlterouComplementos = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Adic. compl. {comEdit.Content.Quantidade}x {comEdit.Content.NomeProduto}");
                }
            }

            // Verificando se houve alterações nas Observações
            if (itemOriginal.Item.Observacao.Livre != itemEditado.Item.Observacao.Livre)
            {
                // Plain string inequality, so null versus an empty string also counts as a change.
                itemComparado.AlterouObservacao = true;
                itemEditadoLog.LogAlteracoes.Add($"{log}Alterou a obs. para >>> {itemEditado.Item.Observacao.Livre}");
            }

            // Verificando se houve alterações do lista de obs selecionadas - Removendo Obs
            foreach (var obs in itemOriginal.Item.Observacao.Lista)
            {
                // Listed observations are paired by Chave only; a changed Descricao under the same
                // key is not detected.
                var obsEdit = itemEditado.Item.Observacao.Lista.FirstOrDefault(f => f.Chave == obs.Chave);
                if (obsEdit == null)
                {
                    itemComparado.AlterouObservacao = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Removeu a obs. {obs.Descricao}");
                }
            }

            // Verificando se houve alterações do lista de obs selecionadas - Adicionando Obs
            foreach (var obs in itemEditado.Item.Observacao.Lista)
            {
                var obsOrig = itemOriginal.Item.Observacao.Lista.FirstOrDefault(f => f.Chave == obs.Chave);
                if (obsOrig == null)
                {
                    itemComparado.AlterouObservacao = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Adic. obs. {obs.Descricao}");
                }
            }

            // Verificando se houve alterações nas observações do Grupo
            foreach (var ficha in itemOriginal.Item.ItensFichaRemocao)
            {
                // Removal-sheet entries are paired by Chave; each missing or new entry adds the
                // same generic line, so it can appear several times.
                var editFicha = itemEditado.Item.ItensFichaRemocao.FirstOrDefault(f => f.Chave == ficha.Chave);
                if (editFicha == null)
                {
                    itemComparado.AlterouObservacao = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Alterou observações da ficha");
                }
            }

            // Verificando se houve alterações nas observações do Grupo
            foreach (var ficha in itemEditado.Item.ItensFichaRemocao)
            {
                var origFicha = itemOriginal.Item.ItensFichaRemocao.FirstOrDefault(f => f.Chave == ficha.Chave);
                if (origFicha == null)
                {
                    itemComparado.AlterouObservacao = true;
                    itemEditadoLog.LogAlteracoes.Add($"{log}Alterou observações da ficha");
                }
            }

            // Inserted at index 0 after all checks so the name heads the lines; a null name
            // becomes an empty header.
            if (itemComparado.HouveAlteracao && incluirNomeProdLog)
            {
                itemEditadoLog.LogAlteracoes.Insert(0, itemEditado.Item.NomeProduto ?? "");
            }

            if (itemComparado.HouveAlteracao)
            {
                // Unchanged groups contribute no entry, so callers can append ItensEditados
                // without filtering.
                itemComparado.ItensEditados.Add(itemEditadoLog);
            }

            return itemComparado;
        }

        /// <summary>
        /// Returns an empty result, not an error, when VerificarImpressaoPrincipalOuFilhos is false
        /// or no edited item exists. Any exception, including the key-not-found ones thrown here,
        /// is logged and returned inside the response.
        /// </summary>
        public CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult> CompararItemEditado(int codItemOriginal)
        {
            var itemComparado = new ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult();

            try
            {
                // When this check fails, comparison stops at once with every flag left at its
                // default.
                if (!Options.Unit.PedidoItem.VerificarImpressaoPrincipalOuFilhos(codItemOriginal))
                {
                    return new CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult>(itemComparado);
                }

                // Carregando modelo Original do Item
                var itemOriginal = CriarItemEstruturaModelInternal(codItemOriginal, true, false);

                if (itemOriginal == null)
                {
                    // Caught by the handler below and turned into an error response.
                    throw new Common.Db.DBKeyNotFoundException(codItemOriginal);
                }

                // Carregando o item Editado do Item - Localizado por Item Origem
                var itemOr = Options.Unit.PedidoItem.LocalizarPorItemOrigem(codItemOriginal);

                // Retorna caso o item editado não esteja localizado
                if (itemOr == null)
                {
                    // An item with no edited counterpart yields an empty result rather than an
                    // error.
                    return new CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult>(itemComparado);
                }

                // Carregando modelo Editado do Item
                var itemEditado = CriarItemEstruturaModelInternal(itemOr.CODIGO, true, true);

                if (itemEditado == null)
                {
                    throw new Common.Db.DBKeyNotFoundException(codItemOriginal);
                }

                // The principal is compared without the name header; its result becomes the
                // accumulator the child loops add to.
                itemComparado = CompararItemGrupo(itemOriginal.Principal, itemEditado.Principal, false);
                itemComparado.CodigoNovoItemPosEdicao = itemEditado.Principal.Item.Codigo;
                // Marked when the edited principal is of the Fracionado or Personalizado type.
                if (itemEditado.Principal.Item.TipoItem == PedidoItemTipos.Fracionado || itemEditado.Principal.Item.TipoItem == PedidoItemTipos.Personalizado)
                {
                    itemComparado.ItemPersonalizadoOuFracionado = true;
                }

                // Verificando se houve alterações nos filhos do principal
                foreach (var filho in itemOriginal.Filhos)
                {
                    // Edited children are found through CodigoItemOrigem pointing at the original
                    // child's code.
                    var filhoEditado = itemEditado.Filhos.Where(r => r.Content.Item.CodigoItemOrigem == filho.Content.Item.Codigo).Select(r => r.Content).FirstOrDefault();

                    if (filhoEditado == null)
                    {
                        // A child with no edited counterpart is logged as a removal entry with
                        // Removido set.
                        itemComparado.AlterouItemFracionado = true;
                        var itemEditadoLog = new ServiceAbstractions.Services.Pedidos.PedidoModels.ItemPedidoEditado();
                        itemEditadoLog.CodigoItem = filho.Content.Item.Codigo;
                        itemEditadoLog.Removido = true;
                        itemEditadoLog.LogAlteracoes.Add($"* Removeu: {filho.Content.Item.NomeProduto}");
                        itemComparado.ItensEditados.Add(itemEditadoLog);
                    }
                    else
                    {
                        // Only quantity, complement and observation flags are lifted into the
                        // combined result; the child's entries, empty when unchanged, are appended
                        // either way.
                        var comparacao = CompararItemGrupo(filho.Content, filhoEditado, true);
                        if (comparacao.AlterouQuantidade)
                            itemComparado.AlterouQuantidade = true;
                        if (comparacao.AlterouComplementos)
                            itemComparado.AlterouComplementos = true;
                        if (comparacao.AlterouObservacao)
                            itemComparado.AlterouObservacao = true;

                        itemComparado.ItensEditados.AddRange(comparacao.ItensEditados);
                    }
                }

                // The reverse pass matches by CodigoProdutoDetalhe instead of CodigoItemOrigem.
                // Conteudo children must also share Sequence, so two Conteudo children of the same
                // product at sequences 1 and 2 each need an original at that sequence.
                foreach (var filho in itemEditado.Filhos)
                {
                    ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ItemGrupoModel filhoOriginal = null;
                    if (filho.Content.Item.TipoItem == PedidoItemTipos.Conteudo)
                    {
                        filhoOriginal = itemOriginal.Filhos.Where(r => r.Sequence == filho.Sequence && r.Content.Item.CodigoProdutoDetalhe == filho.Content.Item.CodigoProdutoDetalhe)
                                                      .Select(r => r.Content).FirstOrDefault();
                    }
                    else
                    {
                        filhoOriginal = itemOriginal.Filhos.Where(r => r.Content.Item.CodigoProdutoDetalhe == filho.Content.Item.CodigoProdutoDetalhe)
                                                      .Select(r => r.Content).FirstOrDefault();
                    }

                    if (filhoOriginal == null)
                    {
                        // Any edited child without an original match counts as an addition.
                        itemComparado.AlterouItemFracionado = true;
                        var itemEditadoLog = new ServiceAbstractions.Services.Pedidos.PedidoModels.ItemPedidoEditado();
                        itemEditadoLog.CodigoItem = filho.Content.Item.Codigo;
                        itemEditadoLog.LogAlteracoes.Add($"* Adic.: {filho.Content.Item.NomeProduto}");
                        itemComparado.ItensEditados.Add(itemEditadoLog);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logger may be null, so logging is skipped rather than failing inside the
                // handler.
                Logger?.WriteException(ex);
                return new CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult>(ex);
            }

            return new CommonObjects.Responses.SingleResponse<ServiceAbstractions.Services.Pedidos.ItemPedidoModels.ComparacaoResult>(itemComparado);
        }

        /// <summary>
        /// Example: Quantidade 0.5 with QuantidadePai 3 gives 1.5; at ValorUnitario 10 the value is
        /// 15 before TruncarValor.
        /// </summary>
        private decimal CalcularValorItemInternal(ServiceAbstractions.Services.Pedidos.ItemPedidoModels.IItemPreco novoItem, ServiceAbstractions.Services.Pedidos.ItemPedidoModels.CalculoValorItemParam param)
        {
            var quantidadeItem = novoItem.Quantidade;

            // QuantidadePai is nullable; null and non-positive values leave the item quantity
            // unscaled.
            if (param.QuantidadePai > 0)
                quantidadeItem *= param.QuantidadePai.Value;

            // Rounds to four decimals with halves away from zero, e.g. 0.33335 becomes 0.3334.
            quantidadeItem = Math.Round(quantidadeItem, 4, MidpointRounding.AwayFromZero);

            // The null-coalescing applies to the product, so a null ValorUnitario gives 0.
            var valor = (quantidadeItem * novoItem.ValorUnitario ?? 0).TruncarValor();

            if (valor <= 0)
            {
                // Zero or negative values become 0, or 0.01 when the quantity is positive and
                // AtribuirMinimo is set; e.g. a free item at quantity 1 is priced 0.01.
                valor = 0;

                if (quantidadeItem > 0 && param.AtribuirMinimo)
                    valor = 0.01m;
            }

            return valor;
        }
    }
}
