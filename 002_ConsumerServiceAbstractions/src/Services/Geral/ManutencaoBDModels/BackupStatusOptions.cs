/*
 * Status enum valued 0 to 7 in order, with None as the default; each member carries a Portuguese
 * Description attribute from System.ComponentModel.
 */
using System.ComponentModel;

namespace Consumer.ServiceAbstractions.Services.Geral.ManutencaoBDModels
{

	public enum BackupStatusOptions
	{
		[Description("Nenhum")]
		None,
		[Description("Sem conexão")]
		NoConnection,
		[Description("Erro de validação")]
		ValidationError,
		[Description("Validação bem sucedida")]
		ValidationSuccess,
		[Description("Erro de backup")]
		BackupError,
		[Description("Backup realizado")]
		BackupCompleted,
		[Description("Erro de restore")]
		RestoreError,
		[Description("Restore realizado")]
		RestoreCompleted,
	}

}
