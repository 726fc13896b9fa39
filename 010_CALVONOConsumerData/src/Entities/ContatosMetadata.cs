/*
 * Declares an empty class that adds no members or annotations.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class ContatosMetadata
    {

    }
}
