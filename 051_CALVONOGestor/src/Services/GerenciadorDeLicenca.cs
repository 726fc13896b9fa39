using System;
using CALVONO.Gestor.Dto;

namespace CALVONO.Gestor.Services
{
    /// <summary>
    /// Stand-in for the Gestor licence manager, which opens a licence package with the Gestor's keys.
    /// Neither the keys nor the manager are part of this source, so it always refuses: no package is
    /// opened and no subscription is ever returned.
    /// </summary>
    public class GerenciadorDeLicenca
    {
        public GerenciadorDeLicenca(string k1, string k2, string k3, string delimitadorEsquerda, string delimitadorDireita, string complemento)
        {
        }

        /// <summary>Always throws: the licence cannot be verified by this build.</summary>
        public AssinaturaCompletaDto ObterLicencaDescriptografada(SPackage pacote, string brk)
        {
            throw new InvalidOperationException("Licença não verificada: o gerenciador de licenças do Gestor não está disponível nesta instalação.");
        }
    }
}
