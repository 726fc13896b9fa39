/*
 * Builds file names from a version and a moment in the form prefix_, then the moment's digits,
 * then _v plus the short version, then a dot and the extension. The backup overloads always use
 * the fbconsumer extension and, unless one is given, the Bkp prefix. For example, a backup name
 * looks like Bkp_<digits>_v<short version>.fbconsumer.
 */
using CALVONO.Common.Extensions;
using System;
using System.Text;

namespace Consumer.Db.Firebird.FireBirdv2
{
    public class FbDbOperations
    {
        private static String extensaoBackup = "fbconsumer";

        /// <summary>
        /// Prefix passed to CriarNomeArquivoVersaoMomentoInternal by the automatic backup
        /// overloads.
        /// </summary>
        public static String Bkp
        {
            get { return "Bkp"; }
        }

        public static String BkpManual
        {
            get { return "BkpManual"; }
        }

        private static String CriarNomeArquivoVersaoMomentoInternal(Version versao, DateTime momento, String extensao, String prefixo)
        {
            var nomeArquivo = new StringBuilder();
            if (!string.IsNullOrEmpty(prefixo))
            {
                nomeArquivo.Append($@"{prefixo}_");
            }

            // A null or empty prefix adds no leading underscore. A null extension becomes "nd".
            nomeArquivo.Append($@"{momento.SomenteNumeros()}_v{versao.ObterVersaoResumida()}.{extensao ?? "nd"}");

            return nomeArquivo.ToString();
        }

        public static String RetornarNomeArquivoBackup(Version versao, String prefixo, DateTime momento)
        {
            return CriarNomeArquivoVersaoMomentoInternal(versao, momento, extensaoBackup, prefixo);
        }

        public static String RetornarNomeArquivoBackup(Version versao)
        {
            // Uses local time, so the digits in the name follow the machine's clock and time zone.
            var momento = DateTime.Now;
            return CriarNomeArquivoVersaoMomentoInternal(versao, momento, extensaoBackup, Bkp);
        }

        public static String RetornarNomeArquivoBackup(Version versao, DateTime momento)
        {
            return CriarNomeArquivoVersaoMomentoInternal(versao, momento, extensaoBackup, Bkp);
        }

        /// <summary>
        /// Names built here have no prefix and take the caller's extension.
        /// </summary>
        public static String CriarNomeArquivo(Version versao, String extensao)
        {
            var momento = DateTime.Now;
            return CriarNomeArquivoVersaoMomentoInternal(versao, momento, extensao, null);
        }
    }
}
