namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Cultura gravada no cookie para as telas: o idioma da interface, o formato de números e
  /// datas, e o símbolo da moeda e o separador decimal desse formato.
  /// </summary>
  public class CookieCulture
  {
    public string CultureInterface { get; set; }

    public string CultureFormat { get; set; }

    public string CurrencySymbol { get; set; }

    public string DecimalSeparator { get; set; }
  }
}
