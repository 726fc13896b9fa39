/*
 * Connection options; the only member is the connection type, which can be read and set.
 */
namespace Consumer.Common.Db
{
	public interface IDbConnectionOptions
	{
		ConnectionTypes ConnectionType { get; set; }	
	}
}
