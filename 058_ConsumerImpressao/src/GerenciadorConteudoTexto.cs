using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Consumer.Impressao.Itens;

namespace Consumer.Impressao
{
    /// <summary>
    /// Lays a built receipt out as plain text, as many characters wide as this machine's printer has
    /// columns (48 when none is set), for printers and terminals that take text.
    /// </summary>
    /// <remarks>
    /// A line of several texts keeps the last ones in columns of at least <see cref="LarguraMinimaColuna"/>
    /// characters at the right, one space apart, and gives the first text the width left; a text too long
    /// for its width goes on in the next lines. Font styles do not show in text.
    /// </remarks>
    public class GerenciadorConteudoTexto
    {
        public const int ColunasPadrao = 48;
        public const int LarguraMinimaColuna = 10;

        private static readonly string[] QuebrasLinha = { "\r\n", "\n", "\r" };

        /// <param name="ignorarImagens">
        /// True leaves the logo and QR codes out; false writes each as a bracketed line in its place.
        /// </param>
        public GerenciadorConteudoTexto(CupomBaseV2 cupom, bool ignorarImagens)
        {
            var colunasImpressora = cupom.Settings?.ImpressaoLocal?.ColunasImpressao ?? 0;
            Colunas = colunasImpressora > 0 ? colunasImpressora : ColunasPadrao;

            foreach (var item in cupom.Itens)
                Escrever(item, ignorarImagens);
        }

        public int Colunas { get; }

        public StringBuilder ConteudoTexto { get; } = new StringBuilder();

        private void Escrever(ItemImpressao item, bool ignorarImagens)
        {
            switch (item)
            {
                case LinhaPontilhadaImpressao _:
                    ConteudoTexto.AppendLine(new string('-', Colunas));
                    break;
                case LogoImpressao _:
                    if (!ignorarImagens)
                        EscreverLinhas("[LOGO]", Colunas, StringAlignment.Center);
                    break;
                case QrCodeImpressao qr:
                    if (!ignorarImagens)
                        EscreverLinhas($"[QR CODE: {qr.Conteudo}]", Colunas, StringAlignment.Center);
                    break;
                case LinhaImpressao linha when linha.Textos.Count == 1:
                    foreach (var trecho in (linha.Textos[0].Texto ?? string.Empty).Split(QuebrasLinha, StringSplitOptions.None))
                        EscreverLinhas(trecho, Colunas, linha.Textos[0].Alinhamento);
                    break;
                case LinhaImpressao linha when linha.Textos.Count > 1:
                    EscreverColunas(linha.Textos);
                    break;
            }
        }

        private void EscreverLinhas(string texto, int largura, StringAlignment alinhamento)
        {
            foreach (var parte in Quebrar(texto, largura))
                ConteudoTexto.AppendLine(Alinhar(parte, largura, alinhamento).TrimEnd());
        }

        private void EscreverColunas(List<TextoImpressao> textos)
        {
            var demais = textos.Skip(1).Select(t => new { Texto = UmaLinha(t.Texto), t.Alinhamento }).ToList();
            var larguras = demais.Select(t => Math.Max(t.Texto.Length, LarguraMinimaColuna)).ToList();
            var larguraPrimeira = Math.Max(1, Colunas - larguras.Sum() - larguras.Count);

            var partes = Quebrar(UmaLinha(textos[0].Texto), larguraPrimeira);
            for (var i = 0; i < partes.Count; i++)
            {
                var linha = new StringBuilder(Alinhar(partes[i], larguraPrimeira, textos[0].Alinhamento));
                if (i == 0)
                {
                    for (var c = 0; c < demais.Count; c++)
                        linha.Append(' ').Append(Alinhar(demais[c].Texto, larguras[c], demais[c].Alinhamento));
                }
                ConteudoTexto.AppendLine(linha.ToString().TrimEnd());
            }
        }

        private static string UmaLinha(string texto)
        {
            // Leading spaces stay: they are the indentation of add-ons and child items.
            return string.Join(" ", (texto ?? string.Empty).Split(QuebrasLinha, StringSplitOptions.RemoveEmptyEntries)).TrimEnd();
        }

        private static string Alinhar(string texto, int largura, StringAlignment alinhamento)
        {
            switch (alinhamento)
            {
                case StringAlignment.Far:
                    return texto.PadLeft(largura);
                case StringAlignment.Center:
                    return texto.PadLeft(texto.Length + Math.Max(0, (largura - texto.Length) / 2)).PadRight(largura);
                default:
                    return texto.PadRight(largura);
            }
        }

        /// <summary>Breaks a text into pieces no wider than the width, between words where it can.</summary>
        private static List<string> Quebrar(string texto, int largura)
        {
            var partes = new List<string>();
            var resto = texto ?? string.Empty;
            while (resto.Length > largura)
            {
                var corte = resto.LastIndexOf(' ', largura);
                if (corte <= 0)
                    corte = largura;
                partes.Add(resto.Substring(0, corte).TrimEnd());
                resto = resto.Substring(corte).TrimStart();
            }
            partes.Add(resto);
            return partes;
        }
    }
}
