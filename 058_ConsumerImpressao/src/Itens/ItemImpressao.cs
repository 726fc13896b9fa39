using System.Collections.Generic;
using System.Drawing;

namespace Consumer.Impressao.Itens
{
    /// <summary>
    /// One printed piece of a receipt, from top to bottom: a line of texts side by side, a dotted rule,
    /// the logo or a QR code.
    /// </summary>
    public abstract class ItemImpressao { }

    /// <summary>
    /// One line: a single text, or several texts laid out as columns (the first takes the free width).
    /// </summary>
    public class LinhaImpressao : ItemImpressao
    {
        public LinhaImpressao(IEnumerable<TextoImpressao> textos)
        {
            Textos = new List<TextoImpressao>(textos);
        }

        public List<TextoImpressao> Textos { get; }
    }

    public class LinhaPontilhadaImpressao : ItemImpressao { }

    public class LogoImpressao : ItemImpressao
    {
        public LogoImpressao(byte[] imagem)
        {
            Imagem = imagem;
        }

        public byte[] Imagem { get; }
    }

    public class QrCodeImpressao : ItemImpressao
    {
        public QrCodeImpressao(string conteudo)
        {
            Conteudo = conteudo;
        }

        public string Conteudo { get; }
    }

    /// <summary>A text with its alignment and font style.</summary>
    public class TextoImpressao
    {
        public string Texto { get; set; }
        public StringAlignment Alinhamento { get; set; }
        public EstilosFonte Estilo { get; set; }
    }

    public static class ImpressaoCreator
    {
        public static TextoImpressao CriarTexto(string texto, StringAlignment alinhamento = StringAlignment.Near, EstilosFonte estilo = EstilosFonte.Normal)
        {
            return new TextoImpressao { Texto = texto, Alinhamento = alinhamento, Estilo = estilo };
        }
    }
}
