using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Consumer.Services.Fiscal.NFCe
{
    /// <summary>
    /// "Chave=Valor" pairs kept in one text field, separated by ";". A key added again replaces its
    /// value; text that is not a pair is kept as it was.
    /// </summary>
    public class ChaveValor
    {
        private const string Separador = ";";
        private readonly List<KeyValuePair<string, string>> itens = new List<KeyValuePair<string, string>>();

        public ChaveValor(string texto)
        {
            foreach (var parte in (texto ?? "").Split(new[] { Separador }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pos = parte.IndexOf('=');
                itens.Add(pos > 0
                    ? new KeyValuePair<string, string>(parte.Substring(0, pos).Trim(), parte.Substring(pos + 1).Trim())
                    : new KeyValuePair<string, string>(null, parte));
            }
        }

        public void Adicionar(string chave, object valor)
        {
            itens.RemoveAll(r => r.Key == chave);
            itens.Add(new KeyValuePair<string, string>(chave, Convert.ToString(valor, CultureInfo.InvariantCulture)));
        }

        /// <summary>Null when the key is not there.</summary>
        public string Obter(string chave) => itens.Where(r => r.Key == chave).Select(r => r.Value).FirstOrDefault();

        public override string ToString() => string.Join(Separador, itens.Select(r => r.Key == null ? r.Value : $"{r.Key}={r.Value}"));
    }
}
