/*
 * Turns a collection of order item entities into flat view items for a recent-items list. Each
 * item copies its own fields plus some from its order: the number, the code, whether it is closed,
 * and the custom number taken from SENHA. The table-or-card marker is passed in once for all
 * items, and a computed label then describes where each order belongs.
 */
using System.Collections.Generic;

using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class ItemViewModel
    {
        public int Codigo { get; set; }
        public int? CodigoPai { get; set; }
        public int? CodigoItemPedidoTipo { get; set; }
        public string NomeProduto { get; set; }
        public string Detalhes { get; set; }
        public decimal? Quantidade { get; set; }
        public System.DateTime DataHoraCadastro { get; set; }
        public int? NumeroMesa { get; set; }
        public int? CodigoPedido { get; set; }
        public int? CodigoPersonalizado { get; set; }
        public string MesaOuComanda { get; set; }
        public bool PedidoFechado { get; set; }

        /// <summary>
        /// When NumeroMesa equals the integer value of Balcao, Caixa or Delivery, the enum's
        /// description is shown. Other positive numbers become "Mesa" or "Comanda" followed by the
        /// number, and zero, negative or null values give an empty string.
        /// </summary>
        public string MesaBalcaoCaixaDeliveyDescricao {
            get
            {
                string retorno = "";
                switch (NumeroMesa)
                {
                    case (int)PedidosTipo.Balcao:
                    case (int)PedidosTipo.Caixa:
                    case (int)PedidosTipo.Delivery:

                        retorno = EnumHelper.GetDescription((PedidosTipo)NumeroMesa.Value);
                        break;

                    default :
                        // Only "M" gives "Mesa" and any other marker gives "Comanda"; for example,
                        // 12 with "C" gives "Comanda 12" when 12 matches none of the three enum
                        // values.
                        if (NumeroMesa > 0)
                            retorno = (MesaOuComanda.Equals("M") ? "Mesa" : "Comanda") + " " + NumeroMesa.ToString();
                        break;
                }
                return retorno;
            }

        }
    }

    public class UltimosItensViewModel
    {
        public ICollection<ItemViewModel> Itens { get; set; }
        public UltimosItensViewModel(ICollection<ITENSPEDIDO> items, string mesaOuComanda)
        {
            var itens = new List<ItemViewModel>();

            Helper.ForEach(items, (item) =>
            {
                // A null DATAHORACADASTRO becomes DateTime's default value. A null order number
                // becomes 0, which gives an empty label unless 0 is one of the three enum values.
                ItemViewModel iv = new ItemViewModel()
                {
                    Codigo = item.CODIGO,
                    CodigoItemPedidoTipo = item.CODIGOITEMPEDIDOTIPO,
                    CodigoPai = item.CODIGOPAI,
                    DataHoraCadastro = item.DATAHORACADASTRO.GetValueOrDefault(),
                    NomeProduto = item.NOMEPRODUTO,
                    NumeroMesa = item.PEDIDOS.NUMERO.GetValueOrDefault(),
                    Quantidade = item.QUANTIDADE,
                    Detalhes = item.DETALHES,
                    CodigoPedido = item.CODIGOPEDIDO,
                    CodigoPersonalizado = item.PEDIDOS.SENHA,
                    MesaOuComanda = mesaOuComanda,
                    PedidoFechado = item.PEDIDOS.DATAFECHAMENTO.HasValue,

                };
                itens.Add(iv);
            });

            Itens = itens;
        }

    }
}
