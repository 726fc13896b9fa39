/*
 * Shapes for rows of the customer report queries, each filled by column name from a raw SQL
 * result: counts per insert day or per age, and contacts with their order counts.
 */
using CALVONO.Consumer.Data.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.CustomQueries.Clientes.Models
{
    public class ClientesPorDia
    {
        public DateTime Data { get; set; }
        public int Qtd { get; set; }
    }

    public class ClientesPorIdade
    {
        public int Idade { get; set; }
        public int Qtd { get; set; }
    }

    public class ClientesTop
    {
        public int CODIGO { get; set; }
        public string NOME { get; set; }
        public string FONEPRINCIPAL { get; set; }
        public int QTDPEDIDOS { get; set; }
    }

    public class ClientesInativos
    {
        public int CODIGO { get; set; }
        public string NOME { get; set; }
        public string FONEPRINCIPAL { get; set; }
        public int QTDPEDIDOS { get; set; }
        /// <summary>
        /// Date of the contact's latest non-deleted order, taken across both order links.
        /// </summary>
        public DateTime ULTIMOPEDIDO { get; set; }
    }
}
