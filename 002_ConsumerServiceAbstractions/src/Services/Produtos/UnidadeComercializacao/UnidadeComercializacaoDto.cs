/*
 * Sale unit with a short code, an abbreviation and a description; UnidadesComercializacao lists
 * the kg and l abbreviations.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.UnidadeComercializacao
{
    public class UnidadeComercializacaoDto
    {
        public short Codigo { get; set; }
        public string Sigla { get; set; }
        public string Descricao { get; set; }
    }
}
