/*
 * Holds the column widths shared by receipt formatters and splits text into fixed-width pieces.
 * The constructor fixes the quantity, price, blank and value columns and derives both description
 * widths from the line width. Subclasses then read these widths and pass one to QuebrarLinha when
 * a text overflows its column.
 */
using System.Collections.Generic;

namespace Consumer.Services.V20.Pedidos.Formatadores
{
    public abstract class FormatadorCupom
    {
        protected int TamanhoLinha { get; private set; }
        protected int ItemTamanhoQuantidade { get; private set; }
        protected int ItemTamanhoPreco { get; private set; }
        protected int ItemTamanhoDescricao { get; private set; }
        protected int TotalTamanhoVazia { get; private set; }
        protected int TotalTamanhoValor { get; private set; }
        protected int TotalTamanhoDescricao { get; private set; }

        public FormatadorCupom(int tamanhoLinha = 44)
        {
            TamanhoLinha = tamanhoLinha;
            ItemTamanhoQuantidade = 5;
            ItemTamanhoPreco = 10;
            TotalTamanhoVazia = 14;
            TotalTamanhoValor = 10;

            // With the default 44-character line, the item description gets 44 - (5 + 10) = 29
            // characters and the total description gets 44 - (14 + 10) = 20.
            ItemTamanhoDescricao = TamanhoLinha - (ItemTamanhoQuantidade + ItemTamanhoPreco);
            TotalTamanhoDescricao = TamanhoLinha - (TotalTamanhoVazia + TotalTamanhoValor);
        }

        protected string[] QuebrarLinha(string conteudo, int tamanho)
        {
            List<string> linhas = new List<string>();
            int posicao = 0;
            int novoTamanho = 0;
            string novaLinha = "";

            while (posicao < conteudo.Length)
            {
                novoTamanho = tamanho;
                // The last piece takes only what remains: a 65-character text split at 29 gives
                // pieces of 29, 29 and 7. An empty text yields an empty array.
                if ((posicao + novoTamanho) > conteudo.Length)
                    novoTamanho = conteudo.Length - posicao;

                novaLinha = conteudo.Substring(posicao, novoTamanho);
                linhas.Add(novaLinha);

                posicao += novoTamanho;
            }

            return linhas.ToArray();
        }
    }
}
