/*
 * Plain holder of a field name and two string values.
 */
namespace CALVONO.Common
{
    public class ComparadorDeObjetosResult
    {
        public string Campo { get; set; }
        public string Valor1 { get; set; }
        public string Valor2 { get; set; }
    }
}
