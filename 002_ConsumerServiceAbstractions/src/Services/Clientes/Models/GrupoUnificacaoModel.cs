/*
 * Groups several ClienteUnificacaoModel rows under one ChaveGrupo, with a suggested principal code
 * and summary figures. Membros is not initialized and stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Clientes.Models
{
    public class GrupoUnificacaoModel
    {
        public String NivelConfianca { get; set; }
        public Int32 CodigoPrincipalSugerido { get; set; }
        public String NomePrincipal { get; set; }
        public String InfoPrincipal { get; set; }
        /// <summary>
        /// TotalCadastros is stored on its own, so nothing here keeps it equal to Membros.Count.
        /// </summary>
        public Int32 TotalCadastros { get; set; }
        public String Coincidencias { get; set; }
        public Int32 TotalPedidos { get; set; }
        public String Origens { get; set; }
        public DateTime? DataUltimoPedido { get; set; }
        public String MotivoPrincipal { get; set; }
        public String ChaveGrupo { get; set; }
        public List<ClienteUnificacaoModel> Membros { get; set; }
    }
}
