/*
 * Holds the input for creating an order: its customer, collaborator, channel and head count, the
 * first ITENSPEDIDO rows, and the ItemSemEstoque entries. Nullable numbers mark the optional
 * values.
 */
using System;
using System.Collections.Generic;
using CALVONO.Consumer.Data.Entities;
using Consumer.Services.Estoque;

namespace Consumer.Services.Pedido
{
    /// <summary>
    /// Data of a new order and its first items.
    /// </summary>
    public class CriarNovoParam
    {
        public int? Numero { get; set; }
        public string Nome { get; set; }
        public int? CodigoCliente { get; set; }
        public int? CodigoColaborador { get; set; }
        public int CodigoOrigem { get; set; }
        public int QtdPessoas { get; set; }
        public List<ITENSPEDIDO> Items { get; set; }
        /// <summary>
        /// CodigoUsuario is always required, while CodigoUsuarioCriador may be left null.
        /// </summary>
        public int CodigoUsuario { get; set; }
        public int? CodigoUsuarioCriador { get; set; }
        public string Tag { get; set; }
        public List<ItemSemEstoque> ItensSemEstoque { get; set; }
        public string MaquinaId { get; set; }
    }
}
