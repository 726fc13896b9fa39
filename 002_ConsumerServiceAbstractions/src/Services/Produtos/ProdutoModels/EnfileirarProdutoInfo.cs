/*
 * Collects, for one product, how many rows were queued per table and which tables failed.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels
{
    public class EnfileirarProdutoInfo
    {
        public int CodigoProduto { get; set; }
        public Dictionary<string, int> Enfileirados { get; set; }
        public List<string> Falhas { get; set; }

        /// <summary>
        /// Lazily creates the dictionary; a repeated table overwrites its count instead of adding
        /// to it.
        /// </summary>
        public void RegistrarEnfileirados(string tabela, int quantidade)
        {
            (Enfileirados ??= new Dictionary<string, int>())[tabela] = quantidade;
        }

        /// <summary>
        /// Lazily creates the list; a table that fails twice is listed twice.
        /// </summary>
        public void RegistrarFalha(string tabela)
        {
            (Falhas ??= new List<string>()).Add(tabela);
        }
    }
}
