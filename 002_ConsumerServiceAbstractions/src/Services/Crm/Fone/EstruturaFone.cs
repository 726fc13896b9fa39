/*
 * Holds five byte values named after NumeroFone's parts plus a Tamanho. The full constructor takes
 * them as Tamanho, right part, left part, area and country, the reverse of NumeroFone's declared
 * order.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Crm.Fone
{
    public class EstruturaFone
    {
        public EstruturaFone()
        {
        }

        /// <summary>
        /// All five arguments are positional bytes, so swapping two of them still compiles without
        /// any error.
        /// </summary>
        public EstruturaFone(Byte tamanho, byte numeroTelefoneDireita, byte numeroTelefoneEsquerda, byte codigoArea, byte codigoPais)
        {
            Tamanho = tamanho;
            NumeroTelefoneDireita = numeroTelefoneDireita;
            NumeroTelefoneEsquerda = numeroTelefoneEsquerda;
            CodigoArea = codigoArea;
            CodigoPais = codigoPais;
        }

        public Byte Tamanho { get; set; }
        public byte NumeroTelefoneDireita { get; set; }
        public byte NumeroTelefoneEsquerda { get; set; }
        public byte CodigoArea { get; set; }
        public byte CodigoPais { get; set; }
    }
}
