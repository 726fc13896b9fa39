using DeliveryIntegration.Domain.EnumsConsumer;
using System;

namespace DeliveryIntegration.Domain.Models
{
    /// <summary>
    /// Código externo de um item do cardápio, lido de volta de um pedido.
    /// </summary>
    public class ExternalCode
    {
        public ExternalCodeTipoEnum Tipo { get; set; }
        /// <summary>Chave do registro a que o código se refere (produto, tamanho ou opção).</summary>
        public int? CodigoPK { get; set; }
        public int? CodigoProdutoDetalhe { get; set; }
    }

    /// <summary>
    /// Lê um código externo. Um número simples é o código do detalhe do produto; os demais têm a
    /// forma "TIPO:CHAVE" ou "TIPO:CHAVE:DETALHE", com TIPO = PD (detalhe), P (produto), PA
    /// (produto agrupador), W (tamanho do wizard) ou WO (opção do wizard).
    /// </summary>
    public static class ExternalCodeBuilder
    {
        /// <summary>
        /// Nulo para um código vazio; FormatException para um código fora dessas formas.
        /// </summary>
        public static ExternalCode Create(string externalCode)
        {
            if (string.IsNullOrWhiteSpace(externalCode))
                return null;

            var texto = externalCode.Trim();
            if (int.TryParse(texto, out int detalhe))
                return new ExternalCode { Tipo = ExternalCodeTipoEnum.ProdutoDetalhe, CodigoProdutoDetalhe = detalhe };

            var partes = texto.Split(':');
            if (partes.Length < 2 || partes.Length > 3 || !int.TryParse(partes[1], out int pk))
                throw new FormatException($"Código externo inválido: {externalCode}");

            int? codigoDetalhe = null;
            if (partes.Length == 3)
            {
                if (!int.TryParse(partes[2], out int d))
                    throw new FormatException($"Código externo inválido: {externalCode}");
                codigoDetalhe = d;
            }

            ExternalCodeTipoEnum tipo;
            switch (partes[0].ToUpperInvariant())
            {
                case "PD": tipo = ExternalCodeTipoEnum.ProdutoDetalhe; codigoDetalhe ??= pk; break;
                case "P": tipo = ExternalCodeTipoEnum.Produto; break;
                case "PA": tipo = ExternalCodeTipoEnum.ProdutoAgrupador; break;
                case "W": tipo = ExternalCodeTipoEnum.Wizard; break;
                case "WO": tipo = ExternalCodeTipoEnum.WizardOpcao; break;
                default: throw new FormatException($"Código externo inválido: {externalCode}");
            }

            return new ExternalCode { Tipo = tipo, CodigoPK = pk, CodigoProdutoDetalhe = codigoDetalhe };
        }
    }

    /// <summary>
    /// Identificação de um item do pedido local enviada como Id do item ao hub.
    /// </summary>
    public class ConsumerItemInfo
    {
        public int ItemID { get; set; }
        public string Type { get; set; }
        public int? ParentItemID { get; set; }
        public string ItemSource { get; set; }
    }
}
