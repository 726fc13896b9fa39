using System;

namespace CALVONO.Common.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>A exceção mais interna da cadeia (a que diz a causa); null para null.</summary>
        public static Exception GetInnerMostException(this Exception self)
        {
            var inner = self;
            while (inner?.InnerException != null)
                inner = inner.InnerException;
            return inner;
        }

        /// <summary>Mensagem da exceção mais interna; null para null.</summary>
        public static string GetInnerMostExceptionMessage(this Exception self)
        {
            return self.GetInnerMostException()?.Message;
        }

        /// <summary>Mensagens da exceção e de cada exceção interna, da externa para a interna; vazio para null.</summary>
        public static System.Collections.Generic.List<string> Messages(this Exception self)
        {
            var mensagens = new System.Collections.Generic.List<string>();
            for (var e = self; e != null; e = e.InnerException)
                mensagens.Add(e.Message);
            return mensagens;
        }

        /// <summary>Tipo, mensagem e pilha da exceção e de cada exceção interna (null para null).</summary>
        public static string RetornaExcecaoDetalhadaComInner(this Exception self)
        {
            return self?.ToString();
        }
    }
}
