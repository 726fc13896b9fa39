namespace Consumer.Common.Db
{
	/// <summary>
	/// Kind of connection an <see cref="IDbConnectionBuilder"/> hands back, chosen through
	/// <see cref="IDbConnectionOptions.ConnectionType"/>. No kind is named by any caller yet.
	/// </summary>
	public enum ConnectionTypes
	{
	}
}
