using Consumer.CommonObjects.RequestResults;

namespace Consumer.Utils.Extensions.RequestResults
{
    public static class RequestResultExtensions
    {
        /// <summary>Verdadeiro quando a resposta trouxe os itens.</summary>
        public static bool IsSuccess<T>(this ListRequestResult<T> result) => result?.Items != null;
    }
}
