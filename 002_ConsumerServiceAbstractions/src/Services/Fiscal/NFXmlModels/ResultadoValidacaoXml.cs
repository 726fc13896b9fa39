using System.Collections.Generic;
using System.Linq;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
    /// <summary>
    /// Resultado da validação do XML de um período: notas sem o arquivo correspondente e
    /// quais delas podem ser reprocessadas.
    /// </summary>
    public class ResultadoValidacaoXml
    {
        /// <summary>Notas no período que deveriam ter um XML.</summary>
        public int NotasComXmlEsperado { get; set; }

        /// <summary>Arquivos presentes na pasta do período informado.</summary>
        public int ArquivosNaPasta { get; set; }

        /// <summary>Notas com XML encontrado.</summary>
        public int XmlEncontrado { get; set; }

        /// <summary>
        /// Get-only, so callers add to the list rather than replace it; the derived counts below
        /// always reflect its current contents.
        /// </summary>
        public List<NotaSemXml> NotasSemXml { get; } = new List<NotaSemXml>();

        public int TotalAusente
        {
            get
            {
                return NotasSemXml.Count;
            }
        }

        /// <summary>
        /// Lazily evaluated: each enumeration filters the list again, so notes added later are
        /// included.
        /// </summary>
        public IEnumerable<NotaSemXml> Reprocessaveis
        {
            get
            {
                return NotasSemXml.Where(r => r.PodeReprocessar);
            }
        }

        /// <summary>
        /// Returns 0 when the list is empty or no note has that reason.
        /// </summary>
        public int Contar(MotivoXmlAusente motivo)
        {
            return NotasSemXml.Count(r => r.Motivo == motivo);
        }
    }
}
