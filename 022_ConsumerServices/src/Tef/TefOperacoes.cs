/*
 * Translates TEF operation codes, both the PWOPER_ codes and the spaced names such as "Cartao
 * Vender", into display descriptions and a TefTiposOperacao category. Every lookup trims the
 * input, treats null as empty and ignores case. An unknown code keeps its trimmed text as its
 * description. Its type is Cancelamento if the text holds a cancellation term, and Outra
 * otherwise. The Elgin helpers recognise cancellable sales and digital payments, and they redirect
 * an "Administracao Cancelar" on a product starting with PIX to the digital-cancellation
 * description.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.Tef
{
    public static class TefOperacoes
    {
        /// <summary>
        /// Substrings that ObterTipo looks for anywhere in an unknown code, ignoring case. Example:
        /// "ESTORNO PARCIAL" contains "ESTORN", so it maps to Cancelamento.
        /// </summary>
        private static readonly string[] TermosCancelamento =
        {
            "CANCEL",
            "VOID",
            "ESTORN"
        };

        /// <summary>
        /// The operation keys accepted by EhVendaCancelavelElgin, also returned by
        /// ObterVendasCancelaveisElgin as an IReadOnlyCollection.
        /// </summary>
        private static readonly string[] VendasCancelaveisElgin =
        {
            "Cartao Vender",
            "Digital Pagar"
        };

        private const string CancelamentoElgin = "Administracao Cancelar";
        private const string CancelamentoDigitalElgin = "Digital Cancelar";
        private const string ProdutoPix = "PIX";

        /// <summary>
        /// Keys ignore case, so "cartao vender" finds the same entry. The last group maps to Outra,
        /// the same type unknown codes fall back to, so ObterChaves(Outra) lists only those three
        /// keys.
        /// </summary>
        private static readonly Dictionary<string, Mapeamento> Operacoes =
            new Dictionary<string, Mapeamento>(StringComparer.OrdinalIgnoreCase)
            {
                { "Cartao Vender", new Mapeamento("Venda no Cartão", TefTiposOperacao.Venda) },
                { "Digital Pagar", new Mapeamento("Pagamento Digital", TefTiposOperacao.Venda) },
                { "Administracao Cancelar", new Mapeamento("Cancelado", TefTiposOperacao.Cancelamento) },
                { "Digital Cancelar", new Mapeamento("Cancelamento Digital", TefTiposOperacao.Cancelamento) },

                { "PWOPER_SALE", new Mapeamento("Venda no Cartão", TefTiposOperacao.Venda) },
                { "PWOPER_SALEVOID", new Mapeamento("Cancelado", TefTiposOperacao.Cancelamento) },
                { "PWOPER_PREPAID", new Mapeamento("Recarga", TefTiposOperacao.Venda) },

                { "PWOPER_ADMIN", new Mapeamento("Administrativa", TefTiposOperacao.Administrativa) },
                { "PWOPER_REPRINT", new Mapeamento("Reimpressão", TefTiposOperacao.Administrativa) },
                { "PWOPER_RPTTRUNC", new Mapeamento("Extrato Resumido", TefTiposOperacao.Administrativa) },
                { "PWOPER_RPTDETAIL", new Mapeamento("Extrato Detalhado", TefTiposOperacao.Administrativa) },
                { "PWOPER_INSTALL", new Mapeamento("Instalação", TefTiposOperacao.Administrativa) },
                { "PWOPER_PARAMUPD", new Mapeamento("Atualização de Parâmetros", TefTiposOperacao.Administrativa) },
                { "PWOPER_INITIALIZ", new Mapeamento("Inicialização", TefTiposOperacao.Administrativa) },
                { "PWOPER_SETTLEMNT", new Mapeamento("Fechamento", TefTiposOperacao.Administrativa) },
                { "PWOPER_LOCALMAINT", new Mapeamento("Manutenção Local", TefTiposOperacao.Administrativa) },
                { "PWOPER_MAINTENANCE", new Mapeamento("Manutenção", TefTiposOperacao.Administrativa) },
                { "PWOPER_CONFIG", new Mapeamento("Configuração", TefTiposOperacao.Administrativa) },
                { "PWOPER_VERSION", new Mapeamento("Versão", TefTiposOperacao.Administrativa) },

                { "PWOPER_PREAUTH", new Mapeamento("Pré-autorização", TefTiposOperacao.Outra) },
                { "PWOPER_PREAUTVOID", new Mapeamento("Cancelamento de Pré-autorização", TefTiposOperacao.Outra) },
                { "PWOPER_CASHWDRWL", new Mapeamento("Saque", TefTiposOperacao.Outra) }
            };

        public static string ObterDescricao(string operacao)
        {
            // Example: " pwoper_sale " trims to "pwoper_sale" and yields "Venda no Cartão". "XYZ"
            // comes back unchanged, and null yields an empty string.
            var chave = operacao?.Trim() ?? string.Empty;

            return Operacoes.TryGetValue(chave, out var mapeamento)
                ? mapeamento.Descricao
                : chave;
        }

        /// <summary>
        /// Example: ("Administracao Cancelar", "Pix QR") returns "Cancelamento Digital", while the
        /// same operation with "Visa" returns "Cancelado". Every other operation goes to the
        /// one-argument overload.
        /// </summary>
        public static string ObterDescricao(string operacao, string nomeProduto)
        {
            if (EhCancelamentoElgin(operacao) && EhProdutoPix(nomeProduto))
                return ObterDescricao(CancelamentoDigitalElgin);

            return ObterDescricao(operacao);
        }

        public static IReadOnlyCollection<string> ObterVendasCancelaveisElgin() =>
            VendasCancelaveisElgin;

        public static bool EhVendaCancelavelElgin(string operacao)
        {
            var chave = operacao?.Trim() ?? string.Empty;

            return VendasCancelaveisElgin.Contains(chave, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Matches only the literal "Digital Pagar", trimmed and ignoring case.
        /// </summary>
        public static bool EhPagamentoDigitalElgin(string operacao) =>
            string.Equals(operacao?.Trim(), "Digital Pagar", StringComparison.OrdinalIgnoreCase);

        private static bool EhCancelamentoElgin(string operacao) =>
            string.Equals(operacao?.Trim(), CancelamentoElgin, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A prefix test, so "PIX" and "pix qr" match but "Cartão PIX" does not.
        /// </summary>
        private static bool EhProdutoPix(string nomeProduto) =>
            (nomeProduto?.Trim() ?? string.Empty).StartsWith(ProdutoPix, StringComparison.OrdinalIgnoreCase);

        public static TefTiposOperacao ObterTipo(string operacao)
        {
            var chave = operacao?.Trim() ?? string.Empty;

            // Dictionary entries are checked before the term scan, so "PWOPER_PREAUTVOID" stays
            // Outra even though it contains VOID.
            if (Operacoes.TryGetValue(chave, out var mapeamento))
                return mapeamento.Tipo;

            // The order of the terms cannot change the result, because each one returns
            // Cancelamento. Example: "ESTORNO" gives Cancelamento and "" gives Outra.
            foreach (var termo in TermosCancelamento)
                if (chave.IndexOf(termo, StringComparison.OrdinalIgnoreCase) >= 0)
                    return TefTiposOperacao.Cancelamento;

            return TefTiposOperacao.Outra;
        }

        /// <summary>
        /// The keys follow Dictionary enumeration order, which Dictionary does not guarantee. A
        /// type with no entries yields an empty list.
        /// </summary>
        public static List<string> ObterChaves(TefTiposOperacao tipo)
        {
            var chaves = new List<string>();

            foreach (var item in Operacoes)
                if (item.Value.Tipo == tipo)
                    chaves.Add(item.Key);

            return chaves;
        }

        /// <summary>
        /// An immutable description and type pair, stored as the dictionary values.
        /// </summary>
        private class Mapeamento
        {
            public Mapeamento(string descricao, TefTiposOperacao tipo)
            {
                Descricao = descricao;
                Tipo = tipo;
            }

            public string Descricao { get; }
            public TefTiposOperacao Tipo { get; }
        }
    }
}
