/*
 * Abstract builder for TX2 text. Subclasses implement PrepararItens, which calls the Add
 * overloads, and each call appends one field line to Itens. ConverterParaTx2 clears Itens, runs
 * PrepararItens and joins the lines with line breaks, so the output depends only on that run.
 * Field formatting is done by the Concatenar extensions, and string values first have runs of
 * control characters replaced. Overloads with an ignore flag return false and add nothing when the
 * value is empty, zero or null; otherwise they return true.
 */
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace MelvoLix
{
    public abstract class Gerador : IGerador
    {
        /// <summary>
        /// Lines are kept in insertion order. The private setter keeps the same list instance for
        /// the object's lifetime, but callers can still change its contents.
        /// </summary>
        public List<string> Itens { get; private set; }
        public Gerador()
        {
            Itens = new List<string>();
        }

        /// <summary>
        /// emiteNFViaComponente is only passed through to PrepararItens. Every item is written with
        /// AppendLine, so the result ends with a line break unless Itens is empty.
        /// </summary>
        public string ConverterParaTx2(bool emiteNFViaComponente)
        {
            // Clearing first lets the same generator be converted again without repeating lines
            // from the previous run.
            Itens.Clear();
            PrepararItens(emiteNFViaComponente);
            var tx2 = new StringBuilder();
            foreach (var item in Itens)
            {
                tx2.AppendLine(item);
            }
            return tx2.ToString();
        }

        public abstract void PrepararItens(bool emiteNFViaComponente);

        /// <summary>
        /// Adds a raw line with no control-character cleanup, unlike the string field overloads.
        /// </summary>
        public void Add(string valor)
        {
            Itens.Add(valor);
        }

        public bool Add(string campo, string valor)
        {
            return Add(campo, valor, false);
        }

        /// <summary>
        /// When ignorarVazioOuNulo is false, null or empty values are still added and passed to
        /// Concatenar as they are.
        /// </summary>
        public bool Add(string campo, string valor, bool ignorarVazioOuNulo)
        {
            if (ignorarVazioOuNulo && string.IsNullOrEmpty(valor))
            {
                return false;
            }

            var tx2 = campo.Concatenar(RemoverCaracteresControle(valor));
            Add(tx2);
            return true;
        }

        /// <summary>
        /// Matches runs of ASCII control characters 0x00-0x1F and DEL. One static compiled instance
        /// is shared by all generators.
        /// </summary>
        private static readonly Regex CaracteresControle = new Regex(@"[\x00-\x1F\x7F]+", RegexOptions.Compiled);

        private static string RemoverCaracteresControle(string valor)
        {
            if (string.IsNullOrEmpty(valor))
            {
                return valor;
            }

            // Each run becomes a single space, so a CR LF pair between two words turns into one
            // space and the field stays on one TX2 line.
            return CaracteresControle.Replace(valor, " ");
        }

        /// <summary>
        /// [Optional] makes apenasData default to false when it is omitted.
        /// </summary>
        public bool Add(string campo, DateTime valor, [Optional] bool apenasData)
        {
            var tx2 = campo.Concatenar(valor, apenasData);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, DateTimeOffset valor)
        {
            var tx2 = campo.Concatenar(valor);
            Add(tx2);
            return true;
        }

        /// <summary>
        /// Byte and short values are widened and sent to the int overload without the ignore flag,
        /// so they are always added.
        /// </summary>
        public bool Add(string campo, byte valor)
        {
            return Add(campo, (int)valor);
        }

        public bool Add(string campo, short valor)
        {
            return Add(campo, (int)valor);
        }

        public bool Add(string campo, short valor, int tamanho)
        {
            var tx2 = campo.Concatenar(valor, tamanho);
            Add(tx2);
            return true;
        }

        /// <summary>
        /// Skips null and 0 when ignorarZeroNulo is set. Otherwise the cast to int needs a value,
        /// and a null throws InvalidOperationException.
        /// </summary>
        public bool Add(string campo, short? valor, int tamanho, bool ignorarZeroNulo)
        {
            if (ignorarZeroNulo && (valor == null || valor == 0))
            {
                return false;
            }

            var tx2 = campo.Concatenar((int)valor, tamanho);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, int valor)
        {
            return Add(campo, valor, false);
        }

        /// <summary>
        /// Zero is skipped only when ignorarZero is true; the two-argument overload passes false.
        /// </summary>
        public bool Add(string campo, int valor, bool ignorarZero)
        {
            if (ignorarZero && valor == 0)
            {
                return false;
            }

            var tx2 = campo.Concatenar(valor);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, int valor, int tamanho)
        {
            var tx2 = campo.Concatenar(valor, tamanho);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, long valor)
        {
            var tx2 = campo.Concatenar(valor);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, decimal valor)
        {
            var tx2 = campo.Concatenar(valor);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, decimal valor, byte casasDecimais)
        {
            var tx2 = campo.Concatenar(valor, casasDecimais);
            Add(tx2);
            return true;
        }

        /// <summary>
        /// A null value is written as 0 with the given number of decimals and is always added.
        /// </summary>
        public bool Add(string campo, decimal? valor, byte casasDecimais)
        {
            var tx2 = campo.Concatenar(valor.GetValueOrDefault(), casasDecimais);
            Add(tx2);
            return true;
        }

        public bool Add(string campo, decimal valor, byte casasDecimais, bool ignorarZero)
        {
            if (ignorarZero && valor == 0)
            {
                return false;
            }

            var tx2 = campo.Concatenar(valor, casasDecimais);
            Add(tx2);
            return true;
        }

        /// <summary>
        /// When ignorarZeroOrNulo is false, valor.Value needs a non-null value and throws
        /// otherwise.
        /// </summary>
        public bool Add(string campo, decimal? valor, byte casasDecimais, bool ignorarZeroOrNulo)
        {
            if (ignorarZeroOrNulo && (valor == null || valor == 0))
            {
                return false;
            }

            var tx2 = campo.Concatenar(valor.Value, casasDecimais);
            Add(tx2);
            return true;
        }
    }
}
