/*
 * Join entity pairing one coupon (CODIGOCUPOM, CUPOM) with one product detail
 * (CODIGOPRODUTODETALHE, PRODUTODETALHE); it is the element type of CUPOM's CUPOMPRODUTODETALHE
 * collection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.CUPOMPRODUTODETALHE")]
    public class CUPOMPRODUTODETALHE
    {
        [Key]
        public int CODIGO { get; set; }

        public int CODIGOCUPOM { get; set; }

        public int CODIGOPRODUTODETALHE { get; set; }

        public DateTime DATAINSERT { get; set; }

        public DateTime? DATAUPDATE { get; set; }

        public DateTime? DATADELETE { get; set; }

        public virtual PRODUTODETALHE PRODUTODETALHE { get; set; }

        public virtual CUPOM CUPOM { get; set; }
    }
}
