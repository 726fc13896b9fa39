/*
 * Declares an empty class with no members, fields or attributes.
 */
namespace CALVONO.Consumer.Data.Entities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    public class ConfiguracaoMetadata
    {
        
    }
}
