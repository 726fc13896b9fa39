using System;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
    /// <summary>
    /// Nota criada que não possui o XML correspondente na pasta do período.
    /// </summary>
    public class NotaSemXml
    {
        /// <summary>Código da nota no SQL.</summary>
        public long CodigoNota { get; set; }

        public string ChaveAcesso { get; set; }

        public DateTime? EmitidaEm { get; set; }

        /// <summary>Código da linha correspondente em NFXml, quando essa tabela registra a tentativa.</summary>
        public long? CodigoRegistroXml { get; set; }

        public MotivoXmlAusente Motivo { get; set; }

        /// <summary>
        /// Indica se a própria validação consegue regenerar o arquivo: depende de ter havido uma
        /// tentativa de processamento registrada no SQL sem que ela tenha chegado a gravar o arquivo.
        /// </summary>
        public bool PodeReprocessar
        {
            get
            {
                // Both conditions are needed: a note with no NFXml row never counts as
                // reprocessable, even if the reason is FalhaGravacao.
                return CodigoRegistroXml.HasValue &&
                       (Motivo == MotivoXmlAusente.FalhaGravacao ||
                        Motivo == MotivoXmlAusente.ProcessadoSemArquivo);
            }
        }
    }
}
