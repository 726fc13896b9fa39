/*
 * Defines a COM-visible enum whose two values start at 1.
 */
using System;
using System.Runtime.InteropServices;
namespace NFCeX
{
    [Guid("1BA73C22-735E-44E7-8E46-2611F0464EB7")]
    public enum AmbienteKindNFCe
    {
        akProducao = 1,
        /// <summary>
        /// Gets value 2 implicitly.
        /// </summary>
        akHomologacao,
    }
}
