/*
 * Plain data holder for a person record; DataNascimento is nullable, while Idade and FaixaEtaria
 * are stored strings and no age is computed here.
 */
using System;

namespace CALVONO.Consumer.Data.CustomQueries.Fidelidade
{
    public class PerfilParticipante
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public DateTime? DataNascimento { get; set; }
        public string Sexo { get; set; }
        public string Bairro { get; set; }
        public string Idade { get; set; }
        public string FaixaEtaria { get; set; }
    }
}
