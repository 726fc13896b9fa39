using System;
using System.Collections.Generic;
using System.Linq;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.Diversos;

namespace Consumer.Services.V20.Crm
{
    // =================================================================
    // Resolve variaveis de template de campanha a partir da agregacao
    // DadosMensagem.
    //
    // Mapeamento em 2 camadas:
    //  - por NomeQrCode (variaveis da campanha);
    //  - por NomeMetaValor (compatibilidade com templates legados).
    //
    // Se o leitor nao encontrar valor utilizavel, retorna o ValorPadrao
    // definido na CampanhaVariavel (string vazia se nao houver).
    //
    // Convencao de retorno:
    //  - valor vazio ou Siglas.NaoDefinido => usa o ValorPadrao.
    // =================================================================
    public static class ResolvedorVariavelCampanha
    {
        // Mapa NomeQrCode => leitor.
        private static readonly Dictionary<string, Func<DadosMensagem, string>> Leitores = new Dictionary<string, Func<DadosMensagem, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { CampanhaVariaveis.NomeCliente,      d => d.NomeCliente },
            { CampanhaVariaveis.PrimeiroNome,     d => ExtrairPrimeiroNome(d.NomeCliente) },
            { CampanhaVariaveis.ProdutoPreferido, d => d.ProdutoPreferido },
            { CampanhaVariaveis.LinkCardapio,     d => d.LinkCardapio },
        };

        // Mapa NomeMetaValor (legado) => leitor.
        private static readonly Dictionary<string, Func<DadosMensagem, string>> LeitoresLegados = new Dictionary<string, Func<DadosMensagem, string>>(StringComparer.OrdinalIgnoreCase)
        {
            { "codigopedido",          d => d.CodigoPedido.HasValue ? d.CodigoPedido.Value.ToString() : null },
            { "saldocashbackconsumer", d => d.SaldoCashBackConsumer.ToString() },
        };

        /// <summary>
        /// Looks up the reader by NomeQrCode, ignoring case. Every path out of this method returns
        /// a non-null string.
        /// </summary>
        public static string Resolver(CampanhaVariavel variavel, DadosMensagem dados)
        {
            Func<DadosMensagem, string> leitor;
            if (!Leitores.TryGetValue(variavel.NomeQrCode, out leitor))
            {
                // Sem leitor cadastrado: usa default fixo.
                return variavel.ValorPadrao ?? string.Empty;
            }

            string valor = leitor(dados);
            // Whitespace-only text and the Siglas.NaoDefinido marker both count as missing, so the
            // configured default is used instead.
            if (String.IsNullOrWhiteSpace(valor) || valor == Siglas.NaoDefinido)
                return variavel.ValorPadrao ?? string.Empty;

            // Only values read from the data are trimmed; ValorPadrao is returned exactly as
            // configured.
            return valor.Trim();
        }

        // Resolve pelo NomeMetaValor, com fallback para os leitores legados.
        public static string ResolverPorNomeMeta(string nomeMeta, DadosMensagem dados)
        {
            // Campaign variables take priority, so a legacy key with the same name is only reached
            // when the catalog has no match.
            CampanhaVariavel variavel = CampanhaVariaveis.BuscarPorNomeMeta(nomeMeta);
            if (variavel != null)
                return Resolver(variavel, dados);

            Func<DadosMensagem, string> leitor;
            if (LeitoresLegados.TryGetValue(nomeMeta, out leitor))
                return leitor(dados) ?? string.Empty;

            // An unknown name resolves to an empty string rather than failing.
            return string.Empty;
        }

        public static string ExtrairPrimeiroNome(string nomeCompleto)
        {
            if (nomeCompleto == null) return null;
            // Splits only on spaces, so "  Ana  Souza" gives "Ana". An empty or all-space name
            // gives null, which Resolver then replaces with the default.
            return nomeCompleto.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }
    }
}
