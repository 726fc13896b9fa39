/*
 * Builds unsaved order, category and product rows for the data tests, filling every column a test
 * does not vary with fixed values. The rows are linked through their navigation properties: order
 * to items, detail to product, and product to category.
 */
using CALVONO.Consumer.Data.Context;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;

namespace Consumer.Data.Tests
{
    /// <summary>Rows the tests write through the context, with the values the POS gives new rows.</summary>
    internal static class Semente
    {
        /// <summary>
        /// Each tuple becomes one item, and every item is stamped with the order's opening time. A
        /// null detail code gives an item with no product detail, and with no tuples the order gets
        /// an empty item list.
        /// </summary>
        public static PEDIDOS Pedido(DateTime abertura, int numero, params (int? detalhe, decimal qtd, decimal valor)[] itens)
        {
            var pedido = new PEDIDOS
            {
                DATAABERTURA = abertura, NUMERO = numero, NOME = "", TAG = "D", CONTASOLICITADA = "N",
                IMPRESSAOSOLICITADA = "N", QUANTIDADEPESSOAS = 1, CODIGOPEDIDOORIGEM = 1, VALORENTREGA = 0,
                ITENSPEDIDO = new List<ITENSPEDIDO>()
            };
            foreach (var (detalhe, qtd, valor) in itens)
                pedido.ITENSPEDIDO.Add(new ITENSPEDIDO
                {
                    CODIGOPRODUTODETALHE = detalhe, QUANTIDADE = qtd, VALORUNITARIO = valor, DETALHES = "",
                    IMPRESSO = "N", JUNCAOMESA = "N", DATAHORACADASTRO = abertura, CODIGOPEDIDOORIGEM = 1
                });
            return pedido;
        }

        public static ETIQUETAS Categoria(string descricao) =>
            new ETIQUETAS { DESCRICAO = descricao, TIPO = "P", ORDEM = 1 };

        /// <summary>A product of the given type with one size-less detail, flagged for the given channels.</summary>
        public static PRODUTODETALHE Produto(ETIQUETAS categoria, string nome, int tipo, bool desktop, bool comanda, string descontinuado = "N")
        {
            var produto = new PRODUTOS
            {
                ETIQUETAS = categoria, NOME = nome, ESTOQUECONTROLADO = "N", DESCONTINUADO = descontinuado, ITEMCOZINHA = "N",
                ISENTOTAXASERVICO = "N", CODIGOPRODUTOTIPO = tipo, PRECOVENDA = 10m
            };
            // The detail's price (12.5) differs from its product's (10), and the detail's insert
            // time is the current clock.
            return new PRODUTODETALHE
            {
                PRODUTOS = produto, PRECOVENDA = 12.5m, DATAINSERT = DateTime.Now, DESKTOP = desktop, COMANDAMOBILE = comanda
            };
        }
    }
}
