/*
 * Text option of a question: the question code, its note and its receipt note.
 */
using System;
using System.Collections.Generic;

namespace Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels
{
    public class OpcaoObservacaoDto
    {
        public int CodigoPergunta { get; set; }
        public string Observacao { get; set; }
        public string ObservacaoCupom { get; set; }
    }
}
