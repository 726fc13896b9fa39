/*
 * Lists the two Firebird instances, each with a Description attribute giving its display text.
 */
namespace Consumer.Db.Firebird
{
    public enum InstanciasFirebird
    {
        [System.ComponentModel.Description("Firbird Default")]
        Default = 0,
        [System.ComponentModel.Description("Firbird Consumer")]
        FirebirdConsumer = 1
    }
}
