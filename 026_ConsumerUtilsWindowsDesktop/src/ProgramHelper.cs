/*
 * Turns key=value arguments into a dictionary, splitting at the first '=', so a=b=c gives key a
 * and value b=c. An argument without '=' maps to null, and a repeated key makes Dictionary.Add
 * throw ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Consumer.Utils.WindowsDesktop
{
    public static class ProgramHelper
    {
        public static Dictionary<string, string> SepararArgumentosValor(string[] args)
        {
            Dictionary<string, string> parametros = new Dictionary<string, string>();

            string chave;

            foreach (var a in args)
            {
                string valor = null;

                int indexOfIgual = a.IndexOf("=");

                if (indexOfIgual >= 0)
                {
                    chave = a.Substring(0, indexOfIgual);
                    valor = a.Substring(indexOfIgual + 1);
                }
                else
                {
                    chave = a;
                }

                parametros.Add(chave, valor);
            }

            return parametros;
        }
    }
}
