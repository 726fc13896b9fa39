/*
 * Data for copying questions: the source name, the questions to copy and the sizes with their
 * availability.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class CopiaPerguntasModel
    {
        public string NomeOrigem { get; set; }
        public List<PerguntaCopiaItemModel> Perguntas { get; set; }
        public List<TamanhoCopiaModel> Tamanhos { get; set; }
    }
}
