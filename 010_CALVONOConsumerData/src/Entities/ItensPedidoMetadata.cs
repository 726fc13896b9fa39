/*
 * Gives DETALHES a Required rule that still accepts an empty string, so it rejects only null.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class ItensPedidoMetadata
    {
        [Required(AllowEmptyStrings = true)]
        public string DETALHES { get; set; }
    }
}
