/*
 * Turns raw values into short display text: byte counts into scaled units, durations into day,
 * hour and minute parts, MAC addresses into colon-separated hex, link speeds into Mbps or Gbps,
 * and free text into a filename-safe slug. Every method is static and keeps no state.
 */
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Consumer.Common.Coleta
{
    public static class FormatadorTexto
    {
        /// <summary>
        /// Indexed by how many times the value was divided by 1024; the last entry caps the
        /// scaling, so huge values stay in TB.
        /// </summary>
        private static readonly string[] Unidades = { "bytes", "KB", "MB", "GB", "TB" };

        private static readonly Regex CaracteresForaDoNomeDeArquivo =
            new Regex(@"[^A-Za-z0-9_\-]+", RegexOptions.Compiled);

        public static string Tamanho(long bytes)
        {
            double valor = bytes;
            int unidade = 0;

            // Divides by 1024 until the value is below 1024 or TB is reached, e.g. 1,572,864 bytes
            // → two divisions → 1.5 → "1.5 MB".
            while (valor >= 1024 && unidade < Unidades.Length - 1)
            {
                valor /= 1024;
                unidade++;
            }

            // Below 1024 the raw integer is printed without decimals, e.g. "512 bytes"; negative
            // input also ends here because the loop never runs.
            if (unidade == 0)
            {
                return string.Format("{0} {1}", bytes, Unidades[0]);
            }

            return string.Format("{0:0.##} {1}", valor, Unidades[unidade]);
        }

        public static string Duracao(TimeSpan duracao)
        {
            // Days use the truncated total and seconds are dropped, so 50 hours gives "2d 2h 0min"
            // and 45 seconds gives "0min".
            if (duracao.TotalDays >= 1)
            {
                return string.Format("{0}d {1}h {2}min",
                    (int)duracao.TotalDays, duracao.Hours, duracao.Minutes);
            }
            if (duracao.TotalHours >= 1)
            {
                return string.Format("{0}h {1}min", duracao.Hours, duracao.Minutes);
            }
            return string.Format("{0}min", duracao.Minutes);
        }

        public static string EnderecoFisico(PhysicalAddress endereco)
        {
            byte[] bytes = endereco.GetAddressBytes();
            if (bytes.Length == 0)
                return "(sem MAC)";

            // BitConverter gives hyphen-separated hex pairs, and the hyphens become colons.
            return BitConverter.ToString(bytes).Replace('-', ':');
        }

        public static string Velocidade(long bitsPorSegundo)
        {
            if (bitsPorSegundo <= 0)
                return "desconhecida";

            // Uses decimal megabits (10^6), so 2,500,000,000 bps → 2500 → "2.5 Gbps", and
            // 100,000,000 → "100 Mbps".
            double megabits = bitsPorSegundo / 1000000.0;
            if (megabits >= 1000)
                return string.Format("{0:0.#} Gbps", megabits / 1000);

            return string.Format("{0:0} Mbps", megabits);
        }

        public static string NomeSeguroParaArquivo(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return string.Empty;

            // Each run of characters other than letters, digits, underscore and hyphen becomes one
            // hyphen, then edge hyphens are trimmed, so " Loja 01/Centro " → "Loja-01-Centro".
            string semCaminhoInvalido = CaracteresForaDoNomeDeArquivo.Replace(texto.Trim(), "-");
            return semCaminhoInvalido.Trim('-');
        }
    }
}
