using System.Collections;
using System.Collections.Generic;

namespace Consumer.PaymentHub.Provider.Models.Responses
{
    /// <summary>
    /// Resposta cujo corpo é um array JSON: a própria resposta é a coleção dos itens.
    /// </summary>
    public class ListResponse<T> : Response, ICollection<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public bool Contains(T item) => _items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public bool Remove(T item) => _items.Remove(item);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
