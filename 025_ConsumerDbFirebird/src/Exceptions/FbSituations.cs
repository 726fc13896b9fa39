/*
 * Classification results the handler assigns; None is the default when no case matches.
 */
namespace Consumer.Db.Firebird.Exceptions
{
    public enum FbSituations
    {
        None = 0,
        ConnectionProblem, //1
        PoolFull, //2
        ProtocolDesync //3
    }
}
