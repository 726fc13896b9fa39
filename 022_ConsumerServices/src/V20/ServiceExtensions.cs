using Consumer.CommonObjects;
using Consumer.Resources.Services;

namespace Consumer.Services.V20
{
	/// <summary>
	/// Helpers that simplify calls across multiple services.
	/// </summary>
	public static class ServiceExtensions
	{
		/// <summary>
		/// Este validador verifica se um objeto pode ser nulo e caso seja nulo é diparado uma exception
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="self"></param>
		/// <param name="id"></param>
		public static void ThrowIfNotFound<T>(this object self, T id)
		{
			// Only a null reference fails here; an empty object or default value passes.
			if (self == null)
			{
				// The id is formatted into the not-found message, so a null id yields an empty
				// slot in the text.
				throw new RuleValidationException(string.Format(PadraoRes.NaoLocalizado, id));
			}
		}
	}
}
