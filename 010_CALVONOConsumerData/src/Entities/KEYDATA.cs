/*
 * Maps a row of the Firebird KEYDATA table, keyed by the integer CODIGO. It holds four string
 * columns and two optional timestamps, with no computed members or navigations.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CALVONO.Consumer.Data.Entities
{
    [Table("Firebird.KEYDATA")]
    public class KEYDATA
    {
        [Key]
        public int CODIGO { get; set; }
        public string ACE { get; set; }
        public string RJK { get; set; }
        public string SRK { get; set; }
        public string SSC { get; set; }
        public DateTime? UPD { get; set; }
        public DateTime? PNG { get; set; }
    }
}
