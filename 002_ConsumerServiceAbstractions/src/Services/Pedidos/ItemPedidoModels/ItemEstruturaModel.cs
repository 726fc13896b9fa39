/*
 * Clone starts from a shallow copy for the scalar fields, then rebuilds Principal and each child
 * group through ClonarGrupo, which copies each ItemModel and keeps each entry's Sequence, IsNew
 * and Removed marks.
 */
using System.Linq;
using Consumer.Common.Misc.Sequences;

namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels
{
    /// <summary>
    /// An order item as a tree: the main group and the groups of its optional children.
    /// </summary>
    public class ItemEstruturaModel : IItemEstrutura<ItemGrupoModel>
    {
        public ItemEstruturaModel()
        {
        }

        public ItemEstruturaModel(ItemGrupoModel principal)
        {
            Principal = principal;
        }

        public int? CodigoCampanhaContato { get; set; }
        public int? CodigoItemPai { get; set; }
        public string ErroEnvio { get; set; }
        public SequenceList32<ItemGrupoModel> Filhos { get; set; } = new SequenceList32<ItemGrupoModel>();
        public ItemGrupoModel Principal { get; set; }

        /// <summary>
        /// Copy whose groups and items can be changed without touching this structure.
        /// </summary>
        public ItemEstruturaModel Clone()
        {
            // MemberwiseClone copies the scalar fields; the reference fields still point at the
            // original until they are replaced below.
            var copia = (ItemEstruturaModel)MemberwiseClone();
            copia.Principal = ClonarGrupo(Principal);
            // A null Filhos stays null in the copy; otherwise each entry gets a new wrapper.
            if (Filhos != null)
                copia.Filhos = new SequenceList32<ItemGrupoModel>(Filhos.Select(f => new Sequence32<ItemGrupoModel>(ClonarGrupo(f.Content)) { Sequence = f.Sequence, IsNew = f.IsNew, Removed = f.Removed }));
            return copia;
        }

        private static ItemGrupoModel ClonarGrupo(ItemGrupoModel grupo)
        {
            if (grupo == null) return null;
            // ItemModel.Clone is itself shallow, so each copied item still shares its Observacao
            // object and ItensFichaRemocao list with the original.
            var copia = new ItemGrupoModel(grupo.Item?.Clone());
            if (grupo.Complementos != null)
                copia.Complementos = new SequenceList32<ItemModel>(grupo.Complementos.Select(c => new Sequence32<ItemModel>(c.Content?.Clone()) { Sequence = c.Sequence, IsNew = c.IsNew, Removed = c.Removed }));
            return copia;
        }
    }
}
