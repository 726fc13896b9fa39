namespace Consumer.ServiceAbstractions.Services.Geral.FilaMensagemModels
{

	public enum TiposExpiracao
	{
		Todos,
		Ativas,
		Inativas
	}

}
