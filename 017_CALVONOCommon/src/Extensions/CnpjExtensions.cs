using System;
using System.Text.RegularExpressions;

namespace CALVONO.Common.Extensions
{
    public static class CnpjExtensions
    {
        /// <summary>
        /// Valida os campos de CNPJ.
        /// </summary>
        /// <param name="cnpj">CNPJ informado, sem formatação.</param>
        /// <returns>true caso o CNPJ seja válido, false caso contrário.</returns>
        public static bool ValidaCNPJ(this string cnpj)
        {
            // Null or empty input returns false before the digit checks; any other text is cleaned
            // and must come to exactly 14 characters.
            if (String.IsNullOrEmpty(cnpj))
            {
                return false;
            }

            // Weights for the first check digit run 5 down to 2, then 9 down to 2, over the first
            // 12 digits; the second set adds a leading 6 to cover 13 digits.
            int[] multiplicador1 = new int[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = new int[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

            cnpj = cnpj.Trim();
            cnpj = cnpj.Replace(".", "").Replace("-", "").Replace("/", "");
            if (cnpj.Length != 14)
                return false;
            foreach (char c in cnpj)
                if (c < '0' || c > '9')
                    return false;

            string digito, cnpjProvisorio;
            int soma, resto;
            cnpjProvisorio = cnpj.Substring(0, 12);
            soma = 0;
            for (int i = 0; i < 12; i++)
                soma += int.Parse(cnpjProvisorio[i].ToString()) * multiplicador1[i];

            // A remainder of 0 or 1 gives check digit 0, otherwise 11 minus the remainder; e.g. a
            // sum of 100 leaves 1, so the digit is 0.
            resto = (soma % 11);
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = resto.ToString();
            // The first computed digit is appended so the second pass weighs 13 digits.
            cnpjProvisorio = cnpjProvisorio + digito;
            soma = 0;

            for (int i = 0; i < 13; i++)
                soma += int.Parse(cnpjProvisorio[i].ToString()) * multiplicador2[i];

            resto = (soma % 11);
            if (resto < 2)
                resto = 0;
            else
                resto = 11 - resto;

            digito = digito + resto;
            // Compares the two computed digits with the last two characters of the cleaned input.
            return cnpj.EndsWith(digito);
        }

        public static bool ValidaCPFouCNPJ(this string documento)
        {
            // Accepts the document if either the CNPJ validator or the CPF check passes.
            return Consumer.Utils.Validations.ValidadorCnpj.Validar(documento) || Helper.ValidaCPF(documento);
        }
        public static string FormatarCNPJ(this string CNPJ)
        {
            // Convert.ToUInt64 drops leading zeros, and the custom format restores them to 14
            // digits; e.g. 11222333000181 becomes 11.222.333/0001-81. Throws if the input holds no
            // digits.
            return Convert.ToUInt64(Helper.RetornaNumerosApenas(CNPJ)).ToString(@"00\.000\.000\/0000\-00");
        }

        public static string FormatarCNPJAlfa(this string cnpj)
        {
            // Works on characters instead of a number, so letters are kept in place; any length
            // other than 14 returns the input unchanged.
            string cnpjNumeros = RetornarCnpjCpfSemMascara(cnpj);

            if (cnpjNumeros.Length != 14)
            {
                return cnpj;
            }

            return
                $"{cnpjNumeros.Substring(0, 2)}.{cnpjNumeros.Substring(2, 3)}.{cnpjNumeros.Substring(5, 3)}/{cnpjNumeros.Substring(8, 4)}-{cnpjNumeros.Substring(12, 2)}";
        }

        public static string RetornarCnpjCpfSemMascara(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }

            // Removes dots, hyphens, slashes and whitespace; null or empty gives an empty string.
            return Regex.Replace(str, @"[.\-/\s]", "");
        }
        /// <summary>
        /// Verifica se o CNPJ enviado é válido
        /// Formatos Possívels 99999999000199 ou 99.999.999/0001-99
        /// </summary>
        /// <param name="cnpj"></param>
        /// <returns></returns>
        public static bool VerificaCNPJ(string cnpj)
        {
            // Any exception, including null input or a non-digit character, makes the result
            // false.
            try
            {

                //Formata a string deixando apenas os números
                cnpj = cnpj.Replace(".", "").Replace("/", "").Replace("-", "").Replace("______________", "");
                //Verifica se existe a quantidade correta de números
                if (cnpj.Length != 14)
                    return false;

                //Verifica o se todos os caracteres são iguais
                switch (cnpj)
                {
                    // Strings of one repeated digit can pass the check digit arithmetic, so they
                    // are rejected explicitly.
                    case "11111111111111": return false;
                    case "00000000000000": return false;
                    case "22222222222222": return false;
                    case "33333333333333": return false;
                    case "44444444444444": return false;
                    case "55555555555555": return false;
                    case "66666666666666": return false;
                    case "77777777777777": return false;
                    case "88888888888888": return false;
                    case "99999999999999": return false;
                }

                //Separa os digitos do verificados
                string dig = cnpj.Substring(12, 2);
                cnpj = cnpj.Substring(0, 12);

                //Inicializa a variável contadora e o multiplicador correspondente ao peso segundo a formula de calculo
                int mult = 11;
                int soma = 0;
                int segundaSoma = 0;
                int calc = 2;

                //Totaliza os digitos de acordo com a formula de verificação dos CNPJ's
                for (int x = mult; x >= 0; x--)
                {
                    // Walks the 12 base digits right to left, so the weights start at 2 from the
                    // rightmost digit.
                    int indice = Convert.ToInt16(cnpj.Substring(x, 1));

                    //Quando o peso chega a 9, volta para 2 na próxima posição
                    int peso = calc;
                    // Weights cycle 2..9 and then restart at 2, matching the table
                    // 5,4,3,2,9,8,7,6,5,4,3,2 read backwards.
                    calc = calc == 9 ? 2 : calc + 1;

                    //Realiza os calculo de multiplicação e somatório sobre o valor
                    soma += indice * peso;
                    // The second sum uses each digit's weight shifted by one; the first check
                    // digit is added below with weight 2.
                    segundaSoma += indice * calc;
                }

                //Realiza os calculos do primeiro dígito de verificação.
                soma %= 11;
                int resultado1 = soma < 2 ? 0 : 11 - soma;

                //Realiza e soma do segundo dígito de verificação
                segundaSoma = (segundaSoma + 2 * resultado1) % 11;

                //Realiza os calculos do segundo dígito de verificação.
                int resultado2 = segundaSoma < 2 ? 0 : 11 - segundaSoma;

                //Concatena o valor resultado da verificação.
                string nrDigVerific = resultado1.ToString() + resultado2.ToString();

                //Comparar o resultado do digito verificado, com os digitos passados
                return dig == nrDigVerific;
            }
            catch
            {
                return false;
            }

        }

        public static string FormatarCPFouCNPJ(this string CPFouCNPJ)
        {
            // Eleven digits or fewer is treated as a CPF; anything longer is formatted as a CNPJ.
            if (Helper.RetornaNumerosApenas(CPFouCNPJ).Length <= 11)
            {
                return Helper.FormatarCPF(CPFouCNPJ);
            }
            return CPFouCNPJ.FormatarCNPJAlfa();
        }
    }
}
