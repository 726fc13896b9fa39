/*
 * One question in a copy list: its code and description.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class PerguntaCopiaItemModel
    {
        public int CodigoPergunta { get; set; }
        public string Descricao { get; set; }
    }
}
