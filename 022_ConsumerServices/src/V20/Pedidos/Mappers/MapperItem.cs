/*
 * Maps order item rows (ITENSPEDIDO) to the DTO, view, value and return models used by order
 * services, and back from the DTO. Stored "S"/"N" text flags become booleans on the way out and
 * are written back as "S" or "N". MapItemBase and MapItemValor fill the shared members for the
 * view and value models, and they differ in where ValorTotal comes from. Several mappings read
 * PRODUTODETALHE.PRODUTOS, so that chain must be loaded.
 */
using Consumer.CommonObjects;
using Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;
using Consumer.ServiceAbstractions.Services.Pedidos.VendaModels;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Pedidos.Mappers
{
    public static class MapperItem
    {
        /// <summary>
        /// CODIGOITEMPEDIDOTIPO must have a value, because .Value on an empty nullable throws
        /// InvalidOperationException. ValorTotal here includes child items.
        /// </summary>
        private static void MapItemBase(this ITENSPEDIDO self, ItemBase item)
        {
            item.TipoItem = (PedidoItemTipos)self.CODIGOITEMPEDIDOTIPO.Value;
            item.ValorUnitario = self.VALORUNITARIO;
            item.ValorItem = self.VALORITEM;
            item.ValorTotal = self.ValorTotalIncluindoFilhos;
        }

        public static PedidoItemDto Map(this ITENSPEDIDO source)
        {
            var dest = source.MapObject<PedidoItemDto>();
            dest.Ativo = !source.DATADELETE.HasValue;
            dest.ImpressaoSolicitada = source.IMPRESSO == "S";
            dest.JuncaoMesaSolicitada = source.JUNCAOMESA == "S";
            dest.FichaConsumoImpressa = source.IMPRESSOFICHACONSUMO == "S";
            dest.CadastradoEm = source.DATAHORACADASTRO;
            dest.ExcluidoEm = source.DATADELETE;
            dest.ProduzidoEm = source.DATAHORAPRODUZIDO;
            dest.EntregueEm = source.DATAHORAENTREGUE;
            // Missing version numbers map to 0.
            dest.VersaoRegistro = source.VERSAOREG.GetValueOrDefault();
            dest.VersaoSincronizada = source.VERSAOSINC.GetValueOrDefault();
            dest.ValorTotal = source.ValorTotal;
            return dest;
        }

        public static void Map(this PedidoItemDto source, ITENSPEDIDO dest)
        {
            // The flag and date columns are written after the generic copy, so these explicit
            // values win. A false flag becomes "N", never null.
            source.CopyPropertiesTo(dest);
            dest.IMPRESSO = source.ImpressaoSolicitada ? "S" : "N";
            dest.JUNCAOMESA = source.JuncaoMesaSolicitada ? "S" : "N";
            dest.IMPRESSOFICHACONSUMO = source.FichaConsumoImpressa ? "S" : "N";
            dest.DATAHORACADASTRO = source.CadastradoEm;
            dest.DATADELETE = source.ExcluidoEm;
            dest.DATAHORAPRODUZIDO = source.ProduzidoEm;
            dest.DATAHORAENTREGUE = source.EntregueEm;
        }

        public static PedidoItemVisaoModel MapPedidoItemVisao(this ITENSPEDIDO source)
        {
            var dest = source.MapObject<PedidoItemVisaoModel>();
            dest.Ativo = !source.DATADELETE.HasValue;
            dest.ImpressaoSolicitada = source.IMPRESSO == OpcoesSN.Sim;
            dest.JuncaoMesaSolicitada = source.JUNCAOMESA == OpcoesSN.Sim;
            dest.FichaConsumoImpressa = source.IMPRESSOFICHACONSUMO == OpcoesSN.Sim;
            dest.CadastradoEm = source.DATAHORACADASTRO;
            dest.ExcluidoEm = source.DATADELETE;
            dest.ProduzidoEm = source.DATAHORAPRODUZIDO;
            dest.EntregueEm = source.DATAHORAENTREGUE;
            dest.Observacao = source.DETALHES;
            dest.TipoItem = (PedidoItemTipos)source.CODIGOITEMPEDIDOTIPO.Value;
            dest.OrigemEnum = (PedidoOrigens?)source.CODIGOPEDIDOORIGEM;
            dest.PrecoCusto = source.PRECOCUSTO;
            dest.ValorUnitario = source.VALORUNITARIO.GetValueOrDefault();
            // ValorItem gets the item's own total, while the total set through ItemBase below also
            // includes child items.
            dest.ValorItem = source.ValorTotal;
            dest.ValorComplemento = source.VALORCOMPLEMENTO;
            dest.ValorFilho = source.VALORFILHO;
            ((ItemBase)dest).ValorTotal = source.ValorTotalIncluindoFilhos;

            // Printing is tri-state here: Sim gives true, Nao gives false, and any other value,
            // including null, leaves it null.
            dest.ImpressaoRealizada = null;
            if (source.ImpressoOrNull == OpcoesSN.Sim)
                dest.ImpressaoRealizada = true;
            if (source.ImpressoOrNull == OpcoesSN.Nao)
                dest.ImpressaoRealizada = false;

            dest.CodigoProduto = source.PRODUTODETALHE.PRODUTOS.CODIGO;
            dest.CodigoPersonalizado = source.PRODUTODETALHE.PRODUTOS.CODIGOPERSONALIZADO;

            // The name is empty when no collaborator is set; otherwise CONTATOS must be loaded.
            dest.NomeColaborador = source.CODIGOCOLABORADOR.HasValue ? source.CONTATOS.NOME : "";

            return dest;
        }

        /// <summary>
        /// Unlike MapItemBase, this takes ValorTotal from the stored VALORTOTAL column, and a
        /// missing quantity becomes 0.
        /// </summary>
        private static void MapItemValor(this ITENSPEDIDO self, IItemValor item)
        {
            item.TipoItem = (PedidoItemTipos)self.CODIGOITEMPEDIDOTIPO.Value;
            item.OrigemEnum = (PedidoOrigens?)self.CODIGOPEDIDOORIGEM;
            item.Quantidade = self.QUANTIDADE.GetValueOrDefault();
            item.PrecoCusto = self.PRECOCUSTO;
            item.ValorUnitario = self.VALORUNITARIO;
            item.ValorItem = self.VALORITEM;
            item.ValorComplemento = self.VALORCOMPLEMENTO;
            item.ValorFilho = self.VALORFILHO;
            item.ValorTotal = self.VALORTOTAL;
        }

        public static VisaoItemModel MapVisaoItem(this ITENSPEDIDO self)
        {
            var dest = self.MapObject<VisaoItemModel>();
            MapItemBase(self, dest);
            dest.Observacao = self.DETALHES;
            return dest;
        }

        public static ItemModel MapItemModel(this ITENSPEDIDO self)
        {
            // Built with new rather than MapObject, so only the members set here and in
            // MapItemValor are filled.
            var dest = new ItemModel();
            MapItemValor(self, dest);

            dest.Codigo = self.CODIGO;
            dest.CodigoProdutoDetalhe = self.CODIGOPRODUTODETALHE.Value;
            dest.CodigoProduto = self.PRODUTODETALHE.PRODUTOS.CODIGO;
            dest.NomeProduto = self.NOMEPRODUTO;
            dest.CodigoColaborador = self.CODIGOCOLABORADOR;
            // Here printing is a plain boolean: anything other than Sim, including null, gives
            // false.
            dest.ImpressaoRealizada = self.IMPRESSO == OpcoesSN.Sim;

            // With a null PROMOCAO collection the null-conditional Count fails the test and this
            // block is skipped. When there are several promotions, only the first one's code is
            // used.
            if (self.PROMOCAO?.Count > 0)
            {
                dest.CodigoPromocao = self.PROMOCAO.FirstOrDefault().CODIGO;
            }

            // The wizard option code is set only when the item has a selected option row.
            if (self.ITEMPEDIDOWIZARDOPCAO != null)
            {
                dest.CodigoOpcaoWizardSelecionada = self.ITEMPEDIDOWIZARDOPCAO.CODIGOWIZARDOPCAO;
            }
            // When the item has no origin item, CodigoItemOrigem is left at the default ItemModel
            // gives it.
            if (self.CODIGOITEMORIGEM.HasValue)
            {
                dest.CodigoItemOrigem = self.CODIGOITEMORIGEM;
            }

            return dest;
        }

        public static ItemValorModel MapItemValorModel(this ITENSPEDIDO self)
        {
            var dest = self.MapObject<ItemValorModel>();
            MapItemValor(self, dest);
            if (self.ITEMPEDIDOWIZARDOPCAO != null)
            {
                dest.CodigoOpcaoWizardSelecionada = self.ITEMPEDIDOWIZARDOPCAO.CODIGOWIZARDOPCAO;
            }
            return dest;
        }

        /// <summary>
        /// The product name becomes the description of the returned item.
        /// </summary>
        public static PedidoItemDevolucao MapPedidoItemDevolucao(this ITENSPEDIDO source)
        {
            var dest = source.MapObject<PedidoItemDevolucao>();
            dest.Descricao = source.NOMEPRODUTO;
            return dest;
        }
    }
}
