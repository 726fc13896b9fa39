/*
 * Provides candidate result separators, taken from the Description of each SeparadoresResultado
 * value, in the fixed order Pipe, PontoVirgula, Virgula, with the option of moving a chosen one to
 * the front. RetornoBase tries them in this order. Each call builds a fresh list, so callers
 * cannot change later results.
 */
using CALVONO.Common;
using System.Collections.Generic;

namespace MelvoLix
{
    public static class SeparadoresResultadoExtension
    {
        private static List<string> ObterListaSeparadores()
        {
            return new List<string>()
            {
                SeparadoresResultado.Pipe.GetDescription(),
                SeparadoresResultado.PontoVirgula.GetDescription(),
                SeparadoresResultado.Virgula.GetDescription()
            };
        }

        public static string[] ListarSeparadores()
        {
            return ObterListaSeparadores().ToArray();
        }

        /// <summary>
        /// For Virgula the order becomes Virgula, Pipe, PontoVirgula. A value whose description is
        /// not in the list is still inserted first, giving four entries.
        /// </summary>
        public static string[] ListarSeparadores(SeparadoresResultado iniciarPor)
        {
            var iniciarComEste = iniciarPor.GetDescription();
            var listaSeparadores = ObterListaSeparadores();
            // Removing before inserting keeps each separator listed only once.
            if (listaSeparadores.IndexOf(iniciarComEste) >= 0)
            {
                listaSeparadores.Remove(iniciarComEste);
            }
            listaSeparadores.Insert(0, iniciarComEste);
            return listaSeparadores.ToArray();
        }
    }
}
