/*
 * Builds a Base64 authorization string from a user name and password, with extension overloads
 * that take both values from a Credencial or a ParametroServicoGalroNix.
 */
using System;
using System.Text;

namespace MelvoLix
{
    public static class AutorizacaoExtension
    {
        public static string ObterAutorizacao(string usuario, string senha)
        {
            // Joins the parts as usuario:senha, then UTF-8 encodes and Base64 encodes the result;
            // for "a" and "b" the bytes of a:b give YTpi, and a null part joins as empty text.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(usuario + ":" + senha));
        }

        public static string ObterAutorizacao(this Credencial elto)
        {
            return ObterAutorizacao(elto.Usuario, elto.Senha);
        }

        public static string ObterAutorizacao(this ParametroServicoGalroNix elto)
        {
            return ObterAutorizacao(elto.Usuario, elto.Senha);
        }
    }
}
