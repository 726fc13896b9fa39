/*
 * Maps one row that links a DeliveryFee to a zip-code bound pair and optional number bounds. Only
 * InitialZipCode is required; the other three bounds may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("TAXAENTREGACEP")]
public class DeliveryFeeZipCode
{
    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    [Column("CODIGOTAXAENTREGA")]
    public int DeliveryFeeId { get; set; }

    /// <summary>
    /// Held as an int, so leading zeros are lost: a code written 0123 is stored as 123.
    /// </summary>
    [Column("CEPINICIAL")]
    public int InitialZipCode { get; set; }

    [Column("CEPFINAL")]
    public int? FinalZipCode { get; set; }

    [Column("NUMEROINICIAL")]
    public int? InitialNumber { get; set; }

    [Column("NUMEROFINAL")]
    public int? FinalNumber { get; set; }

    [ForeignKey("DeliveryFeeId")]
    public virtual DeliveryFee? DeliveryFee { get; set; }
}
