/*
 * Declares an empty internal class, with no members, in the dummy namespace.
 */
namespace CALVONO.Consumer.Data.dummy
{
    class Placeholder
    {
    }
}
