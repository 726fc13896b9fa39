/*
 * Collects note identifiers (code, series, number) in a list that skips repeats, and can merge
 * another such list into it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.Fiscal
{
    public class IdentificadorNota
    {
        public long CodNF { get; set; }
        public int Serie { get; set; }
        public int NumNF { get; set; }
    }

    /// <summary>Notes touched by a processing step, without repeats.</summary>
    public class ListaIdentificadorNota
    {
        public List<IdentificadorNota> Itens { get; } = new List<IdentificadorNota>();

        public void Adicionar(long codNF, int serie, int numNF)
        {
            // A note is a repeat only when all three values match; the scan is linear, so each add
            // grows with the list.
            if (!Itens.Any(i => i.CodNF == codNF && i.Serie == serie && i.NumNF == numNF))
                Itens.Add(new IdentificadorNota { CodNF = codNF, Serie = serie, NumNF = numNF });
        }

        public void Incorporar(ListaIdentificadorNota outra)
        {
            // A null list is ignored.
            if (outra == null) return;
            foreach (var i in outra.Itens) Adicionar(i.CodNF, i.Serie, i.NumNF);
        }
    }
}
