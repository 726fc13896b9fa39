using System.Text.RegularExpressions;

namespace Consumer.Utils.Validations
{
    /// <summary>
    /// Validação de CNPJ numérico e alfanumérico: as 12 primeiras posições podem ter letras
    /// maiúsculas; cada caractere vale seu código menos 48 ('0' a '9' = 0 a 9, 'A' = 17 …) e os
    /// dois dígitos verificadores são calculados com os pesos do CNPJ (módulo 11).
    /// </summary>
    public static class ValidadorCnpj
    {
        private static readonly int[] Pesos1 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
        private static readonly int[] Pesos2 = { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
        private static readonly Regex Formato = new Regex(@"^[0-9A-Z]{12}[0-9]{2}$");

        /// <summary>Verdadeiro quando o documento (com ou sem máscara) é um CNPJ válido.</summary>
        public static bool Validar(string documento)
        {
            if (string.IsNullOrWhiteSpace(documento))
                return false;
            string cnpj = Regex.Replace(documento, @"[.\-/\s]", "").ToUpperInvariant();
            if (!Formato.IsMatch(cnpj))
                return false;
            int dv1 = Digito(cnpj, Pesos1);
            int dv2 = Digito(cnpj, Pesos2);
            return cnpj[12] - '0' == dv1 && cnpj[13] - '0' == dv2;
        }

        private static int Digito(string cnpj, int[] pesos)
        {
            int soma = 0;
            for (int i = 0; i < pesos.Length; i++)
                soma += (cnpj[i] - '0') * pesos[i];
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
