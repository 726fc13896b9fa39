/*
 * Reports whether an operation string exactly matches one of the two listed sale operation names.
 */
using System.Collections.Generic;

namespace Consumer.Services.Tef
{
	public class ListaOperacoesVendaTef
	{
		public static List<string> Venda => new List<string> { "Cartao Vender", "PWOPER_SALE" };

		public bool ValidaOperacoesVendaTef(string operacao)
		{
	        // The match is case-sensitive, so differently cased names return false, and so does
	        // null.
	        return Venda.Contains(operacao);
		}
	    
	}
}
