/*
 * Maps an address row to the ENDERECO table for Entity Framework. It holds location text, optional
 * coordinates, audit dates, and optional links to a city, a country and a delivery fee. Only
 * ContactId and DeliveryFeeId back navigation properties. CityId and CountryId are plain nullable
 * integers with no navigation here.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace ComandaApp.Domain.Entities;

[Table("ENDERECO")]
public class Address
{

    [Key]
    [Column("CODIGO")]
    public int Id { get; set; }

    /// <summary>
    /// This is non-nullable, so every address must reference a contact. The Contact navigation
    /// below names this property as its foreign key.
    /// </summary>
    [Column("CODIGOCONTATO")]
    public int ContactId { get; set; }

    [Column("PRINCIPAL")]
    public bool IsMain { get; set; }

    /// <summary>
    /// Latitude and Longitude are nullable and stored independently, so code reading them must
    /// handle either one being missing.
    /// </summary>
    [Column("LAT")]
    public double? Latitude { get; set; }

    [Column("LON")]
    public double? Longitude { get; set; }

    [Column("DATAINSERT")]
    public DateTime InsertDate { get; set; }

    [Column("DATAUPDATE")]
    public DateTime? UpdateDate { get; set; }

    [Column("DATADELETE")]
    public DateTime? DeleteDate { get; set; }

    /// <summary>
    /// This is nullable, so an address may exist without a delivery fee. When it is set, it backs
    /// the DeliveryFee navigation.
    /// </summary>
    [Column("CODIGOTAXAENTREGA")]
    public int? DeliveryFeeId { get; set; }

    [Column("CODIGOMUNICIPIO")]
    public int? CityId { get; set; }

    [Column("CODIGOPAIS")]
    public int? CountryId { get; set; }

    [Column("CIDADE")]
    [StringLength(50)]
    public string? City { get; set; }

    [Column("LOGRADOURO")]
    [StringLength(80)]
    public string? Street { get; set; }

    [Column("BAIRRO")]
    [StringLength(60)]
    public string? Neighborhood { get; set; }

    [Column("DESCRICAO")]
    [StringLength(80)]
    public string? Description { get; set; }

    [Column("COMPLEMENTO")]
    [StringLength(150)]
    public string? Complement { get; set; }

    [Column("CEP")]
    [StringLength(10)]
    public string? ZipCode { get; set; }

    [Column("NUMERO")]
    [StringLength(10)]
    public string? Number { get; set; }

    [Column("REFERENCIA")]
    [StringLength(250)]
    public string? Reference { get; set; }

    [Column("UF")]
    [StringLength(2)]
    public string? State { get; set; }

    // Propriedades de Navegação
    [ForeignKey("ContactId")]
    public virtual Contact? Contact { get; set; }

    [ForeignKey("DeliveryFeeId")]
    public virtual DeliveryFee? DeliveryFee { get; set; }
}
