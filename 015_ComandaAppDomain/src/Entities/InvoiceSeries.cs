/*
 * Maps a fiscal document series for one Station, with a document model id, a series and a number,
 * all required.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ComandaApp.Domain.Entities;

[Table("NFSERIE")]
public class InvoiceSeries
{
    [Key]
    [Column("CODIGO")]
    public short Id { get; set; }

    [Column("CODIGOESTACAO")]
    public short StationId { get; set; }

    [Column("MODELODOCUMENTOFISCAL")]
    public short FiscalDocumentModelId { get; set; }

    [Column("SERIE")]
    public short Series { get; set; }

    /// <summary>
    /// Number is an int while Series and the keys are short, so it can hold values above 32767.
    /// </summary>
    [Column("NUMERO")]
    public int Number { get; set; }

    [ForeignKey("StationId")]
    public virtual Station? Station { get; set; }
}
