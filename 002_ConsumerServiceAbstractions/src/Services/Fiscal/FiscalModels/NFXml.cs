/*
 * Plain data model with settable properties and no behavior; the data-annotation attributes
 * constrain two string fields only when a validator reads them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Consumer.ServiceAbstractions.Services.Fiscal.FiscalModels
{
public class NFXml
{
    public long Codigo { get; set; }

    public DateTime InseridoEm { get; set; }

    public short CodigoEstacao { get; set; }

    public short ModeloDocumentoFiscal{ get; set; }

    public short SituacaoNF { get; set; }

    /// <summary>
    /// Required rejects null and, by default, empty or whitespace text; StringLength allows at most
    /// 255 characters.
    /// </summary>
    [Required]
    [StringLength(255)]
    public string NomeArquivo { get; set; }

    public int? CodigoPedido { get; set; }

    /// <summary>
    /// Nullable, so an unset value stays null rather than a default date.
    /// </summary>
    public DateTime? ProcessadoEm { get; set; }

    public DateTime? UltimaTentativaEm { get; set; }

    public short? NumeroTentativa { get; set; }

    [StringLength(255)]
    public string Observacao { get; set; }

    /// <summary>
    /// No length attribute, so validation puts no size limit on this content.
    /// </summary>
    public string ConteudoArquivo { get; set; }
}
}
