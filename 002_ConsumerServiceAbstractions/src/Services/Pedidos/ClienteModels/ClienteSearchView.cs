/*
 * Customer search row that joins customer, address and contact fields, with three computed
 * properties. TelefoneID and DocumentoID turn the phones and the document into plain search keys,
 * and ClienteInfo builds the tooltip text with bold and color markup. ClienteInfo uses DocumentoID
 * to decide whether to show the document. ClienteTelefoneModel and ClienteViewModel are smaller
 * shapes for a customer's phone or document data.
 */
using System;
using CALVONO.Common;
using CALVONO.Common.Extensions;


namespace Consumer.ServiceAbstractions.Services.Pedidos.ClienteModels
{
    public class ClienteSearchView
    {
        public int Codigo { get; set; }

        public int? CodigoEndereco { get; set; }

        public string Nome { get; set; }
        public string FonePrincipal { get; set; }
        public string FoneRecados { get; set; }

        public string FoneCelular { get; set; }

        public string CPFouCNPJ { get; set; }

        public string Email { get; set; }

        public string DescricaoEndereco { get; set; }

        public string Endereco { get; set; }

        public string Numero { get; set; }

        public bool EnderecoPrincipal { get; set; }

        /// <summary>
        /// Nullable deletion times for the joined address and contact rows.
        /// </summary>
        public DateTime? DataDeleteEndereco { get; set; }
        public DateTime? DataDeleteContato { get; set; }

        /// <summary>
        /// Joins the principal, mobile and message phones in that order with no separator. Each
        /// phone first goes through ToStringOrEmptyString and ExtrairNumerosStringPesquisa, so a
        /// null phone adds nothing instead of throwing.
        /// </summary>
        public string TelefoneID
        {
            get
            {
                return FonePrincipal.ToStringOrEmptyString().ExtrairNumerosStringPesquisa() +
                       FoneCelular.ToStringOrEmptyString().ExtrairNumerosStringPesquisa() +
                       FoneRecados.ToStringOrEmptyString().ExtrairNumerosStringPesquisa();
            }
        }
        
        
        public string DocumentoID
        {
            get
            {
                return CPFouCNPJ.ToStringOrEmptyString().ExtrairNumerosStringPesquisa();
            }
        }

        /// <summary>
        /// Propriedade utilizada para o Tooltip da tela de seleção de clientes
        /// </summary>
        public string ClienteInfo
        { 
            get 
            {
                // Shows the raw CPFouCNPJ in parentheses, but only when the processed DocumentoID
                // is not empty.
                string cpfecnpj = DocumentoID != "" ? " (" + CPFouCNPJ + ")" : "";
                    
                string info = "<b>" + Nome + "</b>" + cpfecnpj;

                // Phone fields are treated as empty when null before Trim is called;
                // the other fields are compared directly.
                if (FonePrincipal.ToStringOrEmptyString().Trim() != "")
                    info = info + "\r\nFone Principal: <b>" + FonePrincipal + "</b>";

                // The Celular and Recados lines are not bold and end with a space, unlike Fone
                // Principal.
                if (FoneCelular.ToStringOrEmptyString().Trim() != "")
                    info = info + "\r\nCelular: " + FoneCelular + " ";

                if (FoneRecados.ToStringOrEmptyString().Trim() != "")
                    info = info + "\r\nRecados: " + FoneRecados + " ";

                if (Endereco != "")
                {
                    info = info + "\r\n" + Endereco;

                    // Numero is added after a comma only when it is not null; DescricaoEndereco
                    // then follows in gray parentheses.
                    if (Numero != null)
                        info = info + ", " + Numero;

                    info = info + " <color='Gray'>(" + DescricaoEndereco + ")</color>";

                }

                if(Email != "")
                {
                    info = info + "\r\n<color='DodgerBlue'>" + Email + "</color>";
                }


                info += Environment.NewLine;

                // Example: Nome "Ana", an empty DocumentoID, FonePrincipal "9999", and the other
                // phones, Endereco and Email all empty give "<b>Ana</b>\r\nFone Principal:
                // <b>9999</b>" followed by Environment.NewLine.
                return info;
            }
        }

    }
    
    /// <summary>
    /// Code, name and one phone string for a customer.
    /// </summary>
    public class ClienteTelefoneModel
    {
        public int Codigo { get; set; }

        public string Nome { get; set; }  
        
        public string Telefone { get; set; }
    }
    
    /// <summary>
    /// Code, name, email, CnpjOuCpf and RgOuIe of a customer.
    /// </summary>
    public class ClienteViewModel
    { 
        public int Codigo { get; set; }

        public string Nome { get; set; }

        public string Email { get; set; }

        public string CnpjOuCpf { get; set; }

        public string RgOuIe { get; set; }

    }
}
