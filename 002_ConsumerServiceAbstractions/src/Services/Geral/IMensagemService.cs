/*
 * Returns message strings: one as a property, one built from an id of any type and an origin.
 */
namespace Consumer.ServiceAbstractions.Services.Geral
{

	public interface IMensagemService
	{
		string RemoverItemFicha { get; }

		string NaoLocalizado<T>(T id, string origem);
	}

}
