/*
 * Exception for a database key that was not found; Throw formats a "source:id not found!" message
 * and always throws it.
 */
using System;

namespace Consumer.Common.Db
{
	public class DBKeyNotFoundException : Exception
	{
		public DBKeyNotFoundException () { }

		public DBKeyNotFoundException (string message) : base(message) { }

		public DBKeyNotFoundException (int id) : base(id.ToString()) { }

		public static void Throw<T>(string source, T id)
		{
			throw new DBKeyNotFoundException(string.Format("{0}:{1} not found!", source, id));
		}
	}
}
