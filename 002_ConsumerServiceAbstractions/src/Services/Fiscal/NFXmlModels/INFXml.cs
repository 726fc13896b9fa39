/*
 * Defines a settable record shape keyed by a long Codigo, and a short-backed enum of six members
 * numbered 0 to 5 in declaration order, so reordering them changes their stored values.
 */
using System;

namespace Consumer.ServiceAbstractions.Services.Fiscal.NFXmlModels
{
	public interface INFXml
	{
		long Codigo { get; set; }

		DateTime InseridoEm { get; set; }

		short CodigoEstacao { get; set; }

		short ModeloDocumentoFiscal { get; set; }

		string NomeArquivo { get; set; }
	}

	public enum MotivoXmlAusente : short
	{
		AguardandoGravacao,
		FalhaGravacao,
		ProcessadoSemArquivo,
		SemRegistroGeracao,
		NaoDetalhado,
		FalhaConsulta,
	}

}
