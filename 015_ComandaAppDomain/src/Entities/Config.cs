/*
 * Maps a table of establishment settings to a class keyed by a short Id, with each property bound
 * to one named column through a Column attribute. Nullable properties mirror columns that may hold
 * no value. Non-nullable properties get a value from their initializer, so a newly constructed
 * instance never holds null in them. Many settings are one-character flags, some typed as string
 * and some as char, whose defaults are S or N. The class holds no logic, so how each flag is read
 * is left to the code that uses it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities
{
    /// <summary>
    /// The Table attribute binds the class to the table by name, so renaming the class does not
    /// change which table it maps to.
    /// </summary>
    [Table("CONFIG")]
    public class Config
    {
        /// <summary>
        /// The Key attribute makes Id the primary key; as a short, it holds values up to 32767.
        /// </summary>
        [Key]
        [Column("CODIGO")]
        public short Id { get; set; }

        /// <summary>
        /// StringLength sets the maximum character count, here 255, which is checked during
        /// validation and can size the column.
        /// </summary>
        [Column("NOMEESTABELECIMENTO")]
        [StringLength(255)]
        public string? EstablishmentName { get; set; }

        /// <summary>
        /// This one-character flag is a nullable string, unlike the char flags further down, so
        /// null is a valid state for it.
        /// </summary>
        [Column("MESAOUCOMANDA")]
        [StringLength(1)]
        public string? TableOrCommand { get; set; }

        /// <summary>
        /// Nullable numeric settings read as null when the column is empty, so callers must handle
        /// that case before using them as numbers.
        /// </summary>
        [Column("NUMEROFICHAS")]
        public int? TokensNumber { get; set; }

        [Column("ENDERECO")]
        [StringLength(255)]
        public string? Address { get; set; }

        [Column("TELEFONE")]
        [StringLength(30)]
        public string? Phone { get; set; }

        [Column("IMPRESSORA")]
        [StringLength(50)]
        public string? Printer { get; set; }

        [Column("PORTA")]
        [StringLength(30)]
        public string? Port { get; set; }

        [Column("TAXASERVICO")]
        public int? ServiceFee { get; set; }

        [Column("CIDADE")]
        [StringLength(255)]
        public string? City { get; set; }

        [Column("VERSAO")]
        [StringLength(10)]
        public string? Version { get; set; }

        [Column("ATIVABUSCAPERSONALIZADAPRODUTO")]
        [StringLength(1)]
        public string? EnableCustomProductSearch { get; set; }

        [Column("COLUNASIMPRESSAO")]
        public int? PrintColumns { get; set; }

        [Column("RAZAOSOCIAL")]
        [StringLength(255)]
        public string? CompanyName { get; set; }

        [Column("NUMERO")]
        [StringLength(10)]
        public string? Number { get; set; }

        [Column("COMPLEMENTO")]
        [StringLength(50)]
        public string? AddressComplement { get; set; }

        [Column("BAIRRO")]
        [StringLength(255)]
        public string? Neighborhood { get; set; }

        [Column("CEP")]
        [StringLength(9)]
        public string? ZipCode { get; set; }

        [Column("CODIGOUF")]
        public int? StateId { get; set; }

        [Column("CODIGOMUNICIPIO")]
        public int? CityId { get; set; }

        [Column("FUSOHORARIO")]
        [StringLength(6)]
        public string? TimeZone { get; set; }

        [Column("TOKEN65")]
        [StringLength(255)]
        public string? Token65 { get; set; }

        [Column("CODIGOCOMPUTADORGESTOR")]
        public int? ManagerComputerId { get; set; }

        [Column("CODIGOCLIENTEGESTOR")]
        public int? ManagerClientId { get; set; }

        /// <summary>
        /// TypeName maps this property to a date column, choosing the database type explicitly
        /// instead of the provider's default for DateTime.
        /// </summary>
        [Column("DATAENVIOEMAILLICENCA", TypeName = "date")]
        public DateTime? LicenseEmailSentDate { get; set; }

        /// <summary>
        /// Latitude and Longitude are separate nullable doubles, so either can be null without the
        /// other and a position needs both checked.
        /// </summary>
        [Column("LAT")]
        public double? Latitude { get; set; }

        [Column("LON")]
        public double? Longitude { get; set; }

        [Column("INSTANCIAFIREBIRD")]
        [StringLength(40)]
        public string? FirebirdInstance { get; set; }

        [Column("VERSAOREG")]
        public short? VersionReg { get; set; }

        [Column("VERSAOSINC")]
        public short? VersionSync { get; set; }

        [Column("INSCRIMUNICIPAL")]
        [StringLength(14)]
        public string? MunicipalRegistration { get; set; }

        /// <summary>
        /// From here the string properties are non-nullable and start as an empty string, so a new
        /// instance carries empty text rather than null until it is assigned.
        /// </summary>
        [Column("UF")]
        [StringLength(2)]
        public string State { get; set; } = string.Empty;

        [Column("CHAVE")]
        [StringLength(255)]
        public string Key { get; set; } = string.Empty;

        [Column("TOKEN")]
        [StringLength(255)]
        public string Token { get; set; } = string.Empty;

        [Column("CNPJ")]
        [StringLength(20)]
        public string CNPJ { get; set; } = string.Empty;

        [Column("IE")]
        [StringLength(20)]
        public string IE { get; set; } = string.Empty;

        /// <summary>
        /// The S and N defaults apply only at construction; any value loaded or assigned afterwards
        /// replaces them.
        /// </summary>
        [Column("AGRUPARITENS")]
        [StringLength(1)]
        public string GroupItems { get; set; } = "S";

        [Column("PASTABACKUP")]
        [StringLength(255)]
        public string BackupFolder { get; set; } = string.Empty;

        [Column("PIZZAVALORMAIOR")]
        [StringLength(1)]
        public string PizzaHighestValue { get; set; } = "S";

        [Column("USARMAPASDELIVERY")]
        [StringLength(1)]
        public string UseDeliveryMaps { get; set; } = "S";

        /// <summary>
        /// From here the one-character flags are typed char, so they always hold exactly one
        /// character and cannot be null, unlike the string flags above.
        /// </summary>
        [Column("IMPRIMIRCODPRODCUPOMCOZINHA")]
        [StringLength(1)]
        public char PrintProductCodeKitchenReceipt { get; set; } = 'S';

        [Column("REMOVERPEDIDOVAZIOAUTOMATICO")]
        [StringLength(1)]
        public char RemoveEmptyOrdersAutomatically { get; set; } = 'S';

        [Column("IGNORAPRIMEIRODIGITOICBOX")]
        [StringLength(1)]
        public char IgnoreFirstDigitIcbox { get; set; } = 'N';

        [Column("COBRARCOMPLEMENTOPARCIAL")]
        [StringLength(1)]
        public char ChargePartialComplement { get; set; } = 'S';

        /// <summary>
        /// The custom product name is capped at 20 characters, far shorter than the other text
        /// settings.
        /// </summary>
        [Column("NOMEPRODUTOPERSONALIZADO")]
        [StringLength(20)]
        public string CustomProductName { get; set; } = string.Empty;

        [Column("ATIVARPRODUTOPERSONALIZADO")]
        [StringLength(1)]
        public char EnableCustomProduct { get; set; } = 'S';

        /// <summary>
        /// Each receipt message allows up to 500 characters, the longest limit in this class.
        /// </summary>
        [Column("MENSAGEMCUPOM1")]
        [StringLength(500)]
        public string ReceiptMessage1 { get; set; } = string.Empty;

        [Column("MENSAGEMCUPOM2")]
        [StringLength(500)]
        public string ReceiptMessage2 { get; set; } = string.Empty;

        [Column("ATRIBUIRUSUARIONOVOPEDIDO")]
        [StringLength(1)]
        public char AssignUserToNewOrder { get; set; } = 'S';

        [Column("REMOVERCOMPLEMENTOSCUPOM")]
        [StringLength(1)]
        public char RemoveReceiptComplements { get; set; } = 'S';

        [Column("EXIBIRDOCUMENTOCUPOM")]
        [StringLength(1)]
        public char DisplayDocumentOnReceipt { get; set; } = 'S';

        [Column("IMPRIMIRCONTAAOMARCARFECHAMENTO")]
        [StringLength(1)]
        public char PrintBillWhenClosing { get; set; } = 'N';

        [Column("IMPRIMIRCUPOMCANCELAMENTO")]
        [StringLength(1)]
        public char PrintCancellationReceipt { get; set; } = 'S';

        [Column("REIMPRESSAOMOBILE")]
        [StringLength(1)]
        public char MobileReprint { get; set; } = 'N';

        [Column("REMOVEROBSERVACOESCUPOM")]
        [StringLength(1)]
        public char RemoveReceiptObservations { get; set; } = 'S';

        [Column("ATRIBUIRUSUNOVOPEDENTREGADOR")]
        [StringLength(1)]
        public char AssignUserToNewOrderDeliverer { get; set; } = 'N';

        [Column("IMPORTARPRODUTO")]
        [StringLength(1)]
        public char ImportProduct { get; set; } = 'S';
    }
}
