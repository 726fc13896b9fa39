using System;

namespace CALVONO.Client.CommConnectors
{
    /// <summary>
    /// Stand-in for the legacy cipher of the Gestor client, which protects the machine identifiers cached
    /// on disk with the Gestor's keys. Neither the cipher nor its keys are part of this source, so it
    /// refuses both ways; callers log the refusal and carry on as they do for any unreadable cache.
    /// </summary>
    public class CryptoLegado
    {
        public CryptoLegado(string chave, string k2, string k3, string delimitadorEsquerda, string delimitadorDireita)
        {
        }

        public string Encriptar(string valor)
        {
            throw new NotSupportedException("A cifra legada do Gestor não está disponível nesta instalação.");
        }

        public string Desencriptar(string valor)
        {
            throw new NotSupportedException("A cifra legada do Gestor não está disponível nesta instalação.");
        }
    }
}
