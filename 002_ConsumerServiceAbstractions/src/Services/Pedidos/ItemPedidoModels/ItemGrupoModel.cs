/*
 * Groups an item with its complements, which are kept in a SequenceList32 whose entries carry
 * sequence, new and removed markers.
 */
using System;
using Consumer.Common.Misc.Sequences;
namespace Consumer.ServiceAbstractions.Services.Pedidos.ItemPedidoModels;

[Serializable]
public class ItemGrupoModel: IItemComplemento<ItemModel>
{ 
    public ItemModel Item { get; set; }
    public SequenceList32<ItemModel> Complementos { get; set; }

    public ItemGrupoModel()
    {
    }

    public ItemGrupoModel(ItemModel item)
    {
        Item = item;
    }

    /// <summary>
    /// Copy whose item and complements can be changed without touching this group.
    /// </summary>
    public ItemGrupoModel Clone()
    {
        // Item is copied through ItemModel.Clone; a null Item stays null.
        var copia = new ItemGrupoModel(Item?.Clone());
        // Each complement entry is rebuilt with its content cloned and its Sequence, IsNew and
        // Removed values copied, so the copy keeps the same order and markers; a null list stays
        // null.
        if (Complementos != null)
            copia.Complementos = new SequenceList32<ItemModel>(System.Linq.Enumerable.Select(Complementos, c => new Sequence32<ItemModel>(c.Content?.Clone()) { Sequence = c.Sequence, IsNew = c.IsNew, Removed = c.Removed }));
        return copia;
    }
}
