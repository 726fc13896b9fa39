using System.Data.Entity;
using CALVONO.Common;
using CALVONO.Consumer.Data.Entities;

namespace CALVONO.Consumer.Data.Context
{
    public static class DbSetConfigNfceExtensions
    {
        /// <summary>
        /// Retorna o caminho montado do servidor, utilizando o EnderecoServidor e a PortaServidor.
        /// </summary>
        public static string RecuperarCaminhoServidor(this CONFIGNFCE item)
        {
            var enderecoSvr = item.ENDERECOSERVIDOR;
            if (Helper.EhValido(item.PORTASERVIDOR))
            {
                enderecoSvr = item.ENDERECOSERVIDOR + ":" + item.PORTASERVIDOR;
            }

            return enderecoSvr;
        }
    }
}
